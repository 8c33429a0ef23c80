/*
 * Pairs a decimal amount with the text used to display it.
 */
namespace NorlaRa.Domain.Models.Common
{
    public class CurrencyFormatModel
    {
        public string DisplayFormat { get; set; }
        public decimal Value { get; set; }
    }
}
