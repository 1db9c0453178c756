/*
 * Checks the nomenclature records through their life cycle: Update methods change a value and, for
 * price group and discount, raise the matching event; SaveChanges takes a snapshot that Restore
 * returns to; and Clone makes a copy that does not share nested records. The first test walks a
 * company, a trade object, a VAT group and a product code through that cycle. The second checks
 * the range rules on discount and multiplier. The third runs the same cycle on a product,
 * including its group prices, extra codes and nested groups.
 */
using System.Collections.Generic;
using AxisDomain.Nomenclatures;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;
using Xunit;

namespace AxisDomain.Tests
{
    public class NomenclatureTests
    {
        [Fact]
        public void Records_UpdateSaveRestoreAndClone()
        {
            var acme = Sample.Acme();
            EPriceGroups? raised = null;
            // The handler gets the new price group, so raised holds Price3 after the update.
            acme.PriceGroupChanged += g => raised = g;
            acme.UpdatePriceGroup(EPriceGroups.Price3);
            Assert.Equal(EPriceGroups.Price3, raised);

            acme.SaveChanges();
            acme.UpdateName("Other");
            acme.UpdatePriceGroup(EPriceGroups.Price4);
            acme.Group.UpdateDiscount(30m);
            // Restore returns to the SaveChanges snapshot: name and price group revert, and so
            // does the discount changed through the customer's nested group.
            acme.Restore();
            Assert.Equal(("ACME", EPriceGroups.Price3, 5m), (acme.Name, acme.PriceGroup, acme.Group.Discount));

            var clone = acme.Clone();
            // Changing the clone's group discount leaves the original at 5, so the clone has its
            // own group record.
            clone.Group.UpdateDiscount(50m);
            Assert.Equal(("ACME", 5m), (clone.Name, acme.Group.Discount));

            var shop = new AxisTradeObject(1, "Shop");
            Assert.Equal(EPriceGroups.Price1, shop.PriceGroup);
            shop.PriceGroupChanged += g => raised = g;
            shop.UpdatePriceGroup(EPriceGroups.Price2);
            Assert.Equal(EPriceGroups.Price2, raised);
            // No SaveChanges was called on the shop, yet Restore returns it to Price1, the price
            // group it was built with.
            shop.Restore();
            Assert.Equal(EPriceGroups.Price1, shop.PriceGroup);

            var vat = new AxisVATGroup(1, "VAT 20", "B", 20m);
            vat.UpdateValue(9m);
            vat.SaveChanges();
            vat.UpdateValue(0m);
            // The clone copies the current, unsaved value 0, while Restore afterwards returns the
            // saved 9.
            Assert.Equal(0m, vat.Clone().VATValue);
            vat.Restore();
            Assert.Equal(9m, vat.VATValue);

            var box = new AxisProductCode(0, "C7-12", "box", 12m);
            box.SaveChanges();
            box.UpdateCode("X");
            Assert.True(box.UpdateMultiplier(6m).IsSuccess);
            // After the code and multiplier change, a clone still equals box under == and matches
            // it inside a HashSet.
            Assert.True(box.Clone() == box);
            Assert.Contains(box.Clone(), new HashSet<AxisProductCode> { box });
            box.Restore();
            Assert.Equal(("C7-12", 12m), (box.Code, box.Multiplier));
        }

        [Fact]
        public void Records_RefuseDiscountOutOfRangeAndNonPositiveMultiplier()
        {
            var group = new AxisNomenclatureGroup(1, "001", "Drinks", 10m);
            int raised = 0;
            group.DiscountChanged += g => raised++;
            // Discounts above 100 or below 0 are refused with InvalidDiscount, keep the old 10 and
            // raise no DiscountChanged; 100 itself is accepted and raises the event once.
            Assert.Equal(EStateErrors.InvalidDiscount, group.UpdateDiscount(100.01m).StateError);
            Assert.Equal(EStateErrors.InvalidDiscount, group.UpdateDiscount(-0.01m).StateError);
            Assert.Equal((10m, 0), (group.Discount, raised));
            Assert.True(group.UpdateDiscount(100m).IsSuccess);
            Assert.Equal(1, raised);

            var box = new AxisProductCode(0, "C7-12", "box", 12m);
            // A multiplier of zero or less is refused and the old 12 is kept.
            Assert.Equal(EStateErrors.InvalidMultiplier, box.UpdateMultiplier(0m).StateError);
            Assert.Equal(EStateErrors.InvalidMultiplier, box.UpdateMultiplier(-1m).StateError);
            Assert.Equal(12m, box.Multiplier);
        }

        [Fact]
        public void Product_CodesPricesSaveRestore()
        {
            var cola = Sample.Cola();
            Assert.Equal(("C7", "3800000000007", "pcs"), (cola.GetCode().Code, cola.GetBarcode().Code, cola.GetMeasure()));
            Assert.Equal(12m, Sample.Box(cola).Multiplier);

            // With two groups, (Price1, Price2) gives the Price2 price 2.00, while (Price3,
            // Price2) gives the Price3 price 2.20.
            Assert.Equal(2.00m, cola.GetPrice(EPriceGroups.Price1, EPriceGroups.Price2));
            Assert.Equal(2.20m, cola.GetPrice(EPriceGroups.Price3, EPriceGroups.Price2));
            // This product has no helper, so the price keeps three places, 1.23456 → 1.235; the
            // product built with the helper rounds it to 1.23.
            cola.UpdatePrice(1.23456m, EPriceGroups.Price9);
            Assert.Equal(1.235m, cola.GetPrice(EPriceGroups.Price9));
            var rounded = Sample.Cola(Sample.Helper);
            rounded.UpdatePrice(1.23456m, EPriceGroups.Price9);
            Assert.Equal(1.23m, rounded.GetPrice(EPriceGroups.Price9));

            cola.SaveChanges();
            cola.UpdateMeasure("kg");
            cola.UpdatePrice(9m, EPriceGroups.Price2);
            cola.UpdatePrice(9m);
            cola.RemoveCode(Sample.Box(cola));
            cola.AddCode(new AxisProductCode(0, "C7-6", "pack", 6m));
            cola.Group.UpdateDiscount(50m);
            cola.VATGroup.UpdateValue(9m);
            // One Restore undoes the measure, the retail and group prices, the removed and added
            // codes, and the changes made through the nested product group and VAT group.
            cola.Restore();
            Assert.Equal("pcs", cola.GetMeasure());
            Assert.Equal((2.40m, 2.00m, 1.235m), (cola.GetPrice(), cola.GetPrice(EPriceGroups.Price2), cola.GetPrice(EPriceGroups.Price9)));
            Assert.Equal("C7-12", Sample.Box(cola).Code);
            Assert.Equal((10m, 20m), (cola.Group.Discount, cola.VATGroup.VATValue));

            // The clone carries the code, measure, every set group price, and an additional code
            // equal to the original's box.
            var clone = cola.Clone();
            Assert.Equal(("C7", "pcs", 2.40m), (clone.GetCode().Code, clone.GetMeasure(), clone.GetPrice()));
            Assert.Equal((2.00m, 2.20m, 1.235m), (clone.GetPrice(EPriceGroups.Price2), clone.GetPrice(EPriceGroups.Price3), clone.GetPrice(EPriceGroups.Price9)));
            Assert.True(Sample.Box(clone) == Sample.Box(cola));
        }
    }
}
