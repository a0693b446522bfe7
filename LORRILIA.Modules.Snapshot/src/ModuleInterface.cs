/*
 * Exposes snapshot operations to a host as a table of named delegates, each taking an input JSON
 * string and returning a success flag plus output JSON. Every operation first runs the
 * ShowSnapshot policy check. The baseline operations then call one BaselineManager method. The
 * load operations read a SnapshotInfo from the baseline, let a section-specific loader work on one
 * of its sections, keep only that section across a Clear, and serialize the result. Each call
 * builds its own BaselineManager and loader, so calls share no state, and any exception inside the
 * try becomes a {"Message": ...} object with a false return.
 */
using LORRILIA.Core.Interfaces;
using System.Collections.Generic;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Validation;
using Newtonsoft.Json.Linq;

namespace LORRILIA.Modules.Snapshot
{
    /// <summary>
    /// Implements IModule, so a host reaches these operations only by the string keys returned from
    /// GetMethods.
    /// </summary>
    public class ModuleInterface: IModule
    {
        /// <summary>
        /// Builds the name-to-operation table with 20 entries: four baseline operations and sixteen
        /// section loads. Each key equals its method's name, so a renamed method keeps working only
        /// if its key is updated too.
        /// </summary>
        public IDictionary<string, ModuleMethod> GetMethods()
        {
            // A fresh dictionary is built on every call, so a caller that edits the returned table
            // does not change what later callers receive.
            return new Dictionary<string, ModuleMethod>
            {
                {"AssertBaselineFileUserExists", AssertBaselineFileUserExists },
                {"AssertBaselineFileAdminExists", AssertBaselineFileAdminExists },
                {"UpdateBaselineUser", UpdateBaselineUser },
                {"UpdateBaselineAdmin", UpdateBaselineAdmin },

                {"LoadStorageDevicesInfo", LoadStorageDevicesInfo },
                {"LoadInstalledProgramsInfo", LoadInstalledProgramsInfo },
                {"LoadVideoCardsInfo", LoadVideoCardsInfo },
                {"LoadProcessorsInfo", LoadProcessorsInfo },
                {"LoadMemoryInfo", LoadMemoryInfo },
                {"LoadMotherboardInfo", LoadMotherboardInfo },
                {"LoadNetworkDevicesInfo", LoadNetworkDevicesInfo },
                {"LoadSoundCardsInfo", LoadSoundCardsInfo },
                {"LoadStartupProgramsInfo", LoadStartupProgramsInfo },
                {"LoadDisplayDevicesInfo", LoadDisplayDevicesInfo },
                {"LoadKeyboardsInfo", LoadKeyboardsInfo },
                {"LoadPrintersInfo", LoadPrintersInfo },
                {"LoadMouseDevicesInfo", LoadMouseDevicesInfo },
                {"LoadWebBrowsersInfo", LoadWebBrowsersInfo },
                {"LoadCdRomDrivesInfo", LoadCdRomDrivesInfo },
                {"LoadOperatingSystemsInfo", LoadOperatingSystemsInfo },
            };
        }

        /// <summary>
        /// Runs the policy check, then asks BaselineManager to assert the user baseline exists. It
        /// returns true with "{}" only if neither step throws. inputJson is not read.
        /// </summary>
        public bool AssertBaselineFileUserExists(string inputJson, out string outputJson)
        {
            var success = false;
            // The out parameter must be assigned before any return. "{}" is what the caller sees
            // on success, because only the catch replaces it.
            outputJson = "{}";
            // Built before the try, so an exception from the BaselineManager constructor
            // propagates to the caller instead of becoming a Message object.
            var manager = new BaselineManager();

            try
            {
                // Runs before the manager call, so a user without access causes no baseline work
                // and gets the refusal text as the Message.
                AssertShowSnapshot();
                manager.AssertBaselineUserExists();
                // Reached only when the assertion returned normally. A failed assertion has to
                // surface as an exception to be reported.
                success = true;
            }            
            catch (System.Exception ex)
            {
                // The exception text is the whole error payload. For example, a policy refusal
                // yields {"Message": PolicyValidation.MESSAGE_DISABLED} and a false return.
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }
            return success;
        }

        /// <summary>
        /// The admin counterpart of AssertBaselineFileUserExists: same policy check, same "{}" on
        /// success and Message on any exception.
        /// </summary>
        public bool AssertBaselineFileAdminExists(string inputJson, out string outputJson)
        {
            var success = false;
            outputJson = "{}";
            var manager = new BaselineManager();

            try
            {
                AssertShowSnapshot();
                // The only difference from the user variant is this call to the admin assertion.
                manager.AssertBaselineAdminExists();
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }
            return success;
        }

        /// <summary>
        /// Runs the policy check, then has BaselineManager update the user baseline. It returns
        /// "{}" and true when both finish without throwing.
        /// </summary>
        public bool UpdateBaselineUser(string inputJson, out string outputJson)
        {
            var success = false;
            outputJson = "{}";
            var manager = new BaselineManager();

            try
            {
                AssertShowSnapshot();
                // Any exception thrown while updating is caught below and returned as its message,
                // with false.
                manager.UpdateBaselineUser();
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }
            return success;
        }

