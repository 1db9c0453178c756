/*
 * Describes one product line of an operation: its storage, product, type, name, codes and barcode,
 * and its quantity, price, discount, VAT and amount. Qty, Price and VAT each have a Balance
 * counterpart, while Discount and Amount do not. Through this interface the line changes only via
 * its Update, Set and Clone members. Those touching quantity, price, product code or discounts
 * return an AxisState, and the storage, product and price-group updates return nothing.
 */
using System.Collections.Generic;
using AxisDomain.Nomenclatures;
using AxisDomain.States;
using Microinvest.CommonLibrary.Enums;

namespace AxisDomain.Operations.OperationElement
{
    public interface IAxisOperationProduct
    {
        string Id { get; }

        uint StorageId { get; }

        uint ProductId { get; }

        EItemTypes ProductType { get; }

        string ProductName { get; }

        string Code { get; }

        string Barcode { get; }

        EBarcodeTypes BarcodeType { get; }

        AxisProductCode ActiveProductCode { get; }

        IReadOnlyList<AxisProductCode> Codes { get; }

        decimal BalanceQty { get; }

        decimal Qty { get; }

        decimal BalancePrice { get; }

        decimal Price { get; }

        decimal Discount { get; }

        decimal BalanceVAT { get; }

        decimal VAT { get; }

        decimal Amount { get; }

        void UpdateStorageId(uint newId);

        void UpdateProduct(AxisProduct product);

        AxisState UpdateProductCode(AxisProductCode productCode);

        AxisState UpdateQuantity(decimal newQty);

        AxisState UpdatePrice(decimal price);

        void UpdateCustomerPriceGroup(EPriceGroups priceGroup);

        void UpdateTradeObjectPriceGroup(EPriceGroups priceGroup);

        AxisState UpdateDiscount(decimal discount);

        AxisState SetAdditionalDiscount(decimal discount);

        IAxisOperationProduct Clone();
    }
}
