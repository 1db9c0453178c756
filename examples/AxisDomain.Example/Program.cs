// The library's one short example: a caller's INomenclatureHelper, a purchase and a sale to a
// customer on another price group, with each line and the balance after each Perform.
using System;
using System.Collections.Generic;
using AxisDomain.Enums;
using AxisDomain.Interfaces;
using AxisDomain.Nomenclatures;
using AxisDomain.Operations;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;

// The same helper instance is passed to the product and to both operations, so every price they
// read from it comes from the table below.
var helper = new ShopHelper();
var controls = new List<EControlStates> { EControlStates.NoNegativeBalance };
// CreateInstance runs before the operations are built, and the balance printed after each Perform
// is read from the instance it returns.
var stock = AxisStock.CreateInstance(ELotMethods.FIFO, controls);

var drinks = new AxisNomenclatureGroup(1, "001", "Drinks", 10m);
var cola = new AxisProduct(7, "Cola", "C7", "3800000000007", "pcs", 2.40m,
    new AxisVATGroup(1, "VAT 20", "B", 20m), drinks, EItemTypes.Product, helper);
// 2.40 stays the retail (Price1) price; the customer below is on Price2, so the sale line is
// priced 2.00.
cola.UpdatePrice(2.00m, EPriceGroups.Price2);

// With EPurchasePriceModes.Last the purchase line takes the helper's last purchase price for item
// 7, 1.50, with no discount.
var purchase = new AxisPurchase(EDomainModes.WithStock, ELotMethods.FIFO, controls, EPurchasePriceModes.Last, helper);
purchase.AddProduct(cola);
purchase.ProductsList[0].UpdateQuantity(10m);
Perform("Purchase", purchase);

// The customer's group discount of 5 chains with the product group's 10: 100 × (1 − 0.90 × 0.95) =
// 14.5%.
var acme = new AxisCompany(1, "ACME", "J. Smith", "Sofia", "1 Main St", "555-0100", "TX1", "VAT1", "Bank",
    "BIC1", "IBAN1", "", "acme@example.com", new AxisNomenclatureGroup(2, "002", "VIP", 5m),
    EPartnerTypes.Customer, EPriceGroups.Price2);
var sale = new AxisSale(EDomainModes.WithStock, ELotMethods.FIFO, controls, EPurchasePriceModes.Last, helper);
sale.SetCustomer(acme);
sale.AddProduct(cola);
// Four pieces at 2.00 less 14.5% give 4 × 1.71 = 6.84, and the balance falls from 10 to 6.
sale.ProductsList[0].UpdateQuantity(4m);
Perform("Sale", sale);

void Perform(string name, AxisOperation operation)
{
    foreach (var line in operation.ProductsList)
    {
        Console.WriteLine($"{name}: {line.ProductName} x {line.Qty}, price {line.Price}, discount {line.Discount}%, " +
            $"amount {line.Amount}, VAT {line.VAT}");
    }
    Console.WriteLine($"{name} total: {operation.TotalAmount}");

    // Failure comes back in the returned state rather than as an exception, so StateError is
    // printed whether or not SaveChanges ran.
    AxisState state = operation.Perform();
    if (state.IsSuccess)
    {
        operation.SaveChanges();
    }
    Console.WriteLine($"{name} performed: {state.StateError}; balance of {cola.Name}: {stock.GetBalanceQuantity(cola.Id)}");
}

/// <summary>
/// The caller's helper: rounds to 2 places, reads purchase prices from its own table and works
/// out VAT that is included in the price or added to it.
/// </summary>
internal sealed class ShopHelper : INomenclatureHelper
{
    private readonly Dictionary<uint, (decimal Last, decimal Average)> purchasePrices =
        new Dictionary<uint, (decimal Last, decimal Average)> { [7] = (1.50m, 1.40m) };

    /// <summary>
    /// AwayFromZero rounds 1.225 to 1.23, where the default banker's rounding gives 1.22.
    /// </summary>
    public decimal RoundPrice(decimal price) => Math.Round(price, 2, MidpointRounding.AwayFromZero);

    public decimal RoundAmount(decimal amount) => Math.Round(amount, 2, MidpointRounding.AwayFromZero);

    /// <summary>
    /// Item ids missing from the table get 0 for both prices.
    /// </summary>
    public decimal GetLastPurchasePrice(uint itemId) =>
        purchasePrices.TryGetValue(itemId, out var prices) ? prices.Last : 0m;

    public decimal GetAveragePurchasePrice(uint itemId) =>
        purchasePrices.TryGetValue(itemId, out var prices) ? prices.Average : 0m;

    /// <summary>
    /// With VAT included, 2.40 at 20% holds 2.40 × 20 / 120 = 0.40; added on top it is 2.40 × 20 /
    /// 100 = 0.48.
    /// </summary>
    public decimal GetVATValue(decimal price, decimal vatPercent, bool isVATIncluded) =>
        isVATIncluded ? price * vatPercent / (100 + vatPercent) : price * vatPercent / 100;
}
