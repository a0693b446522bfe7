using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.SystemInfo.Smbios;
using LORRILIA.Modules.Security.DataInterface;

namespace LORRILIA.Modules.Security.Business
{
    /// <summary>
    /// Retrieve the information about the System FPSMBios.
    /// </summary>
    internal class FPSMBiosMonitorBusiness : MonitorBusiness<FPSMBiosInfo>
    {
        /// <summary>
        /// SMBIOS系统厂商
        /// </summary>
        public const string MANUFACTURER_EVRITRA = "EVRITRA";

        private static object fpSMBiosLock = new object();
        private IFPSMBiosData fpSMBiosData;

        /// <summary>
        /// Constructor to update/get the data service
        /// </summary>
        public FPSMBiosMonitorBusiness( IDataFactory dataFactory ) : base( dataFactory )
        {
            fpSMBiosData = dataFactory.GetFPSMBiosData();
        }

        #region MonitorBusiness<FPSMBiosInfo> Members

        protected override object GetMyLock()
        {
            return fpSMBiosLock;
        }

        protected override FPSMBiosInfo GetInfo()
        {
            FPSMBiosInfo info = new FPSMBiosInfo();
            info.MemoryDevices = new List<FPSMBiosMemoryDevice>();

            string result = ErrorHandler.getInstance().TryExecute( () => {
                return this.fpSMBiosData.GetFPSMBiosInfo();
            } );
            if ( !string.IsNullOrEmpty( result ) )
            {
                FPSMBiosMemoryDevice memoryDevice = new FPSMBiosMemoryDevice(); // memory fields before the first MemoryDevice line go to no device
                string[] splitWords = { ":::" };
                foreach ( string line in result.Split( new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries ) )
                {
                    string[] infoPair = line.Split( splitWords, 2, StringSplitOptions.RemoveEmptyEntries );
                    if ( infoPair.Length > 1 )
                    {
                        switch ( infoPair[0] )
                        {
                            case "ChassisTypes":
                                info.ChassisType = infoPair[1];
                                break;
                            case "MachineType":
                                info.MachineType = infoPair[1];
                                break;
                            case "MachineTypeExtension":
                                info.MachineTypeExtension = infoPair[1];
                                break; 
                            case "Manufacturer":
                                info.Manufacturer = infoPair[1];
                                break;
                            case "MTM":
                                info.MTM = infoPair[1];
                                break;
                            case "SN":
                                info.SN = infoPair[1];
                                break;
                            case "MaxMemoryCapacity":
                                long maxMemoryCapacityInMB;
                                if ( !long.TryParse( infoPair[1], out maxMemoryCapacityInMB ) )
                                {
                                    break;
                                }
                                info.MaxMemoryCapacity = maxMemoryCapacityInMB;
                                break;
                            case "BankLocator":
                                memoryDevice.BankLocator = infoPair[1];
                                break;
                            case "FormFactor":
                                memoryDevice.FormFactor = infoPair[1];
                                break;
                            case "DeviceLocator":
                                memoryDevice.DeviceLocator = infoPair[1];
                                break;
                            case "MemoryType":
                                memoryDevice.MemoryType = infoPair[1];
                                break;
                            case "MemorySpeed":
                                int memorySpeed;
                                if ( !int.TryParse( infoPair[1], out memorySpeed ) )
                                {
                                    break;
                                }
                                memoryDevice.Speed = memorySpeed;
                                break;
                            case "MemoryManufacturer":
                                memoryDevice.MemoryManufacturer = infoPair[1];
                                break;
                            case "MemorySerialNumber":
                                memoryDevice.SerialNumber = infoPair[1];
                                break;
                            case "MemorySize":
                                Match memorySizeMatch = Regex.Match( infoPair[1], "^(\\d+)MB$" );
                                if ( memorySizeMatch.Success )
                                {
                                    long memorySize;
                                    if (!long.TryParse( memorySizeMatch.Groups[1].Value, out memorySize ) )
                                    {
                                        break;
                                    }
                                    // Convert MB to Bytes.
                                    memoryDevice.Size = memorySize << 20;
                                }
                                else
                                {
                                    memorySizeMatch = Regex.Match( infoPair[1], "^(\\d+)KB$" );
                                    if ( memorySizeMatch.Success )
                                    {
                                        long memorySize;
                                        if ( !long.TryParse( memorySizeMatch.Groups[1].Value, out memorySize ) )
                                        {
                                            break;
                                        }
                                        // Convert KB to Bytes.
                                        memoryDevice.Size = memorySize << 10;
                                    }
                                }
                                break;
                        }
                    }
                    else if ( infoPair.Length == 1 && StringHelper.Equals(infoPair[0], "MemoryDevice" ) )
                    {
                        memoryDevice = new FPSMBiosMemoryDevice();
                        info.MemoryDevices.Add( memoryDevice );
                    }
                }
            }

            return info;
        }

