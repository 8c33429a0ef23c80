/*
 * Holds the customer SQL as protected properties for a derived repository. Inline statements look
 * up customers by ID or by email or number, update verification codes, and insert contact-us and
 * newsletter rows. Guest login, registration, login and password changes are stored procedures
 * referenced by name.
 */
namespace NorlaRa.Persistence.Site.Customer
{
    public class CommandText
    {
        protected string _GetCustomerByID
        {
            get
            {
                // Unlike the email-or-number lookup, this query also returns Gender and the
                // verification fields IsVerifiedAccount, VerificationCode and VerificationType.
                return "SELECT TOP 1 CustomerID,OAuthUid,FirstName,LastName,EmailId,DialCode,MobileNumber,OAuthType,Gender,Status,IsVerifiedAccount,VerificationCode,VerificationType FROM Customer WITH(NOLOCK) WHERE CustomerID = @CustomerID; ";
            }
        }

        protected string _UpdateVerificationCode
        {
            get
            {
                // TOP(1) caps the update at one row, and the affected count is 0 when no customer
                // has that ID.
                return "UPDATE TOP(1) Customer SET VerificationCode = @VerificationCode WHERE CustomerID = @CustomerID;";
            }
        }

        protected string _GetCustomerByEmailOrNumber
        {
            get
            {
                // One @Username value is matched against both the email and the mobile number. If
                // several rows match, which one comes back is not defined because there is no
                // ORDER BY.
                return "SELECT TOP 1 CustomerID,OAuthUid,FirstName,LastName,EmailId,DialCode,MobileNumber,OAuthType,Status FROM Customer WITH(NOLOCK) WHERE EmailId = @Username OR MobileNumber = @Username; ";
            }
        }

        protected string _InsertContactUs
        {
            get
            {
                // CreatedDate is set on the server in UTC, so no date parameter is passed.
                return "INSERT INTO ContactUs (ContactName,ContactEmail,DialCode,MobileNumber,Message,CreatedDate) VALUES (@ContactName,@ContactEmail,@DialCode,@MobileNumber,@Message,GETUTCDATE()); ";
            }
        }

        protected string _InsertNewsletter
        {
            get
            {
                // The insert runs only when the email is not already present, so a repeated
                // sign-up affects zero rows instead of adding a duplicate.
                return "IF NOT EXISTS(SELECT TOP(1) EmailID FROM Newsletter WHERE EmailID = @EmailID) BEGIN\r\n\r\n\t    INSERT INTO Newsletter(EmailID,CreatedDate) VALUES(@EmailID,GETUTCDATE());\r\n\r\n    END";
            }
        }

        protected string _GuestLogin
        {
            get
            {
                return "spCustomer_GuestLogin";
            }
        }

        protected string _CustomerRegistration
        {
            get
            {
                return "spCustomer_Register";
            }
        }

        protected string _CustomerLogin
        {
            get
            {
                return "spCustomer_Login";
            }
        }

        protected string _ChangePassword
        {
            get
            {
                return "spCustomer_ChangePassword";
            }
        }

    }
}
