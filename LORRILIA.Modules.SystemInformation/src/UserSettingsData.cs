using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation;
using LORRILIA.Core.Helper;


namespace LORRILIA.Modules.SystemInformation
{
    //this interface is to get user settings related datas api
    interface IUserSettingsData : IData
    {
        int GetMachineCurrentLocation();

        bool IsUserAdministrator();

        float GetDPI();

        bool GetHighContrastConfig();
    }

    /*
    * this class is to access this custom settings data 
    */
    internal class UserSettingsData : Data.Data, IUserSettingsData
    {
        public enum DeviceCap
        {
            LOGPIXELSX = 88,
            LOGPIXELSY = 90,
        }

        public int GetMachineCurrentLocation()
        {
            int geoId = GetUserGeoID(GeoClass.Nation);
            return geoId;
        }

        public bool IsUserAdministrator()
        {
            return Util.IsUserAdministrator();
        }

        /// <summary>
        /// Gets the DPI setted for the system in both axes, and compare them, 
        /// returning the highest.
        /// </summary>
        /// <returns></returns>
        public float GetDPI()
        {
            List<int> valuesOfDpi = new List<int> { 96, 120, 144, 192 };
            IntPtr hDC = GetDC(IntPtr.Zero);
            ////Getting Both horizontal and vertical
            int horizontalDpi = GetDeviceCaps(hDC, (int)DeviceCap.LOGPIXELSX);
            int verticalDpi = GetDeviceCaps(hDC, (int)DeviceCap.LOGPIXELSY);

            ReleaseDC(IntPtr.Zero, hDC);
            ////The highest one
            return horizontalDpi > verticalDpi ? Util.DefineCloserInteger(horizontalDpi, valuesOfDpi) : Util.DefineCloserInteger(verticalDpi, valuesOfDpi);
        }

        [DllImport("gdi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = true)]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        private enum GeoClass
        {
            Nation = 16, //nation 
            Region = 14 //region
        }

        private const int GEO_FRIENDLYNAME = 0x00000008;//gets friendly name (regional like "English - United States")
        [DllImport("kernel32.dll", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetUserGeoID(GeoClass geoClass);

        public bool GetHighContrastConfig()
        {
            return SystemParameters.HighContrast;
        }
    }
}
