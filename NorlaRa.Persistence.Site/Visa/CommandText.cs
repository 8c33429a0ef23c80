/*
 * Holds the visa SQL as protected properties for a derived repository. Four are inline statements:
 * a passport check, tourist deletion, application status and notification details. Six are
 * stored-procedure names for packages, application details, saving tourists, checkout, payment
 * responses and tracking.
 */
using System;

namespace NorlaRa.Persistence.Site.Visa
{
    public class CommandText
    {
        protected String _CheckIsPassportNumberExists
        {
            get
            {
                // Gives 0 when the passport is not on this application and the number of matches
                // otherwise. The check is scoped to one application, so the same passport can
                // appear on other applications.
                return "SELECT COUNT(1) FROM TouristDetails WHERE ApplicationID = @ApplicationID AND PassportNumber = @PassportNumber;";
            }
        }

        protected String _DeleteTourist
        {
            get
            {
                // TOP(1) limits the delete to one row, and the affected count is 0 when no tourist
                // has that ID.
                return "DELETE TOP(1) TouristDetails WHERE TouristID = @TouristID;";
            }
        }

        protected String _GetApplicationStatusDetails
        {
            get
            {
                // ISNULL turns missing application and payment statuses into 0, so readers never
                // see NULL in those columns.
                return "SELECT ApplicationID,ApplicationNumber,DateOfTravel,CustomerID,PackagePrice,NumberOfAdults,NumberOfChilds,TotalAmount,ISNULL(ApplicationStatus,0) AS ApplicationStatus,ISNULL(PaymentStatus,0) AS PaymentStatus FROM VisaApplication WHERE ApplicationID = @ApplicationID;";
            }
        }

        protected String _GetApplicationNotificationDetails
        {
            get
            {
                // Joins first and last name with a space and treats NULL parts as empty, so first
                // name A with a NULL last name gives 'A '. The inner join returns no row when the
                // application has no matching customer.
                return "SELECT ISNULL(cus.FirstName,'')+' '+ ISNULL(cus.LastName,'') AS CustomerName,va.ApplicationNumber, cus.DialCode,cus.MobileNumber,cus.EmailId,va.NumberOfAdults,va.PackagePrice,va.TotalAmount FROM VisaApplication va WITH(NOLOCK)\r\n    INNER JOIN Customer cus WITH(NOLOCK) ON cus.CustomerID = va.CustomerID\r\n    WHERE va.ApplicationID = @ApplicationID;";
            }
        }

        protected string _GetPackages
        {
            get
            {
                return "spVisa_GetPackages";
            }
        }

        protected string _GetApplicationDetails
        {
            get
            {
                return "spVisa_GetApplicationDetails";
            }
        }

        protected string _InsertApplicationDetails
        {
            get
            {
                return "spVisa_Application";
            }
        }

        protected string _GetCheckoutDetails
        {
            get
            {
                return "spVisa_CheckoutDetails";
            }
        }

        protected string _PaymentResponse
        {
            get
            {
                return "spVisa_PaymentResponse";
            }
        }

        protected string _ApplicationTrack
        {
            get
            {
                return "spVisa_ApplicationTrack";
            }
        }

    }
}
