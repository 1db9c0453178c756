// Stand-in for the outside library Microinvest.CommonLibrary, which cannot be had: the one
// validator member that AxisDomain calls, worked out from its caller.
using System.Linq;
using Microinvest.CommonLibrary.Enums;

namespace Microinvest.CommonLibrary.Helpers.Validator
{
    public static class BaseValidator
    {
        /// <summary>
        /// A 13-digit code that starts with 2 and has a valid EAN-13 check digit is an in-store
        /// weight or quantity code: true and Quantitive. Any other code: false and Standard.
        /// </summary>
        public static bool IsNotStandartBarcode(string code, out EBarcodeTypes barcodeType)
        {
            barcodeType = EBarcodeTypes.Standard;
            if (code == null || code.Length != 13 || code[0] != '2' || !code.All(c => c >= '0' && c <= '9'))
            {
                return false;
            }

            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += (code[i] - '0') * (i % 2 == 0 ? 1 : 3);
            }

            if ((10 - sum % 10) % 10 != code[12] - '0')
            {
                return false;
            }

            barcodeType = EBarcodeTypes.Quantitive;
            return true;
        }
    }
}
