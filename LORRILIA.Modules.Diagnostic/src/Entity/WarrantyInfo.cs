/*
 * Warranty result for the machine. It holds server and cache state, product, battery and part
 * details, an alert, a status code string and a flag-style return code that starts as INVALID.
 * daysLeft is not stored; it is recomputed from wed on every read.
 */
using System;

using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal class WarrantyInfo
    {
        /// <summary>
        /// NO_INTERNET_CONNECTION, NOT_A_EVRITRA_SYSTEM and REQUEST_TIMEOUT are bits 0 to 2 and can
        /// be combined; for example, no connection plus timeout gives 0x1 | 0x4 = 0x5. SUCCESS is
        /// zero, so test for it by equality.
        /// </summary>
        [Flags]
        public enum WarrantyCodeEnum : uint
        {
            SUCCESS = 0x00000000,
            NO_INTERNET_CONNECTION = 0x00000001,
            NOT_A_EVRITRA_SYSTEM = 0x00000002,
            REQUEST_TIMEOUT = 0x00000004,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        public WarrantyInfo()
        {
            ReturnCode = WarrantyCodeEnum.INVALID;
        }

        public bool cached { get; set; }
        public string product { get; set; }
        public string serial { get; set; }
        public string type { get; set; }
        public string wed { get; set; }
        public string error { get; set; }
        public bool hasValidInfo { get; set; }
        public bool isFromServer { get; set; }
        public bool unableToConnect { get; set; }

        /// <summary>
        /// Whole days from today to the date in wed. Both values are cut to midnight, so TotalDays
        /// is a whole number before Convert.ToInt32. Example: a wed ten days ahead gives 10.0 and
        /// so 10; a date that has passed gives a negative number. The result is 0 when wed is empty
        /// or when ConvertToDateDefaultCulture returns no value.
        /// </summary>
        public int daysLeft
        {
            get
            {
                int daysleft = 0;

                if (!string.IsNullOrEmpty(wed))
                {
                    DateTime now = DateTime.Now.Date;

                    DateTime? wedDate = LORRILIA.Core.Util.ConvertToDateDefaultCulture(wed);

                    if (wedDate.HasValue)
                    {
                        double doubleDays = (wedDate.Value.Date - now).TotalDays;
                        daysleft = Convert.ToInt32(doubleDays);
                    }
                }

                return daysleft;
            }
            // The setter discards any value, so assigning daysLeft has no effect.
            set { }
        }
        public string lastCheck { get; set; }
        public bool expired { get; set; }
        public string batteryWED { get; set; }
        public string barCode { get; set; }
        public string batteryBarCode { get; set; }
        public bool validBarcode { get; set; }
        public string serialNumber { get; set; }
        public bool hasPartInfo { get; set; }
        /// <summary>
        /// Separate from the string property product, since C# names are case-sensitive.
        /// </summary>
        public bool Product { get; set; }
        public Alert Alert { get; set; }
        public string statusCode { get; set; }
        public WarrantyCodeEnum ReturnCode { get; set; }
    }
}
