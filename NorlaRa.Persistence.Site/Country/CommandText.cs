/*
 * Holds the SQL for country lookups as protected properties that only derived repositories can
 * read. Three return inline queries against the Country table, each sorted by Name ascending. The
 * other two return stored-procedure names.
 */
namespace NorlaRa.Persistence.Site.Country
{
    public class CommandText
    {
        protected string _GetDestinations
        {
            get
            {
                // Only rows with IncludeInDestination = 1 are returned, and the two-letter code is
                // lowercased in SQL so mapped models receive it in lower case. NOLOCK lets the
                // read see uncommitted rows.
                return "SELECT DestinationSlug,Name,ThreeLetterIsoCode,ThreeLetterIsoCode,LOWER(TwoLetterIsoCode) AS TwoLetterIsoCode,PreSelectedDestination FROM Country WITH(NOLOCK) WHERE IncludeInDestination = 1 ORDER BY Name ASC;";
            }
        }

        protected string _GetLiving
        {
            get
            {
                // ExcludeCountry <> 1 also drops rows whose flag is NULL, because comparing NULL
                // is never true.
                return "SELECT CountrySlug,Name,ThreeLetterIsoCode,LOWER(TwoLetterIsoCode) AS TwoLetterIsoCode,PreSelectedDestination FROM Country WITH(NOLOCK) WHERE ExcludeCountry <> 1 ORDER BY Name ASC;";
            }
        }

        protected string _GetActiveCountries
        {
            get
            {
                // Unlike the other two queries, this one reads without NOLOCK and keeps the
                // two-letter code in its stored case.
                return "SELECT CountryID,Name,TwoLetterIsoCode,ThreeLetterIsoCode,DialCode,NumericDialCode,DisplayOrder,NumericIsoCode,PhoneNumberLength,Published FROM Country WHERE Published = 1 ORDER BY Name ASC; ";
            }
        }

        protected string _GetSalesEnquiryList
        {
            get
            {
                return "spSalesEnquiryList";
            }
        }

        protected string _CreateSalesEnquiry
        {
            get
            {
                return "spSalesEnquiry_Create";
            }
        }
    }
}
