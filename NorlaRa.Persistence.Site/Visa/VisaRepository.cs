/*
 * Performs visa-application data access through Dapper, taking SQL text and procedure names from
 * the inherited CommandText. Each method takes a new connection from the injected provider inside
 * a using block, so calls share no state beyond that provider. Stored procedures are called with
 * CommandType.StoredProcedure, and the rest run inline SQL. Parameters are anonymous objects whose
 * property names become the named parameters.
 */
using Dapper;
using NorlaRa.Domain.Site.Models.Visa;
using NorlaRa.Persistence.Site.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace NorlaRa.Persistence.Site.Visa
{
    public class VisaRepository : CommandText, IVisaRepository
    {
        private readonly ISqlConnectionProvider _sqlConnection;

        public VisaRepository(ISqlConnectionProvider sqlConnection)
        {
            _sqlConnection = sqlConnection;
        }

        public async Task<VisaPackageViewModel> GetPackages(string destination)
        {
            // The model is created before the query, so it is returned even when no country row
            // comes back; CountryDetail is then null.
            VisaPackageViewModel viewModel = new VisaPackageViewModel();

            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    destination = destination
                };
                // The procedure must return the country result set first and the packages second.
                // The grid reader consumes result sets in sequence, so swapping the reads would
                // map the wrong rows.
                var multi = await db.QueryMultipleAsync(_GetPackages, _params, commandType: CommandType.StoredProcedure);
                viewModel.CountryDetail = multi.ReadFirstOrDefault<Domain.Site.Models.Country.CountryDetailModel>();
                // buffered: true loads all package rows into memory before the connection is
                // disposed at the end of the using block.
                viewModel.VisaPackages = multi.Read<VisaPackageModel>(true).AsList();
                return viewModel;
            }
        }

        public async Task<VisaApplicationViewModel> GetApplicationDetails(int customerID, int packageID)
        {
            VisaApplicationViewModel viewModel = new VisaApplicationViewModel();

            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    customerID = customerID,
                    packageID = packageID
                };
                // Here the tourists come first and the package row second, the opposite order to
                // GetPackages.
                var multi = await db.QueryMultipleAsync(_GetApplicationDetails, _params, commandType: CommandType.StoredProcedure);
                viewModel.Tourists = multi.Read<TouristModel>(true).AsList();
                // VisaApplicationPackage stays null when the second result set is empty.
                viewModel.VisaApplicationPackage = multi.ReadFirstOrDefault<VisaApplicationPackageModel>();
                return viewModel;
            }
        }

        public async Task<List<TouristModel>> InsertApplicationDetails(int customerID,int applicationID, string json)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    customerID = customerID,
                    applicationID = applicationID,
                    json = json
                };
                // The procedure receives all tourist data as one JSON string, and the rows it
                // returns are mapped to TouristModel.
                return (await db.QueryAsync<TouristModel>(_InsertApplicationDetails, _params, commandType: CommandType.StoredProcedure)).AsList();
            }
        }

        public async Task<int> CheckIsPassportNumberExists(int applicationID, string passportNumber)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    applicationID = applicationID,
                    passportNumber = passportNumber
                };
                // ExecuteScalarAsync reads the COUNT from the first column; a value above zero
                // means the passport is already on this application.
                return await db.ExecuteScalarAsync<int>(_CheckIsPassportNumberExists, _params);
            }
        }

        public async Task<int> DeleteTourist(int touristID)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    touristID = touristID
                };
                // Returns rows affected: 1 when the tourist was deleted, 0 when the ID is absent.
                return await db.ExecuteAsync(_DeleteTourist, _params);
            }
        }

        public async Task<ApplicationCheckoutModel> GetCheckoutDetails(int applicationID)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    applicationID = applicationID
                };
                // Returns the model's default value when the procedure yields no row, for example
                // for an unknown application ID.
                return await db.QueryFirstOrDefaultAsync<ApplicationCheckoutModel>(_GetCheckoutDetails, _params, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// A null networkPayment throws NullReferenceException while the parameters are built,
        /// before any command runs.
        /// </summary>
        public async Task<int> PaymentResponse(Domain.Site.Models.Common.NetworkPaymentResponseModel networkPayment)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    applicationID = networkPayment.ApplicationID,
                    isSuccess = networkPayment.IsSuccess,
                    returnResponse = networkPayment.ReturnResponse
                };
                // Returns the affected-row count the procedure reports, which ADO.NET gives as -1
                // when the procedure sets NOCOUNT ON.
                return await db.ExecuteAsync(_PaymentResponse, _params, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<VisaApplicationModel> GetApplicationStatusDetails(int applicationID)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    applicationID = applicationID
                };
                // Inline SQL, so no command type is given; an unknown ID yields the model's
                // default value.
                return await db.QueryFirstOrDefaultAsync<VisaApplicationModel>(_GetApplicationStatusDetails, _params);
            }
        }

        public async Task<VisaApplicationModel> ApplicationTrack(string applicationNumber, string emailId)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    applicationNumber = applicationNumber,
                    emailId = emailId
                };
                // Both the application number and the email are sent, and the procedure decides
                // whether they match.
                return await db.QueryFirstOrDefaultAsync<VisaApplicationModel>(_ApplicationTrack, _params, commandType: CommandType.StoredProcedure);
            }
        }

        public async Task<VisaApplicationNotificationModel> GetApplicationNotificationDetails(int applicationID)
        {
            using (IDbConnection db = _sqlConnection.GetConnection)
            {
                var _params = new
                {
                    applicationID = applicationID
                };
                // Because the query uses an inner join, an application without a matching customer
                // also yields the default value.
                return await db.QueryFirstOrDefaultAsync<VisaApplicationNotificationModel>(_GetApplicationNotificationDetails, _params);
            }
        }
    }
}
