/*
 * Reports product registration: the date, an alert, cache and app flags, and a return code.
 */
using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class ProductRegistrationInfo
    {
        [Flags]
        public enum ProductRegistrationEnum : uint
        {
            SUCCESS = 0x00,
            NO_INTERNET_CONNECTION = 0x01,
            NOT_A_EVRITRA_SYSTEM = 0x02,
            REQUEST_TIMEOUT = 0x04,
            SERVICE_UNAVAILABLE = 0x08,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000

        }

        #region Constructor
        public ProductRegistrationInfo()
        {
            this.ReturnCode = ProductRegistrationEnum.INVALID;
        }
        #endregion

        #region Properties
        public string RegistrationDate { get; set; }
        public Alert Alert { get; set; }
        public bool Cached { get; set; }
        public bool isMetroAppInstalled { get; set; }
        public ProductRegistrationEnum ReturnCode { get; set; }
        #endregion
    }
}
