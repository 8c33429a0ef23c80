/*
 * Reads and writes customer accounts, contact messages and newsletter sign-ups through Dapper.
 * Every method follows the same path: it takes a fresh connection from the injected provider,
 * builds an anonymous parameter object, runs one command, and disposes the connection when its
 * using block ends. The provider is the only state shared between calls, so the methods can be
 * called in any order. Commands given CommandType.StoredProcedure run as procedures and the rest
 * run as command text, with results returned as mapped models, scalars or affected-row counts
 * without further processing.
 */
using NorlaRa.Domain.Enums;
using NorlaRa.Domain.Models.Common;
using NorlaRa.Domain.Site.Models.Common;
using NorlaRa.Domain.Site.Models.Customer;
using NorlaRa.Persistence.Site.Configuration;
using System.Data;
using System.Threading.Tasks;
using Dapper;

namespace NorlaRa.Persistence.Site.Customer
{
    /// <summary>
    /// Customer account and site-message data access; one connection per call.
    /// </summary>
    public class CustomerRepository: CommandText, ICustomerRepository
    {
        /// <summary>
        /// Each call reads GetConnection once, and that call owns and disposes the connection it
        /// gets.
        /// </summary>
        private readonly ISqlConnectionProvider _sqlConnection;

        /// <summary>
        /// The provider is stored as given with no null check, so a null provider only fails at the
        /// first call that reads GetConnection.
        /// </summary>
        public CustomerRepository(ISqlConnectionProvider sqlConnection)
        {
            _sqlConnection = sqlConnection;
        }

        /// <summary>
        /// Both values are sent unchanged, so any matching of username against password happens in
        /// the procedure and not here.
        /// </summary>
        public async Task<CustomerModel> CustomerLogin(string username, string password)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                // Dapper binds each property of this anonymous object to the command parameter of
                // the same name, so renaming a property here breaks the binding without any
                // compile error.
                var _params = new
                {
                    username = username,
                    password = password
                };
                // QuerySingleOrDefault throws if the procedure returns more than one row; null
                // when credentials match nothing.
                return await db.QuerySingleOrDefaultAsync<CustomerModel>(_CustomerLogin, _params, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<int> UpdateVerificationCode(int customerID, string verificationCode)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    customerID = customerID,
                    verificationCode = verificationCode
                };
                // No commandType is passed, so this runs as command text, and the result is the
                // affected-row count reported by the database.
                return await db.ExecuteAsync(_UpdateVerificationCode, _params);
            }
        }

        public async Task<int> GuestLogin(CustomerModel customer)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                // Only the name, contact and IP fields of the model are sent, and any other
                // CustomerModel properties are ignored.
                var _params = new
                {
                    firstName = customer.FirstName,
                    lastName = customer.LastName,
                    emailId = customer.EmailId,
                    mobileNumber = customer.MobileNumber,
                    dialCode = customer.DialCode,
                    ipaddress = customer.IPAddress
                };
                // Returns the first column of the first row the procedure yields, or 0 when it
                // returns nothing.
                return await db.ExecuteScalarAsync<int>(_GuestLogin, _params, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<ResponseModel> CustomerRegistration(RegisterModel customer)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    oAuthUid = customer.OAuthUid,
                    oAuthType = customer.OAuthType,
                    firstName = customer.FirstName,
                    lastName = customer.LastName,
                    emailId = customer.EmailId,
                    password = customer.Password,
                    dialCode = customer.DialCode,
                    mobileNumber = customer.MobileNumber,
                    gender = customer.Gender,
                    ipaddress = customer.IPAddress,
                    status = customer.Status
                };
                // Null when the procedure returns no row, and more than one row throws, so callers
                // must handle a null ResponseModel.
                return await db.QuerySingleOrDefaultAsync<ResponseModel>(_CustomerRegistration, _params, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<CustomerModel> GetCustomerByEmailOrNumber(string username)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    username = username
                };
                // Two different customers matching by email and by number would make this throw,
                // since the query's TOP 1 returns at most one row only after matching.
                return await db.QuerySingleOrDefaultAsync<CustomerModel>(_GetCustomerByEmailOrNumber, _params);
            }
        }

        public async Task<CustomerModel> GetCustomerByID(int customerID)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    customerID = customerID
                };
                // Runs as command text and gives null when no row matches, while more than one
                // returned row makes QuerySingleOrDefault throw.
                return await db.QuerySingleOrDefaultAsync<CustomerModel>(_GetCustomerByID, _params);
            }
        }

        public async Task<ResponseModel> ChangePassword(int customerID, PasswordModel password)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                // Both passwords are passed exactly as held in the model, with no hashing or
                // comparison done in this method.
                var _params = new
                {
                    customerID = customerID,
                    oldPassword = password.OldPassword,
                    newPassword = password.NewPassword
                };
                // The procedure does not check the old password: its caller has checked the mailed
                // verification code. The result model carries its outcome.
                return await db.QuerySingleOrDefaultAsync<ResponseModel>(_ChangePassword, _params, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<int> InsertContactUs(ContactModel contact)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    contactName = contact.ContactName,
                    contactEmail = contact.ContactEmail,
                    dialCode = contact.DialCode,
                    mobileNumber = contact.MobileNumber,
                    message = contact.Message
                };
                // Runs as command text, and the value returned is the affected-row count rather
                // than the ID of a new record.
                return await db.ExecuteAsync(_InsertContactUs, _params);
            }
        }

        public async Task<int> InsertNewsletter(string email)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                // The address goes to the command under the parameter name emailID, so the command
                // text must use that name.
                var _params = new
                {
                    emailID = email
                };
                // Returns 1 for a new address and 0 when it was already subscribed.
                return await db.ExecuteAsync(_InsertNewsletter, _params);
            }
        }
    }
}
