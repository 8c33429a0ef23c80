/*
 * Carries one currency's identity, display settings and conversion rate as plain properties, with
 * no logic of its own.
 */
namespace NorlaRa.Domain.Models.Common
{
    public class CurrencyModel
    {
        public int CurrencyID { get; set; }
        public string Name { get; set; }
        public string CurrencySymbol { get; set; }
        public string CurrencyCode{ get; set; }
        public string CurrencyFormatting { get; set; }
        public decimal Rate { get; set; }
        public string DisplayLocale { get; set; }
        public bool IsDefaultCurrency { get; set; }
        public bool IsPrimaryERC { get; set; }
        public bool Published { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Held as a string rather than a date, so any parsing is left to callers.
        /// </summary>
        public string LastUpdate { get; set; }        
    }
}