        #endregion

        public bool IsThinkFamily()
        {
            bool isTP = false;

            FPSMBiosInfo fpsmBiosInfo = GetInformation();

            if ( fpsmBiosInfo.MachineType != null )
            {
                string mt = StringHelper.ToUpper( fpsmBiosInfo.MachineType );
                if ( StringHelper.Equals( mt, "THINK" ) || StringHelper.Equals( mt, "THINKPAD" ) )
                {
                    Logger.getInstance().info("LORRILIA detected system as Think");
                    isTP = true;
                }
            }

            return isTP;
        }

        public bool IsIdeaFamily()
        {
            bool isIP = false;

            FPSMBiosInfo fpsmBiosInfo = GetInformation();

            if ( fpsmBiosInfo.MachineType != null )
            {
                string mt = StringHelper.ToUpper( fpsmBiosInfo.MachineType );
                if ( StringHelper.Equals( mt, "LENOVOCONSUMER" ) || StringHelper.Equals( mt, "IDEAPAD" ) )
                {
                    Logger.getInstance().info("LORRILIA detected system as Idea");
                    isIP = true;
                }
            }

            return isIP;
        }
        
        internal bool IsThinkPadEdgeExtension()
        {
            bool isExtension = false;

            FPSMBiosInfo fpsmBiosInfo = GetInformation();

            if (fpsmBiosInfo.MachineTypeExtension != null)
            {
                if(StringHelper.Equals(fpsmBiosInfo.MachineTypeExtension, "THINKPADEDGE") )
                {
                    Logger.getInstance().info("LORRILIA detected system as ThinkPad Edge");
                    isExtension = true;
                }
            }

            return isExtension;
        }

        internal bool IsIdeaPadExtension()
        {

            bool isExtension = false;

            FPSMBiosInfo fpsmBiosInfo = GetInformation();

            if(fpsmBiosInfo.MachineTypeExtension != null)
            {
                if(StringHelper.Equals(fpsmBiosInfo.MachineTypeExtension, "IDEAPAD"))
                {
                    Logger.getInstance().info("LORRILIA detected system as Idea Pad Extension");
                    isExtension = true;
                }
            }

            return isExtension;
        }

        #region Chassis Type

        internal bool IsNotebook()
        {
            bool isLaptop = false;
            FPSMBiosInfo fpsmBiosInfo = GetInformation();

            if (fpsmBiosInfo.ChassisType != null && StringHelper.Equals(fpsmBiosInfo.ChassisType, "Portable"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Notebook machine");
                isLaptop = true;
            }
			else
            {
				Logger.getInstance().info("LORRILIA detected system as a Desktop Machine");
			}

            return isLaptop;
        }

        #endregion
        #region Manufacturer
        internal Boolean IsEvritraMachine()
        {
            FPSMBiosInfo fpsmBiosInfo = GetInformation();
            
            if (StringHelper.Equals(StringHelper.ToUpper(fpsmBiosInfo.Manufacturer), MANUFACTURER_EVRITRA)|| StringHelper.Equals(fpsmBiosInfo.MachineType, "LENOVOCONSUMER")
                || StringHelper.Equals(fpsmBiosInfo.MachineType, "IDEAPAD")
                || StringHelper.Equals(fpsmBiosInfo.MachineType, "THINK")
                || StringHelper.Equals(fpsmBiosInfo.MachineType, "THINKPAD"))
            {
                Logger.getInstance().info("LORRILIA detected system as a Evritra Machine");
                return true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as a non-Evritra Machine");
                return false;
            }
        }
        #endregion
    }
}
