/*
 * Holds customer-related enumerations with explicit values starting at 1, except GenderType, whose
 * NotProvided is 0 and so is the default of an unset field.
 */
namespace NorlaRa.Domain.Enums
{
    public enum CustomerOAuthType
    {
        OwnSite = 1, Google = 2, Facebook = 3, Guest = 4
    }

    public enum CustomerStatus
    {
        Active = 1, InActive = 2, Disabled = 3, Deleted = 4
    }

    public enum VerificationType
    {
        EmailID = 1, MobileNumber = 2, ExternalAuthentication = 3
    }

    public enum SavedAddressType
    {
        Shipping = 1, Billing = 2, ShippingAndBilling = 3
    }

    public enum GenderType
    {
       NotProvided = 0, Male = 1, Female = 2, Unknown = 3
    }
}
