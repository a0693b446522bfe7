/*
 * Detects installed-software changes on the machine and turns them into display rows. An
 * unfiltered call reads the uninstall registry keys, both machine-wide and for the current user's
 * SID. It compares that snapshot with the XML snapshot saved by an earlier run, turns each
 * difference into an Add, Update or Remove log entry, and writes the new snapshot and the
 * accumulated log under the program-data SoftwareChange folders. Day and month queries skip the
 * registry and only reload, rewrite and date-filter the saved log. Every path ends in ProcessLOG,
 * which flattens log entries into string dictionaries capped at 50 per calendar day.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Text;
using System.Reflection;
using LORRILIA.Core.Helper;
using System.Xml.Serialization;
using LORRILIA.Modules.Checkup.Aspect;
using System.Collections.Generic;
using System.Globalization;
using LORRILIA.Core;
using System.Management;
using Microsoft.Win32;

namespace LORRILIA.Modules.Checkup.Business
{
    /// <summary>
    /// Holds only static members, so the snapshot and log files in the two folders below are the
    /// only state carried from one call to the next.
    /// </summary>
    [LogAspect]
    internal class ConfHistorySoftwareChangeBusiness
    {
        /// <summary>
        /// Descrição: Caminho para salvar os arquivos de mudanças de softwares.
        /// </summary>
        public static string PathSaveFileData
        {
            get
            {
                // The data folder holds the installed-software snapshot from the last run that
                // found a difference; GetListStartLast creates it when missing and reads the
                // newest file in it.
                return Path.Combine(Core.Util.ProgramDataLORRILIAPath, @"SoftwareChange/data");
            }
        }

        /// <summary>
        /// Descrição: Caminho para salvar os arquivos de mudanças de softwares.
        /// </summary>
        public static string PathSaveFileLog
        {
            get
            {
                // The log folder holds the accumulated change history; GetListStartLastLOG reads
                // the newest file here and SaveListLog overwrites logSoftwareChange.fit in it.
                return Path.Combine(Core.Util.ProgramDataLORRILIAPath, @"SoftwareChange/log");
            }
        }

        /// <summary>
        /// Descrição: retorna os eventos dos softwares de um dia.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramSoftwareChangeDataByDay(string day, string month, string year)
        {
            List<Dictionary<string, string>> listData = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            // int.Parse throws on non-numeric text, and the DateTime constructor throws on an
            // impossible date such as day 31 of a 30-day month, so callers must pass valid numeric
            // parts.
            DateTime dataStart = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
            // The range is half-open, from midnight of the day up to but not including midnight of
            // the next, because the filter uses >= start and < end.
            DateTime dataEnd = dataStart.AddDays(1);
            listData = GetProgramSoftwareChangeData(dataStart, dataEnd);

            return listData;
        }

        /// <summary>
        /// Descrição: retorna os eventos dos softwares de um mes.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramSoftwareChangeDataByMonth(string month, string year)
        {
            List<Dictionary<string, string>> listData = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            // The range runs from the first of the month up to, but not including, the first of
            // the next month; for month 12, AddMonths(1) rolls into January of the next year.
            DateTime dataStart = new DateTime(int.Parse(year), int.Parse(month), 1);
            DateTime dataEnd = dataStart.AddMonths(1);
            listData = GetProgramSoftwareChangeData(dataStart, dataEnd);

            return listData;
        }

        /// <summary>
        /// Descrição: destruindo os dados da lista e retornando os eventos dos softwares sem parametros.
        /// </summary>
        public static List<Dictionary<string, string>> GetProgramSoftwareChangeData()
        {
            List<Dictionary<string, string>> listData = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            // Passing DateTime.MinValue for both bounds turns off date filtering and, through
            // CompareListSoftwareChange, makes this the only entry point that rescans the registry
            // and updates the saved snapshot.
            listData = GetProgramSoftwareChangeData(DateTime.MinValue, DateTime.MinValue);

            return listData;
        }

        /// <summary>
        /// Descrição: retorna os eventos dos softwares.
        /// </summary>
        private static List<Dictionary<string, string>> GetProgramSoftwareChangeData(DateTime dataParamI, DateTime dataParamF)
        {
            // The day and month overloads always build an end bound at least one day after the
            // start, so they can never produce MinValue for both and never reach the unfiltered
            // branch.
            Boolean isNoFilter = (dataParamI == DateTime.MinValue && dataParamF == DateTime.MinValue);           
            List<Dictionary<string, string>> listData = CompareListSoftwareChange(dataParamI, dataParamF, isNoFilter);

            return listData;
        }

        /// <summary>
        /// Descrição: comparando a lista atual dos softwares instalados com o da execução anterior registrada.
        /// </summary>
        private static List<Dictionary<string, string>> CompareListSoftwareChange(DateTime dataParamI, DateTime dataParamF, Boolean forcedData)
        {
            // In the filtered branch these stay null, and GetProgramSoftwareChange then sees no
            // difference list and returns only the saved log.
            List<SoftwareChange> lstCurrentSoftwareChange = null;
            List<SoftwareChange> lstLastSoftwareChange = null;
            List<SoftwareChange> listDiff = null;

            if (forcedData)
            {
                lstCurrentSoftwareChange = GetCurrentSoftwareFromRegistry();
                lstLastSoftwareChange = GetListStartLast().ToList();

                // Differences are judged on identifying number plus version, so a version bump
                // puts both the old and the new entry into listDiff.
                listDiff = DiffSoftware(lstCurrentSoftwareChange, lstLastSoftwareChange);
                // The snapshot is saved only when listDiff is non-empty, so on an unchanged
                // machine the older snapshot file stays as the baseline.
                SaveNewList(lstCurrentSoftwareChange, lstLastSoftwareChange, listDiff);
            }

            List<SoftwareChangeLOG> listSoftwares = GetProgramSoftwareChange(lstCurrentSoftwareChange, lstLastSoftwareChange, listDiff);           
            // The log is written back even on filtered queries, where it is the same list just
            // loaded, re-sorted newest first.
            SaveListLog(listSoftwares);

            // Filtering comes after saving, so the stored log is never cut down to the requested
            // range.
            if (!forcedData) listSoftwares = listSoftwares.Where(o => (o.Date >= dataParamI && o.Date < dataParamF)).ToList();
            return ProcessLOG(listSoftwares);
        }

        /// <summary>
        /// Descrição: recebe a lista atual, compara com a antiga e retorna a diferença se encontrar 
        /// tambem tem a adição e a remoção.
        /// </summary>
        private static List<SoftwareChange> DiffSoftware(List<SoftwareChange> current, List<SoftwareChange> previous)
        {
            // Entries now installed that have no equal in the previous snapshot: new software, or
            // an existing product with a new version.
            var q1 = (from c in current
                      where !previous.Any(p => p.Equals(c))
                      select c);

            // Entries from the previous snapshot with no equal now: removed software, or the old
            // version of an updated product.
            var q2 = (from p in previous
                      where !current.Any(c => c.Equals(p))
                      select p);

            // Union drops duplicates using SoftwareChange.Equals and GetHashCode. Example:
            // previous {X 1.0, Y 2.0} and current {X 1.1, Y 2.0} give q1 {X 1.1} and q2 {X 1.0},
            // so the result holds both X entries and no Y.
            var q3 = q1.Union(q2).ToList();

            return q3;
        }

        /// <summary>
        /// Descrição: recebe a lista atual e a antiga aonde são registradas as mudanças durante o historico que a maquina fica.
        /// </summary>
        private static List<SoftwareChangeLOG> GetProgramSoftwareChange(List<SoftwareChange> lstCurrentSoftwareChange, 
                                                                        List<SoftwareChange> lstLastSoftwareChange,
                                                                        List<SoftwareChange> DifferencesList)
        {
            // New entries are appended to the saved history so the log accumulates across runs.
            List<SoftwareChangeLOG> lstProgramSoftwareChange = GetListStartLastLOG();

            // Requiring a non-empty previous snapshot means the first run, when no snapshot exists
            // and every installed product is a difference, records no log entries and only saves
            // the baseline.
            if (DifferencesList != null && DifferencesList.Count > 0 && lstLastSoftwareChange.Count > 0)
            {                
                SoftwareChange oldSoftwareChange;
                SoftwareChange newSoftwareChange;
                foreach (var item in DifferencesList)
                {
                    SoftwareChangeLOG log = new SoftwareChangeLOG();
                    log.Name = item.Name;
                    log.IdentifyingNumber = item.IdentifyingNumber;
                    
                    // Classification matches by Name, not by identifying number: a name present in
                    // both snapshots is an Update, present only now is an Add, present only before
                    // is a Remove.
                    if (lstCurrentSoftwareChange.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name)) != null           //atual
                        && lstLastSoftwareChange.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name)) != null             //anterior
                        && DifferencesList.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name)) != null                   //diferença
                        )
                    {
                        // Both sides are looked up again by name, so whichever entry of an old/new
                        // pair the loop is on, the log gets the same old and new values.
                        oldSoftwareChange = lstLastSoftwareChange.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name));
                        newSoftwareChange = lstCurrentSoftwareChange.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name));

                        ComparePropertiesChanged(oldSoftwareChange, newSoftwareChange, log);

                        log.Command = "Update";
                        log.Date = DateTime.Now;
                    }
                    else if (lstCurrentSoftwareChange.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name)) != null)      //atual
                    {
                        log.Command = "Add";
                        log.Date = DateTime.Now;
                    }
                    else if (lstLastSoftwareChange.FirstOrDefault(c => StringHelper.Equals(c.Name, item.Name)) != null)         //anterior
                    {
                        log.Command = "Remove";
                        log.Date = DateTime.Now;  
                    }
                    else
                    {
                        log.Command = "None";
                        log.Date = DateTime.Now;
                    }

                    //adiciona no arquivo de log
                    if (!lstProgramSoftwareChange.Exists(l => StringHelper.Equals(l.IdentifyingNumber, log.IdentifyingNumber)
                                                          && StringHelper.Equals(l.Command, log.Command) 
                                                          && StringHelper.Equals(l.Date.ToString("ddMMyyyyHHmm"), log.Date.ToString("ddMMyyyyHHmm"))))
                    {
                        lstProgramSoftwareChange.Add(log);
                    }
                   
                }
            }

            // Newest first; ProcessLOG depends on this order so that its per-day cap keeps the
            // latest entries.
            return lstProgramSoftwareChange.OrderByDescending(l => l.Date).ToList();
        }

        /// <summary>
        /// Descrição: comparar as propriedades dos objetos para saber oque mudou.
        /// </summary>
        public static void ComparePropertiesChanged(SoftwareChange originalObject, SoftwareChange changedObject,SoftwareChangeLOG log)
        {
            // Walks every public property of the runtime type, and a non-string value becomes null
            // through the as cast. When several properties differ, each overwrites the previous
            // one, so the log keeps only the last differing property visited, and reflection does
            // not guarantee the order in which properties are returned.
            foreach (PropertyInfo property in originalObject.GetType().GetProperties())
            {
                var value1 = property.GetValue(originalObject, null) as string;
                var value2 = property.GetValue(changedObject, null) as string;
                
                if (!StringHelper.Equals(value1, value2))
                {
                    log.NamePropertieChanged = property.Name;
                    log.NewValue = value2;
                    log.OldValue = value1;
                }
            }
        }

        /// <summary>
        /// Descrição: grava a nova lista para futuras comparações
        /// </summary>
        private static void SaveNewList(List<SoftwareChange> lstCurrentSoftwareChange,
                                        List<SoftwareChange> lstLastSoftwareChange, 
                                        List<SoftwareChange> listDiff)
        {
            if (listDiff.Count > 0) 
            {
                // The full current list is written, not just the differences, because the file
                // becomes the next run's baseline for comparison.
                var resultList = lstCurrentSoftwareChange.Except(lstLastSoftwareChange).ToList();

                //gera arquivo com os softwares atuais
                XmlSerializer xmlSerializer = new XmlSerializer(lstCurrentSoftwareChange.GetType());
                StringBuilder outXml = new StringBuilder();
                StringWriter writer = new StringWriter(outXml);
                xmlSerializer.Serialize(writer, lstCurrentSoftwareChange);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(outXml.ToString());
                // The fixed file name replaces the previous snapshot; the data folder exists
                // because GetListStartLast created it earlier in the same call.
                doc.Save(Path.Combine(PathSaveFileData, "dataSoftwareChange.fit"));
            }
        }

        /// <summary>
        /// Descrição: carrega o xml e retorna a lista com os dados gravados.
        /// </summary>
        private static List<SoftwareChange> GetListStartLast()
        {
            List<SoftwareChange> lstLastSoftwareChange = new List<SoftwareChange>();
            
            if (!Directory.Exists(PathSaveFileData)) Directory.CreateDirectory(PathSaveFileData);

            DirectoryInfo directory = new DirectoryInfo(PathSaveFileData);
            // Reads the newest file anywhere under the folder, subfolders included, rather than a
            // fixed name, so any file placed there must deserialize as a SoftwareChange list or
            // Deserialize throws.
            FileInfo lastFio = GetNewestFile(directory);
            if (lastFio != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver set, loading the file does not fetch external DTDs or entities
                // it references.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(lastFio.FullName);
                XmlNodeReader nodeReader = new XmlNodeReader(xmlDocument.DocumentElement);
                XmlSerializer serializer = new XmlSerializer(lstLastSoftwareChange.GetType());
                object obj = serializer.Deserialize(nodeReader);
                return (List<SoftwareChange>)obj;
            }

            // With no saved file, an empty list is returned, and every installed product then
            // counts as a difference.
            return lstLastSoftwareChange;
        }

        /// <summary>
        /// Descrição: carrega o xml e retorna a lista com os dados gravados.
        /// </summary>
        private static List<SoftwareChangeLOG> GetListStartLastLOG()
        {
            List<SoftwareChangeLOG> lstProgramSoftwareChange = new List<SoftwareChangeLOG>();

            if (!Directory.Exists(PathSaveFileLog)) Directory.CreateDirectory(PathSaveFileLog);

            DirectoryInfo directory = new DirectoryInfo(PathSaveFileLog);
            // Uses the same newest-file lookup as the snapshot, so the most recently written file
            // in the log folder or its subfolders is the history that gets extended.
            FileInfo lastFio = GetNewestFile(directory);
            if (lastFio != null)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(lastFio.FullName);
                XmlNodeReader nodeReader = new XmlNodeReader(xmlDocument.DocumentElement);
                XmlSerializer serializer = new XmlSerializer(lstProgramSoftwareChange.GetType());
                object obj = serializer.Deserialize(nodeReader);
                return (List<SoftwareChangeLOG>)obj;
            }

            // An empty list when no log file exists yet, so the history starts from nothing.
            return lstProgramSoftwareChange;
        }

        /// <summary>
        /// Descrição: dispara o evento para gravar a lista com os logs
        /// </summary>
        private static void SaveListLog(List<SoftwareChangeLOG> listlog)
        {
            // Nothing is written for an empty list, so an existing log file is left as it is.
            if (listlog.Count > 0)
            {
                XmlSerializer xmlSerializer = new XmlSerializer(listlog.GetType());
                StringBuilder outXml = new StringBuilder();
                StringWriter writer = new StringWriter(outXml);
                xmlSerializer.Serialize(writer, listlog);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(outXml.ToString());
                // Always the same file name, so each save replaces the whole stored history with
                // this list.
                doc.Save(Path.Combine(PathSaveFileLog, "logSoftwareChange.fit"));
            }
        }

        /// <summary>
        /// Descrição: montar a lista conforme o a tela montar de baixo pra cima, maximo de 50 por dia.
        /// </summary>
        private static List<Dictionary<string, string>> ProcessLOG(List<SoftwareChangeLOG> listlog)
        {
            List<Dictionary<string, string>> listDatas = new List<Dictionary<string, string>>();
            Dictionary<string, string> dicData = new Dictionary<string, string>();
            Dictionary<string, int> dicDataContDay = new Dictionary<string,int>();
            string key;

            foreach (SoftwareChangeLOG obj in listlog)
            {
                if (obj != null)
                {
                    // The key is the day only; in a custom format, "/" is replaced by the current
                    // culture's date separator, and the same string becomes the row's Date value.
                    key = obj.Date.ToString("MM/dd/yyyy");	
                    if (!dicDataContDay.ContainsKey(key)) dicDataContDay.Add(key, 0);
                    // Because the input is newest first, the rows kept for a day are its 50 latest
                    // entries; with 60 entries on one day, 50 rows come out and the 10 oldest are
                    // dropped.
                    if (dicDataContDay[key] < 50)
                    {
                        dicData = new Dictionary<string, string>();
                        dicData["Name"] = obj.Name;
                        dicData["Command"] = obj.Command;
                        dicData["Date"] = key;
                        // Type and Status have the same fixed values on every row.
                        dicData["Type"] = "Software";
                        dicData["Status"] = "information";
                        // Add cannot collide here because the dictionary was just created; every
                        // row carries this key.
                        dicData.Add("DIV", "DIV");

                        listDatas.Add(dicData);

                        dicDataContDay[key]++;
                    }
                }
            }

            return listDatas;
        }

        /// <summary>
        /// Descrição: retorna o ultimo arquivo de mudanças de softwares. 
        /// </summary>
        public static FileInfo GetNewestFile(DirectoryInfo directory)
        {
            // Only files directly in this folder decide whether anything is returned: a folder
            // with no files of its own gives null even when its subfolders hold files.
            FileInfo[] files = directory.GetFiles();

            if (files.Length > 0)
            {
                // When it has files, each subfolder's newest file joins them, nulls from empty
                // subfolders sort as MinValue, and the most recently written file wins.
                return files.Union(directory.GetDirectories().Select(d => GetNewestFile(d)))
                                                  .OrderByDescending(f => (f == null ? DateTime.MinValue : f.LastWriteTime))
                                                  .FirstOrDefault();
            }
            
            return null;
        }

        /// <summary>
        /// Descrição: retorna a lista dos softwares instalados na maquina.
        /// </summary>
        private static List<SoftwareChange> GetListStartCurrent(ManagementObjectCollection managementObjectCollection)
        {
            // Builds software entries from WMI objects, then adds uninstall-key entries through
            // WMI registry calls for the names not yet present.
            List<SoftwareChange> lstSoftwares = new List<SoftwareChange>();

            SoftwareChange _objSoftware;
            foreach (ManagementObject managementObject in managementObjectCollection)
            {
                // Objects with an empty Name are skipped.
                if (!string.IsNullOrEmpty(Core.Util.GetValue(managementObject["Name"])))
                {
                    _objSoftware = new SoftwareChange
                    {
                        Name = Core.Util.GetValue(managementObject["Name"]),
                        Description = Core.Util.GetValue(managementObject["Description"]),
                        Caption = Core.Util.GetValue(managementObject["Caption"]),
                        IdentifyingNumber = Core.Util.GetValue(managementObject["IdentifyingNumber"]),
                        InstallDate = Core.Util.GetValue(managementObject["InstallDate"]),
                        Version = Core.Util.GetValue(managementObject["Version"])
                    };

                    if (_objSoftware.InstallDate != null)
                    {
                        // A yyyyMMdd value is rearranged into MM/dd/yyyy with literal slashes.
                        // Substring throws when the text is shorter than 6 characters, and the
                        // catch then falls back to today's date; a value of exactly 6 characters
                        // gives an empty day part.
                        try { _objSoftware.InstallDate = _objSoftware.InstallDate.Substring(4, 2) + "/" + _objSoftware.InstallDate.Substring(6) + "/" + _objSoftware.InstallDate.Substring(0, 4); }
                        catch { _objSoftware.InstallDate = DateTime.Now.ToString("MM/dd/yyyy"); }
                    }

                    lstSoftwares.Add(_objSoftware);
                }
            }

            //Get Software 32
            GetInstalledSoftwareDetails(lstSoftwares, @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall");

            //Get Software 64
            GetInstalledSoftwareDetails(lstSoftwares, @"Software\Microsoft\Windows\CurrentVersion\Uninstall");

            return lstSoftwares;
        }

        /// <summary>
        /// Descrição: Pega os dados dos sotwares instalados.
        /// </summary>
        private static List<SoftwareChange> GetInstalledSoftwareDetails(List<SoftwareChange> lstSoftwares, string keyPath)
        {
            // Registry reads go through the WMI StdRegProv class in the local machine's
            // root\default namespace; Connect and EnumKey run outside the try, so their failures
            // reach the caller.
            ManagementScope ms = new ManagementScope("\\\\" + System.Environment.MachineName + "\\root\\default");
            ms.Connect();
            ManagementPath path = new ManagementPath("StdRegProv");
            ManagementClass registry = new ManagementClass(ms, path, null);
            // The third element is the output slot: InvokeMethod writes EnumKey's subkey names
            // back into methodArgs[2].
            object[] methodArgs = { 0x80000002, keyPath, null };
            uint retval = (uint)registry.InvokeMethod("EnumKey", methodArgs);
            try
            {
                if (methodArgs[2] != null)
                {
                    string[] subkeysArray = methodArgs[2] as string[];
                    if (subkeysArray == null)
                        return lstSoftwares;
                    ManagementBaseObject inputMethodParams = registry.GetMethodParameters("GetStringValue");
                    inputMethodParams["hDefKey"] = 0x80000002;
                    string valueKey = "";
                    ManagementBaseObject outputMethodName = null;

                    SoftwareChange objSoftwares;
                    foreach (string subkey in subkeysArray)
                    {
                        valueKey = "DisplayName";
                        inputMethodParams["sSubKeyName"] = keyPath + "\\" + subkey;
                        inputMethodParams["sValueName"] = valueKey;
                        outputMethodName = registry.InvokeMethod("GetStringValue", inputMethodParams, null);
                        // A subkey without a readable DisplayName is skipped entirely.
                        if (outputMethodName != null && (uint)outputMethodName["ReturnValue"] == 0)
                        {
                            objSoftwares = new SoftwareChange();

                            try { objSoftwares.Name = outputMethodName["sValue"].ToString(); objSoftwares.Caption = outputMethodName["sValue"].ToString(); }
                            catch { objSoftwares.Name = string.Empty; objSoftwares.Caption = string.Empty; }

                            valueKey = "DisplayVersion";
                            inputMethodParams["sSubKeyName"] = keyPath + "\\" + subkey;
                            inputMethodParams["sValueName"] = valueKey;
                            outputMethodName = registry.InvokeMethod("GetStringValue", inputMethodParams, null);
                            try
                            {
                                // A missing version becomes an empty string.
                                if ((uint)outputMethodName["ReturnValue"] == 0)
                                    objSoftwares.Version = outputMethodName["sValue"].ToString();
                                else
                                    objSoftwares.Version = "";
                            }
                            catch { objSoftwares.Version = string.Empty; }

                            valueKey = "InstallDate";
                            inputMethodParams["sSubKeyName"] = keyPath + "\\" + subkey;
                            inputMethodParams["sValueName"] = valueKey;
                            outputMethodName = registry.InvokeMethod("GetStringValue", inputMethodParams, null);
                            try
                            {
                                // A missing install date becomes today's short date, whose format
                                // depends on the current culture.
                                if ((uint)outputMethodName["ReturnValue"] == 0)
                                    objSoftwares.InstallDate = outputMethodName["sValue"].ToString();
                                else
                                    objSoftwares.InstallDate = DateTime.Now.ToShortDateString();
                            }
                            catch { objSoftwares.InstallDate = DateTime.Now.ToShortDateString(); }

                            // Only names not yet listed are added, and the identifying number is
                            // derived from the name because this path reads no product code.
                            if (!lstSoftwares.Exists(n => StringHelper.Equals(n.Name, objSoftwares.Name)))
                            {
                                objSoftwares.IdentifyingNumber = RemoveSpecialCarac(objSoftwares.Name);
                                lstSoftwares.Add(objSoftwares);
                            }
                        }
                    }
                }
            }
            catch { }

            return lstSoftwares;
        }

        /// <summary>
        /// Description: Static methods to remove special characters or list of characters.
        /// </summary>
        public static string RemoveSpecialCarac(string texto)
        {

            // Both strings have 64 characters and are paired by position: each character of the
            // first is replaced by the character at the same index of the second, so they must
            // keep equal lengths. Example: "Foo Bar (x64)" becomes "Foo_Bar__x64_".
            string stringComAcentos = "!@#$%¨&*()-?:{}][ÄÅÁÂÀÃäáâàãÉÊËÈéêëèÍÎÏÌíîïìÖÓÔÒÕöóôòõÜÚÛüúûùÇç ";
            string stringSemAcentos = "_________________AAAAAAaaaaaEEEEeeeeIIIIiiiiOOOOOoooooUUUuuuuCc_";

            for (int i = 0; i < stringComAcentos.Length; i++)
            {
                // Trim runs after every replacement; a null argument throws.
                texto = texto.Replace(stringComAcentos[i].ToString(), stringSemAcentos[i].ToString()).Trim();
            }
            return texto;
        }

        /// <summary>
        /// Pega a lista de softwares do registro do windows.
        /// </summary>
        public static List<SoftwareChange> GetCurrentSoftwareFromRegistry()
        {
            // Native and 32-bit uninstall paths; sources read earlier win when two entries share a
            // display name.
            var softwareKeys = new[] {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            List<SoftwareChange> listSoftwares = new List<SoftwareChange>();

            foreach (string keyName in softwareKeys)
            {
                // Machine-wide entries are read first; a key that does not exist opens as null and
                // is skipped.
                using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (baseKey != null)
                    {
                        PopulateListWithRegistry(baseKey, listSoftwares);
                    }
                }
            }

            // The same two paths are then read under HKEY_USERS for the SID this call returns,
            // which adds per-user installations of that user.
            string usersid = Core.Util.GetCurrentUserSIDAsService();

            foreach (string keyName in softwareKeys)
            {
                using (RegistryKey baseKey = Registry.Users.OpenSubKey(usersid + @"\" + keyName))
                {
                    if (baseKey != null)
                    {
                        PopulateListWithRegistry(baseKey, listSoftwares);
                    }
                }
            }

            return listSoftwares;
        }

        private static bool TestRegistryKey(RegistryKey key)
        {
            
            // Accepts only entries that have a display name, are not flagged as system components,
            // have no ReleaseType and no ParentKeyName, and have an UninstallString or a NoRemove
            // value. Convert.ToInt32 throws on a non-numeric SystemComponent, and the caller's
            // catch then skips that entry.
            if (key.GetValue("DisplayName") != null &&
                ( key.GetValue("SystemComponent") == null || Convert.ToInt32(key.GetValue("SystemComponent")) != 1 ) &&
                key.GetValue("ReleaseType") == null &&
                key.GetValue("ParentKeyName") == null &&
                ( key.GetValue("UninstallString") != null || key.GetValue("NoRemove") != null ) )
            {
                return true;
            }
            return false;
        }

        private static bool CheckSwVisibility(RegistryKey key)
        {
            bool check = false;
            try
            {
                // After TestRegistryKey has passed, the only condition here that can still fail is
                // a ParentDisplayName value, which hides entries that have a parent.
                check = key.GetValue("DisplayName") != null &&
                        key.GetValue("ReleaseType" ) == null &&
                        key.GetValue("ParentDisplayName") == null;
                        
                    
            }
            catch(Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return check;
        }

        private static void PopulateListWithRegistry (RegistryKey rk, List<SoftwareChange> listSoftwares)
        {
            foreach (string skName in rk.GetSubKeyNames())
            {
                using (RegistryKey sk = rk.OpenSubKey(skName))
                {
                    try
                    {
                        SoftwareChange objSw = new SoftwareChange();

                        if (TestRegistryKey(sk))
                        {
                            // The duplicate check uses == on Name, an exact case-sensitive
                            // comparison, while the WMI path compares with StringHelper.Equals.
                            if (!listSoftwares.Any(s => s.Name == sk.GetValue("DisplayName").ToString()))
                            {
                                // Description starts as the display name and is replaced by
                                // Comments when that value exists.
                                objSw.Description = objSw.Caption = objSw.Name = sk.GetValue("DisplayName").ToString();
                                if (!CheckSwVisibility(sk))
                                {
                                    // continue leaves the using block, so the subkey is still
                                    // disposed.
                                    continue;
                                }

                                if (sk.GetValue("InstallDate") != null)
                                {
                                    // The install date may not be valid, so we should check the format to make sure
                                    string date = sk.GetValue("InstallDate").ToString();
                                    // Only an eight-digit value is converted; otherwise
                                    // InstallDate stays null. ParseExact still throws on an
                                    // impossible date such as month 13, and the catch then drops
                                    // the whole entry.
                                    if (System.Text.RegularExpressions.Regex.IsMatch(date, @"^\d{8}$"))
                                    {
                                        // The install date is sometimes stored in a format other than MM/dd/yyyy
                                        objSw.InstallDate = DateTime.ParseExact(date, "yyyyMMdd", new CultureInfo("en-US")).ToString("MM/dd/yyyy");
                                    }
                                }

                                if (sk.GetValue("Comments") != null)
                                {
                                    objSw.Description = sk.GetValue("Comments").ToString();
                                }

                                if (sk.GetValue("DisplayVersion") != null)
                                {
                                    objSw.Version = sk.GetValue("DisplayVersion").ToString();
                                }

                                if (sk.GetValue("Publisher") != null)
                                {
                                    objSw.Publisher = sk.GetValue("Publisher").ToString();
                                }

                                // The subkey name is the identifying number, which together with
                                // Version decides equality in DiffSoftware, so a product whose
                                // subkey name changes shows up as a difference even with an
                                // unchanged version.
                                objSw.IdentifyingNumber = skName;

                                listSoftwares.Add(objSw);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.getInstance().Handle(ex);
                    }
                }
            }
        }
    }

    #region Class
    /// <summary>
    /// One snapshot entry, written and read with XmlSerializer, which stores its public read-write
    /// properties.
    /// </summary>
    [Serializable]
    public class SoftwareChange
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Caption { get; set; }
        public string IdentifyingNumber { get; set; }
        public string InstallDate { get; set; }
        public string Version { get; set; }
        public string Publisher { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two entries are equal when IdentifyingNumber and Version match under
        /// StringHelper.Equals; Name, Caption, Description, InstallDate and Publisher are ignored,
        /// so a change in those alone never counts as a difference.
        /// </summary>
        public override bool Equals(object obj)
        {
            Boolean result = false;

            if (obj != null && obj is SoftwareChange)
            {
                result = (StringHelper.Equals(this.IdentifyingNumber, (obj as SoftwareChange).IdentifyingNumber) && StringHelper.Equals(this.Version, (obj as SoftwareChange).Version));
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Combines the same two fields as Equals, ignoring case and treating null as empty, so
            // that Union in DiffSoftware can group entries it considers equal.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.IdentifyingNumber ?? String.Empty) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(this.Version ?? String.Empty);
        }
    }

    /// <summary>
    /// One history record. Command is Add, Update, Remove or None, and ComparePropertiesChanged
    /// fills the changed-property fields only for Update entries.
    /// </summary>
    [Serializable]
    public class SoftwareChangeLOG
    {
        public string Name { get; set; }
        public string IdentifyingNumber { get; set; }
        public string Command { get; set; }
        public string NamePropertieChanged { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        /// <summary>
        /// Local time from DateTime.Now; both the date filter and the minute-level duplicate check
        /// read it.
        /// </summary>
        public DateTime Date { get; set; }

        public override string ToString()
        {
            return Name + " - " + Command;
        }
    }
    #endregion
}
