using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.Support.Entity
{
    internal class ProductRegistrationInfo
    {
        #region Constructors
        public ProductRegistrationInfo()
        {
            ReturnCode = ProductRegistrationEnum.INVALID;
        }
        #endregion
        #region Properties
        public string RegistrationDate { get; set; }
        public Alert Alert { get; set; }
        public bool Cached { get; set; }
        public bool isMetroAppInstalled { get; set; }
        public ProductRegistrationEnum ReturnCode { get; set; }
        #endregion
        #region Enums
        [Flags]
        public enum ProductRegistrationEnum : UInt32
        {
            SUCCESS = 0,
            NO_INTERNET_CONNECTION = 1 << 0,
            NOT_A_EVRITRA_SYSTEM = 1 << 1,
            REQUEST_TIMEOUT = 1 << 2,
            SERVICE_UNAVAILABLE = 1 << 3,

            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
    }
}