        /// <summary>
        /// The admin counterpart of UpdateBaselineUser, with the same error mapping.
        /// </summary>
        public bool UpdateBaselineAdmin(string inputJson, out string outputJson)
        {
            var success = false;
            outputJson = "{}";
            var manager = new BaselineManager();

            try
            {
                AssertShowSnapshot();
                // Like every operation here, a failure is reported only through the Message text,
                // not the exception type.
                manager.UpdateBaselineAdmin();
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }
            return success;
        }

        /// <summary>
        /// Works like each Load method below. It reads the baseline snapshot, hands its HardDrives
        /// section to the storage loader, and serializes the snapshot with only that section
        /// reattached after Clear. It returns true with that JSON, or false with a Message.
        /// </summary>
        public bool LoadStorageDevicesInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            // The loader is built outside the try, as in every Load method, so its constructor's
            // exceptions are not turned into a Message.
            var  loader = new StorageDevices.Loader();
            // Declared before the try but used only inside it. The catch never reads it.
            SnapshotInfo devInfo = null;
            var success = false;
            
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                // If this returns null, the next line throws NullReferenceException, which the
                // catch reports as a Message.
                devInfo = manager.GetFromBaseline();

                // The return value is not used. The method's result is read back through
                // devInfo.HardDrives, so what the loader records must land in the object it was
                // given.
                loader.LoadInformation(devInfo.HardDrives);
                      
                // The reference is taken before Clear. Whatever Clear does to the snapshot's
                // sections, the loaded HardDrives object is put back afterwards. Reading it after
                // Clear would return whatever Clear left there.
                var hardDrives = devInfo.HardDrives;
                devInfo.Clear();
                // Reassigning after Clear means the serialized snapshot carries this section plus
                // whatever Clear leaves in the others.
                devInfo.HardDrives = hardDrives;
               
                // Assigned only after serialization succeeds. An exception here still leaves
                // success false and replaces the output with a Message.
                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                  

            return success;                  
        }

        /// <summary>
        /// Same read, load, clear, reattach and serialize sequence as LoadStorageDevicesInfo,
        /// applied to the Programs section.
        /// </summary>
        public bool LoadInstalledProgramsInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new InstalledPrograms.Loader();
            outputJson = "{}";
            SnapshotInfo devInfo = null;

