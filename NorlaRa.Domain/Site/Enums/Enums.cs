/*
 * Defines site-facing enumerations, several of which carry Description attributes with display
 * text that System.ComponentModel exposes through reflection. Most have explicit values starting
 * at 1, while NotifyType and OccupationType use implicit numbering from 0.
 */
using System.ComponentModel;

namespace NorlaRa.Domain.Site.Enums
{

    public enum ApplicationStatus
    {
        [Description("Visa application filled")]
        Filled = 1,
        [Description("Application in Process")]
        Process = 2
    }

    public enum CountryViewType
    {
        Default = 1,
        Destination = 2,
        Living = 3,
        DialCodes = 4
    }
    public enum FilterDateType
    {
        [Description("Today's")]
        Today = 1,
        [Description("Yesterday")]
        Yesterday = 2,
        [Description("This Week")]
        ThisWeek = 3,
        [Description("Last 7 Days")]
        Last7Days = 4,
        [Description("This Month")]
        ThisMonth = 5,
        [Description("Last Month")]
        LastMonth = 6,
        [Description("Last 3 Months")]
        Last3Months = 7,
        [Description("Last 6 Months")]
        Last6Months = 8,
        [Description("This Year")]
        ThisYear = 9,
        [Description("All Records")]
        All = 10,
        [Description("Custom Range")]
        CustomRange = 11
    }

    /// <summary>
    /// Has the same members and values as GenderType in NorlaRa.Domain.Enums but is a separate
    /// type, so values move between the two only by cast.
    /// </summary>
    public enum GenderType
    {
        NotProvided = 0, Male = 1, Female = 2, Unknown = 3
    }

    /// <summary>
    /// Success is 0, so an unset NotifyData.Type reads as Success.
    /// </summary>
    public enum NotifyType
    {
        Success, Error, Warning
    }

    /// <summary>
    /// No explicit values, so SelfEmployed is 0 and reordering members changes the stored numbers.
    /// </summary>
    public enum OccupationType
    {
        [Description("Self Employed")] SelfEmployed,
        [Description("Salaried")] Salaried,
        [Description("Student")] Student,
        [Description("Other")] Other
    }

    /// <summary>
    /// Pending is 0, so a newly created value or unset field reads as Pending.
    /// </summary>
    public enum PaymentStatus
    {
        [Description("Payment Pending")]
        Pending = 0,
        [Description("Payment Failed")]
        Failed = 1,
        [Description("Payment Seccess")]
        Seccess = 2
    }

    public enum ResponseStatus
    {
        SUCCESS = 1,
        FAILD = 2,
        ALREADYEXISTS = 3,
        SYSTEMPLUGIN = 4
    }

    public enum SubmitType
    {
        SaveOnly = 1,
        SaveAndContinue = 2
    }

    /// <summary>
    /// Mirrors CustomerOAuthType in NorlaRa.Domain.Enums member for member, yet the two types are
    /// distinct.
    /// </summary>
    public enum CustomerOAuthType
    {
        OwnSite = 1, Google = 2, Facebook = 3, Guest = 4
    }
}
