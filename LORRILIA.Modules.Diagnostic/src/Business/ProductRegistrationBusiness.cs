using System;
using LORRILIA.Modules.Diagnostic.Data;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// The productRegistrationScreen is served by module Support's ProductRegistrationBusiness; the status list here only
    /// asks whether that screen is valid, which Support decides as below.
    /// </summary>
    internal class ProductRegistrationBusiness
    {
        public bool IsValid()
        {
            String currentLanguage = System.Globalization.CultureInfo.CurrentUICulture.ToString();
            bool isChineseLanguage = false;

            switch (currentLanguage)
            {
                case "zh-CN":
                case "zh-HK":
                case "zh-TW":
                    isChineseLanguage = true;
                    break;
            }
            return !isChineseLanguage && new SettingsMonitorBusiness(new DataFactory()).GetInformation(true).AlertProductRegistrationPerformance;
        }
    }
}