            var success = false;

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.Programs);
               
                // Kept before Clear and restored after it, so the loaded programs survive the
                // reset.
                var programs = devInfo.Programs;
                devInfo.Clear();
                devInfo.Programs = programs;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                        

            return success;
        }

        /// <summary>
        /// Same sequence for the VideoCards section.
        /// </summary>
        public bool LoadVideoCardsInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new VideoCards.Loader();
            SnapshotInfo devInfo = null;

            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.VideoCards);

                // Capture, Clear, restore: reversing the order would serialize whatever Clear left
                // in VideoCards.
                var videoCards = devInfo.VideoCards;
                devInfo.Clear();
                devInfo.VideoCards = videoCards;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                                 

            return success;
        }

        /// <summary>
        /// Same sequence for the Processors section.
        /// </summary>
        public bool LoadProcessorsInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new Processors.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.Processors);

                // The processors reference is held across Clear so that it is the section put
                // back.
                var processors = devInfo.Processors;
                devInfo.Clear();
                devInfo.Processors = processors;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                          

            return success;            
        }

        /// <summary>
        /// Same sequence for the Memory section, using the MemoryDevices loader.
        /// </summary>
        public bool LoadMemoryInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new MemoryDevices.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.Memory);

                // Held across Clear and reassigned so the loaded memory data is what gets
                // serialized.
                var memory = devInfo.Memory;
                devInfo.Clear();
                devInfo.Memory= memory;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                      

            return success;
        }

        /// <summary>
        /// Same sequence for the Motherboard section.
        /// </summary>
        public bool LoadMotherboardInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new Motherboards.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.Motherboard);

                // Captured before Clear and restored after it, like the other sections.
                var motherboard = devInfo.Motherboard;
                devInfo.Clear();
                devInfo.Motherboard = motherboard;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                          

            return success;
        }

        /// <summary>
        /// Same sequence for the Network section. It differs from the other loads in two ways: its
        /// loader takes a constructor argument, here null, and the baseline is read through the
        /// overload that takes a bool.
        /// </summary>
        public bool LoadNetworkDevicesInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            // Passing null is part of how this loader is built here. Nothing else in this class
            // supplies the argument.
            var loader = new NetworkDevices.Loader(null);
            SnapshotInfo devInfo = null;

            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                // Only this load passes true to GetFromBaseline. Every other Load method uses the
                // parameterless call.
                devInfo = manager.GetFromBaseline(true);

                loader.LoadInformation(devInfo.Network);
                                
                // The network section is held across Clear and restored, as in the other loads.
                var network = devInfo.Network;
                devInfo.Clear();
                devInfo.Network = network;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                         

            return success;
        }

        /// <summary>
        /// Same sequence for the SoundCards section.
        /// </summary>
        public bool LoadSoundCardsInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new SoundCards.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.SoundCards);

                // Captured before Clear so the loaded sound cards are what gets serialized.
                var soundCards = devInfo.SoundCards;
                devInfo.Clear();
                devInfo.SoundCards = soundCards;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                           


            return success;
        }

        /// <summary>
        /// Same sequence for the StartupPrograms section.
        /// </summary>
        public bool LoadStartupProgramsInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new StartupPrograms.Loader();
            outputJson = "{}";
            SnapshotInfo devInfo = null;

            var success = false;

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.StartupPrograms );

                // Held across Clear and reassigned so only the startup data loaded here is kept in
                // that section.
                var startupPrograms = devInfo.StartupPrograms;
                devInfo.Clear();
                devInfo.StartupPrograms= startupPrograms;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                         
            
            return success;
        }

        /// <summary>
        /// Same sequence for the DisplayDevices section.
        /// </summary>
        public bool LoadDisplayDevicesInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new DisplayDevices.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.DisplayDevices);
                             
                // The reference survives Clear and is put back before serialization.
                var displayDevices = devInfo.DisplayDevices;
                devInfo.Clear();
                devInfo.DisplayDevices = displayDevices;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                        

            return success;
        }

        /// <summary>
        /// Same sequence for the Keyboards section.
        /// </summary>
        public bool LoadKeyboardsInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new Keyboards.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.Keyboards );                             

                // Captured before Clear, restored after it.
                var keyboards = devInfo.Keyboards;
                devInfo.Clear();
                devInfo.Keyboards = keyboards;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                          

            return success;
        }

        /// <summary>
        /// Same sequence for the Printers section.
        /// </summary>
        public bool LoadPrintersInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new Printers.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.Printers );                                            

                // Held across Clear so the loaded printers are the section that reaches the JSON.
                var printers = devInfo.Printers;
                devInfo.Clear();
                devInfo.Printers = printers;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                        

            return success;
        }

        /// <summary>
        /// Same sequence for the MouseDevices section, using the Mouse loader.
        /// </summary>
        public bool LoadMouseDevicesInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var  loader = new Mouse.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.MouseDevices);
                              
                // Captured before Clear and reassigned after it, like every other section.
                var mouseDevices = devInfo.MouseDevices;
                devInfo.Clear();
                devInfo.MouseDevices = mouseDevices;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                      

            return success;
        }

        /// <summary>
        /// Same sequence for the WebBrowsers section.
        /// </summary>
        public bool LoadWebBrowsersInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new WebBrowsers.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.WebBrowsers );

                // The browsers section is kept across Clear so it is the one serialized.
                var webBrowsers = devInfo.WebBrowsers;
                devInfo.Clear();
                devInfo.WebBrowsers = webBrowsers;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                         

            return success;
        }

        /// <summary>
        /// Same sequence for the CdRomDrives section.
        /// </summary>
        public bool LoadCdRomDrivesInfo(string inputJson, out string outputJson)
        {
            var manager = new BaselineManager();
            var loader = new CdRomDrives.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();
               
                loader.LoadInformation(devInfo.CdRomDrives );

                // Captured before Clear, restored after it.
                var cdRomDrives = devInfo.CdRomDrives;
                devInfo.Clear();
                devInfo.CdRomDrives = cdRomDrives;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }                       

            

            return success;
        }

        /// <summary>
        /// Same sequence for the OperatingSystems section, the last entry in the GetMethods table.
        /// </summary>
        public bool LoadOperatingSystemsInfo(string inputJson, out string outputJson)
        {
            var manager  = new BaselineManager();
            var loader = new OperatingSystem.Loader();
            SnapshotInfo devInfo = null;
            var success = false;
            outputJson = "{}";

            try
            {
                AssertShowSnapshot();
                devInfo = manager.GetFromBaseline();

                loader.LoadInformation(devInfo.OperatingSystems);

                // Held across Clear and reassigned so the loaded operating-system data is
                // serialized.
                var operatingSystems = devInfo.OperatingSystems;
                devInfo.Clear();
                devInfo.OperatingSystems = operatingSystems;

                outputJson = JsonHelper.ToJson(devInfo);
                success = true;
            }
            catch (System.Exception ex)
            {
                var jOb = new JObject
                {
                    {"Message", ex.Message}
                };
                outputJson = jOb.ToString();
            }

            return success;
        }

        // Snapshot/ShowSnapshot of Core's Hierarchy governs this screen. PolicyValidation is not woven in,
        // so each method checks the policy as the aspect would; the refusal becomes the method's message.
        private static void AssertShowSnapshot()
        {
            // Access is granted when the Snapshot/ShowSnapshot policy is in either of the two
            // listed states, Enabled or Undefined. Any other state is refused.
            if (!ValidationHelper.UserHasAccess("Snapshot", "ShowSnapshot", new[] { PolicyState.Enabled, PolicyState.Undefined }))
            {
                // Throwing lets every caller reuse its catch (System.Exception), so the refusal
                // reaches the host as {"Message": MESSAGE_DISABLED} with a false return.
                throw new System.UnauthorizedAccessException(PolicyValidation.MESSAGE_DISABLED);
            }
        }
    }
}
