/*
 * Declares license enums whose Description attributes give their display texts; LicenseStatusOld
 * uses 0 and the separate bits 1, 2 and 4.
 */
using System.ComponentModel;

namespace QLicense
{
    public enum AlnezaLicenseType
    {
        [Description("Постоянная")]
        Full = 0,
        [Description("Подписка")]
        Timed = 1
    }

    public enum LicenseTypes
    {
        [Description("Неизвестно")]
        Unknown,
        [Description("Single")]
        Single,
        [Description("Volume")]
        Volume
    }
    
    public enum LicenseStatusOld
    {
        UNDEFINED = 0,
        VALID = 1,
        INVALID = 2,
        CRACKED = 4
    }
}
