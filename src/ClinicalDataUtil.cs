/*
 * Loads one ODM clinical-data XML string, removes the default namespace declaration from its root
 * element so plain XPath paths match, and resolves and loads the metadata file named by the
 * ClinicalData MetaDataVersionOID attribute. loadClinicalData has to run first: it stores the
 * namespace-free XML in validODM and builds the user, location, audit-record and item-data maps,
 * plus a demography name-to-ID map read from a config file. The query methods then either read
 * those cached maps or parse validODM again through the getValue method of a data class such as
 * SubjectData or FormData. Lookups narrow item data by item group name, item name or OID and
 * repeat key, and other helpers return user, location, override and ancillary registration details
 * or build request XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Diagnostics;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    /// <summary>
    /// Derives from EventBase, which supplies the zLogger field assigned in the constructor and the
    /// notifyLog method that every catch block here reports through.
    /// </summary>
    public class ClinicalDataUtil : EventBase
    {
        /// <summary>
        /// Raw XML exactly as passed to loadClinicalData; parsing always uses the namespace-free
        /// copy in validODM instead.
        /// </summary>
        private string clinicalDataXml = "";
        /// <summary>
        /// Created in the constructor so it is never null, but it only holds metadata after
        /// loadClinicalData has loaded the resolved file; OID lookups and prerequisite items go
        /// through it.
        /// </summary>
        private MetaDataUtil _metaDataUtil = null;
        /// <summary>
        /// Set in loadClinicalData before the metadata load is attempted, so it keeps the resolved
        /// path even when that load fails; getMetaDataVersionOid and
        /// getMetaDataOpenVersionDateString derive values from its file name.
        /// </summary>
        private string _metadataFileName;
        /// <summary>
        /// Keyed by user OID; getUserByCtepId looks up keys of the form "USER." plus an id.
        /// loadClinicalData replaces the whole dictionary, so references taken earlier through
        /// userMap go stale.
        /// </summary>
        private Dictionary<String, User> _users;
        /// <summary>
        /// Keyed by location OID; replaced as a whole in loadClinicalData, and getLocation reads
        /// it.
        /// </summary>
        private Dictionary<String, Location> _locations;
        /// <summary>
        /// Filled from the parsed ODM in loadClinicalData; empty list until then.
        /// </summary>
        private List<AuditRecord> _auditRecord;
        private bool isClinicalDataLoaded = false;

        /// <summary>
        /// Replaced by a fresh ODM during loadClinicalData, which then attaches the user and
        /// location maps and stores the parsed ClinicalData under its study OID.
        /// </summary>
        private ODM _odm;

        /// <summary>
        /// Filled one item at a time by loadHeaderData, which compares each item against the item
        /// definitions held in headerData.metaData.
        /// </summary>
        public HeaderData headerData = new HeaderData();
        /// <summary>
        /// Cached item data built once in loadClinicalData. getItemDataByMNameQIdRepeat and
        /// getItemDataListByItemItemGroupStudy index it directly by item OID, and
        /// getItemDataByMNameQNameRepeat scans every key; the IGName methods do not use it and
        /// parse the XML again instead.
        /// </summary>
        public Dictionary<string, List<ItemData>> itemDataMap = new Dictionary<string, List<ItemData>>();
        /// <summary>
        /// Maps a demography attribute name from the mapping file to its item ID suffixes; readers
        /// put "ID." in front of each suffix before looking up item data.
        /// </summary>
        private Dictionary<string, List<string>> demographyNameToIdMap = new Dictionary<string, List<string>>();

        public List<OverrideApproval> overrideApprovalList = new List<OverrideApproval>();

        /// <summary>
        /// Namespace-free copy of the loaded XML. Every getValue call parses this string, so it
        /// stays null, and those calls have nothing to parse, until loadClinicalData has run.
        /// </summary>
        private string validODM;

        private string configDirectory;

        /// <summary>
        /// Returns the raw XML as given; the empty string before any load.
        /// </summary>
        public string getClinicalDataXml()
        {
            return clinicalDataXml;
        }

        /// <summary>
        /// Chains to the logger constructor with no logger.
        /// </summary>
        public ClinicalDataUtil() : this(null) { }

        /// <summary>
        /// Builds empty maps and a fresh ODM and MetaDataUtil that share the logger, so the map
        /// properties return empty collections rather than null before loading.
        /// </summary>
        public ClinicalDataUtil(ZLogger zLogger)
        {
            this.zLogger = zLogger;
            _locations = new Dictionary<string, Location>();
            _auditRecord = new List<AuditRecord>();
            _users = new Dictionary<string, User>();
            _odm = new ODM();
            _odm.zLogger = zLogger;
            _metaDataUtil = new MetaDataUtil(this.zLogger);
        }

        /// <summary>
        /// Same value as getMetaDataFileName: the full metadata path, null before loadClinicalData.
        /// </summary>
        public string metadataFileName
        {
            get { return _metadataFileName; }
        }

        /// <summary>
        /// Method to return item data for the specified Item group name and Item OID
        /// </summary>
        /// <param name="itemGroupName">Item group name that will have a match</param>
        /// <param name="itemOID">Item Oid that will have a match</param>
        /// <returns>Item Data</returns>
        public List<ItemData> getItemDataByIGNameOID(string itemGroupName, string itemOID)
        {
            // Metadata may define several items under one OID; only those whose trimmed group name
            // equals itemGroupName exactly (case-sensitive) are kept, and each one adds the data
            // found by group name and item name. Example: an OID defined in groups "A" and "B",
            // queried with "A", returns only the data of A's item.
            List<ItemData> dataList = new List<ItemData>();

            //Get all items related to item oid.
            List<Item> itemList = _metaDataUtil.getItems(itemOID);

            foreach (Item item in itemList)
            {
                if (!item.itemGroup.name.Trim().Equals(itemGroupName))
                {
                    continue;
                }
                dataList.AddRange(getItemDataByIGNameIName(itemGroupName, item.name));
            }

            return dataList;
        }

        /// <summary>
        /// Method to return item data for the specified Item group name, Item OID and Item group repeat key
        /// </summary>
        /// <param name="itemGroupName">Item group name that will have a match</param>
        /// <param name="itemOID">Item oid that will have a match</param>
        /// <param name="itemGroupRepeatKey">Item group repeat key that will have a match</param>
        /// <returns>Item data</returns>
        public List<ItemData> getItemDataByIGNameOIDRepeat(string itemGroupName, string itemOID, string itemGroupRepeatKey)
        {
            // A null or blank repeat key returns an empty list, not all the data. The item's key
            // is trimmed but the argument is not, so "1" matches an item key " 1 " while an
            // argument of " 1" matches nothing.
            List<ItemData> dataList = new List<ItemData>();
            //Get all items related to item oid.
            if (itemGroupRepeatKey != null && itemGroupRepeatKey.Trim().Length > 0)
            {
                foreach (ItemData item in getItemDataByIGNameOID(itemGroupName, itemOID))
                {
                    if (item.itemGroupRepeatKey.Trim().Equals(itemGroupRepeatKey))
                    {
                        dataList.Add(item);
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// Method to return item data for the specified Item group name and Item name
        /// </summary>
        /// <param name="itemGroupName">Item group name that will have a match</param>
        /// <param name="itemName">Item name that will have a match</param>
        /// <returns>Item Data</returns>
        public List<ItemData> getItemDataByIGNameIName(string itemGroupName, string itemName)
        {
            // A blank group or item name gives an empty list. The group is taken from
            // itemGroupData.metaData.name of each data entry, whereas getItemDataByIGNameOID
            // compares the group of the metadata item.
            List<ItemData> dataList = new List<ItemData>();

            if (itemGroupName != null && itemGroupName.Trim().Length > 0)
            {
                if (itemName != null && itemName.Trim().Length > 0)
                {
                    // getItemDataByIName parses validODM again on every call, so this method's
                    // cost grows with the size of the document.
                    foreach (ItemData itemData in getItemDataByIName(itemName))
                    {
                        if (itemData.itemGroupData.metaData.name.Trim().Equals(itemGroupName))
                        {
                            dataList.Add(itemData);
                        }
                    }
                }
            }

            return dataList;
        }

        /// <summary>
        /// Method to return item data for the specified Item group name, item name and Item group repeat key
        /// </summary>
        /// <param name="itemGroupName">Item group name that will have a match</param>
        /// <param name="itemName">Item group name that will have a match</param>
        /// <param name="itemGroupRepeatKey">Item group repeat key that will have a match</param>
        /// <returns>Item Data</returns>
        public List<ItemData> getItemDataByIGNameINameRepeat(string itemGroupName, string itemName, string itemGroupRepeatKey)
        {
            // Same repeat-key rule as getItemDataByIGNameOIDRepeat: a blank key returns nothing,
            // and only the item's key is trimmed before the exact comparison.
            List<ItemData> dataList = new List<ItemData>();

            if (itemGroupRepeatKey != null && itemGroupRepeatKey.Trim().Length > 0)
            {
                foreach (ItemData itemData in getItemDataByIGNameIName(itemGroupName, itemName))
                {
                    if (itemData.itemGroupRepeatKey.Trim().Equals(itemGroupRepeatKey))
                    {
                        dataList.Add(itemData);
                    }
                }
            }

            return dataList;
        }

        /// <summary>
        /// Method to return item data for the specified Item name
        /// </summary>
        /// <param name="itemName">Item name that will have a match</param>
        /// <returns>Item Data</returns>
        public List<ItemData> getItemDataByIName(string itemName)
        {
            // Walks a freshly parsed map from getItemDataList, not the cached itemDataMap, and
            // compares each trimmed item name with the argument exactly and case-sensitively.
            List<ItemData> dataList = new List<ItemData>();

            if (itemName != null && itemName.Trim().Length > 0)
            {
                foreach (KeyValuePair<string, List<ItemData>> keyValuePair in getItemDataList())
                {
                    foreach (ItemData itemData in keyValuePair.Value)
                    {
                        if (itemData.item.name.Trim().Equals(itemName))
                        {
                            dataList.Add(itemData);
                        }
                    }
                }
            }

            return dataList;
        }

        public MetaDataUtil getMetaDataUtil()
        {
            return _metaDataUtil;
        }

        public string getMetaDataFileName()
        {
            return _metadataFileName;
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by a caller are also seen by getLocation.
        /// </summary>
        public Dictionary<string, Location> locationMap
        {
            get { return _locations; }
        }

        /// <summary>
        /// Returns the live dictionary that getUserByCtepId, getUsersByOpenUserType and
        /// getAvailableOpenUserTypes read.
        /// </summary>
        public Dictionary<string, User> userMap
        {
            get { return _users; }
        }

        public List<AuditRecord> auditRecord
        {
            get { return _auditRecord; }
        }
        /// <summary>
        /// Method to locate a file under the home directory or a default location.
        /// </summary>		
        /// <param name="filename">File name to be located</param>
        /// <param name="relativePath">Directory path relative to the home directory</param>
        /// <returns>Full file path</returns>
        private string findFullPath(string filename, string relativePath)
        {
            // Picks a directory in this order: the home environment variable plus relativePath if
            // that directory exists, then the fixed D: folder, then the fixed C: folder, then the
            // entry assembly's folder. relativePath is appended by plain concatenation, so the
            // variable's value must end with a separator for the combined directory to be found.
            // The file itself is never checked; the combined path is returned whether or not it
            // exists.
            string directory = "";
            // Only the machine scope is read, so a variable set for just the user or the process
            // is ignored. This call sits outside the try, so its exceptions are not wrapped.
            string zalvafenHome = Environment.GetEnvironmentVariable("ZALVAFEN_HOME", EnvironmentVariableTarget.Machine);
            try
            {
                // These branches only log why the variable cannot be used; the directory itself is
                // chosen by the same three tests repeated below.
                notifyLog("Looking up file " + filename + "...");
                notifyLog("Reading ZALVAFEN_HOME path from environment variable...");

                if (zalvafenHome == null)
                {
                    notifyLog("ZALVAFEN_HOME EnvironmentVariable cannot be retrieved.");
                }
                else if (zalvafenHome == "")
                {
                    notifyLog("ZALVAFEN_HOME EnvironmentVariable has no value.");
                }
                else if (!Directory.Exists(zalvafenHome + relativePath))
                {
                    notifyLog(zalvafenHome + relativePath);
                    notifyLog("The above file location does not represent an existing directory.");
                }
                else
                {
                    notifyLog("ZALVAFEN_HOME EnvironmentVariable is (" + zalvafenHome + ")");
                }

                // If the environment variable does not exist, then default the current executing location to the DH location
                if (zalvafenHome == null || zalvafenHome == "" || !Directory.Exists(zalvafenHome + relativePath))
                {
                    // The D: folder is tried before the C: folder, so when both exist the D: one
                    // wins.
                    string dDriveDirectory = "D:\\ZALVAFEN\\Applications\\" + relativePath;
                    string cDriveDirectory = "C:\\ZALVAFEN\\Applications\\" + relativePath;
                    if (Directory.Exists(dDriveDirectory))
                    {
                        directory = dDriveDirectory;
                    }
                    else if (Directory.Exists(cDriveDirectory))
                    {
                        directory = cDriveDirectory;
                    }
                    else
                        directory = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;
                }
                else
                {
                    directory = zalvafenHome + relativePath;
                }
            }
            catch (Exception)
            {
                // Any failure here, including an entry assembly that cannot be found, is rethrown
                // as a plain Exception naming the file, and the original exception is not
                // attached.
                throw new Exception("Problem locating this meta data file. " + filename);
            }
            // When filename is a rooted path, Path.Combine returns filename alone and drops
            // directory; loadClinicalData checks the result with isPathUnderDirectory for this
            // reason.
            return Path.Combine(directory, filename);
        }

        /// <summary>
        /// Checks whether a file path resolves to a location under the given directory.
        /// </summary>
        /// <param name="path">File path to be checked</param>
        /// <param name="directory">Directory the file path has to stay in</param>
        /// <returns>true if the path lies under the directory</returns>
        private static bool isPathUnderDirectory(string path, string directory)
        {
            // Resolves both paths with GetFullPath, which removes "." and ".." segments, and then
            // does an ordinal, case-insensitive prefix test. Example: directory "C:\app\meta\"
            // with path "C:\app\meta\..\x.xml" resolves to "C:\app\x.xml" and gives false. Invalid
            // input, including an empty directory string, throws inside GetFullPath and gives
            // false. As a pure string prefix test it relies on the directory ending with a
            // separator, which the metaDirectory passed by loadClinicalData does.
            try
            {
                string fullDirectory = Path.GetFullPath(directory);
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullDirectory, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Searches the given directory for all files matching the search pattern.
        /// </summary>		
        /// <param name="dir">Root directory of the search</param>
        /// <param name="searchPattern">Pattern of the files to be located</param>
        /// <param name="recursive">recursive flag</param>
        /// <returns>Return file locations</returns>
        private List<string> dirSearch(string dir, string searchPattern, bool recursive)
        {
            // Adds the matching files of dir first and then, when recursive, goes depth-first into
            // each subdirectory, so a folder's own files always come before those of its
            // subfolders. A missing or unreadable directory makes Directory.GetFiles or
            // GetDirectories throw, and nothing here catches it.
            List<string> fileList = new List<string>();
            string filePath;
            string fullPath;
            string[] fileFound = Directory.GetFiles(dir, searchPattern);
            for (int i = 0; i < fileFound.Length; i++)
            {
                filePath = fileFound[i];
                fileList.Add(filePath);
            }
            if (recursive)
            {
                // fileFound is reused to hold the subdirectory names.
                fileFound = Directory.GetDirectories(dir);
                //Loop through each sub directory and collect its matching files.
                for (int i = 0; i < fileFound.Length; i++)
                {
                    //This file is a directory so you will have to dive into it.
                    fullPath = fileFound[i];
                    fileList.AddRange(dirSearch(fullPath, searchPattern, recursive));
                }
            }
            return fileList;
        }

        /// <summary>
        /// The order of steps matters: strip the namespace, read the study OID, load the metadata,
        /// and only then build the ODM, location, user, audit, clinical and item-data structures
        /// and the demography map. A metadata failure returns false before any of these maps
        /// change. Text is appended to errorMsg rather than replacing it, and malformed XML throws
        /// out of this method. The return is true only when every step has been reached.
        /// </summary>
        public bool loadClinicalData(string clinicalData_xml, ref string errorMsg)
        {
            clinicalDataXml = clinicalData_xml;

            // If the text has no "<ODM", start is -1 and the IndexOf call below throws
            // ArgumentOutOfRangeException.
            int start = clinicalDataXml.IndexOf("<ODM");
            int end = clinicalDataXml.IndexOf(">", start);
            // Removes only default xmlns declarations inside the root tag, which is cut off at its
            // first '>'. Example: <ODM xmlns="urn:x" FileOID="F1"> becomes <ODM FileOID="F1">.
            // Prefixed ones such as xmlns:xs stay, because the pattern needs "=" right after
            // xmlns. Without this step, elements would sit in the default namespace and the
            // unprefixed XPath "ODM/ClinicalData" would match nothing. Default namespaces declared
            // on deeper elements are left in place.
            this.validODM = System.Text.RegularExpressions.Regex.Replace(clinicalDataXml.Substring(start, end - start), "\\s+xmlns\\s*=\\s*(\"[^\"]*\"|'[^']*')", "") + ">";
            // The rest of the document after the root tag's '>' is appended unchanged.
            this.validODM += clinicalDataXml.Substring(end + 1);

            notifyLog("Constructing ClinicalDataUtil...");

            StringReader theReader = new StringReader(validODM);
            // Parsing ignores the DTD and uses no resolver, so external references in the document
            // are not fetched.
            XPathDocument theDocument = new XPathDocument(XmlReader.Create(theReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            XPathNavigator theNavigator = theDocument.CreateNavigator();

            // Relative to the document root, this selects the ClinicalData children of the ODM
            // element.
            XPathNodeIterator nodes = theNavigator.Select("ODM/ClinicalData");

            // Holds this text when no ClinicalData element exists, in which case the file name
            // below becomes "ot found yet ". When there are several ClinicalData elements, the
            // last one's attribute wins.
            string studyOId = " not found yet ";
            while (nodes != null && nodes.MoveNext())
            {
                // GetAttribute returns an empty string when the attribute is missing, and
                // Substring(2) below then throws ArgumentOutOfRangeException.
                studyOId = nodes.Current.GetAttribute("MetaDataVersionOID", string.Empty);
            }

            // The file name is the OID without its first two characters. getMetaDataVersionOid
            // puts "v." back in front of the file name, so an OID "v.ABC.xml" maps to the file
            // "ABC.xml" and back again.
            string metaFileName = studyOId.Substring(2);
            string studyFullPath = findFullPath(metaFileName, "RandoNode\\Net\\meta\\");
            // The path minus the file name, which keeps the trailing separator that
            // isPathUnderDirectory needs. If the OID held a rooted path, findFullPath returns that
            // path alone, this becomes an empty string, and the check below fails.
            string metaDirectory = studyFullPath.Substring(0, studyFullPath.Length - metaFileName.Length);

            notifyLog("MetaData file Location is set to " + studyFullPath + ".");
            _metadataFileName = studyFullPath;
            // findFullPath always returns a combined string, so this block always runs.
            if (_metadataFileName != null)
            {
                notifyLog("Constructing MetaDataUtil from file " + _metadataFileName + "...");
                bool metaDataLoadFailed = true;
                // Both the containment check and the existence check must pass before MetaDataUtil
                // reads the file; an OID whose name resolves outside metaDirectory, for example
                // through "..", is treated like a missing file.
                if (isPathUnderDirectory(_metadataFileName, metaDirectory) && File.Exists(_metadataFileName))
                {
                    if (_metaDataUtil.loadMetaData(_metadataFileName, ref errorMsg))
                    {
                        notifyLog("MetaDataUtil constructed successfully.");
                        metaDataLoadFailed = false;
                    }
                }
                if (metaDataLoadFailed)
                {
                    // The message names the OID-derived file name, not the full path that was
                    // probed.
                    errorMsg = errorMsg + "<BR>Metadata file (" + studyOId.Substring(2) + ") not found <BR> - MetaDataUtil loading failed<BR>";
                    notifyLog("ERROR: MetaDataUtil loading failed.");
                    return false;
                }
            }

            _odm = new ODM();
            // Parses the whole ODM into the new instance; the maps built next are attached to it.
            _odm.getValue(this, validODM, null, null, null);

            ClinicalData clinicalData = new ClinicalData();
            User user = new User();
            Location location = new Location();
            AuditRecord auditRecord = new AuditRecord();
            ItemData itemData = new ItemData();

            // Location and User get _odm as their fourth argument. Both maps are attached to _odm
            // before the audit records are read with that same _odm.
            _locations = (Dictionary<string, Location>)location.getValue(this, validODM, null, _odm, null);
            _users = (Dictionary<string, User>)user.getValue(this, validODM, null, _odm, null);
            _odm.userMap = _users;
            _odm.locationMap = _locations;
            _auditRecord = (List<AuditRecord>)auditRecord.getValue(this, validODM, null, _odm, null);
            clinicalData.getValue(this, validODM, null, null, null);
            // Stores the parsed clinical data in the ODM under the study OID that getValue filled
            // in.
            _odm.clinicalDataMap[clinicalData.studyOid] = clinicalData;

            // Builds the cache that the QId, QName and study lookups read; the IGName lookups
            // parse the XML again instead.
            itemDataMap = (Dictionary<string, List<ItemData>>)itemData.getValue(this, validODM, null, null, null);
            notifyLog("Clinical data loaded successfully");
            //load Demography Name to Key Map
            loadDemographyNameToIdMap();
            // Set only after every earlier step has completed; an exception thrown before this
            // point leaves it false.
            isClinicalDataLoaded = true;
            // Called only for its side effect; its result is discarded and any failure is only
            // logged.
            getDataEntryPerson();
            return true;
        }

        /// <summary>
        /// An unknown OID gives a new, empty Location rather than null; a null oid throws from
        /// ContainsKey.
        /// </summary>
        public Location getLocation(string oid)
        {

            if (_locations.ContainsKey(oid))
            {
                return _locations[oid];
            }
            else
                return new Location();

        }

        /// <summary>
        /// A missing key (KeyNotFoundException) or a null oid (ArgumentNullException) is caught and
        /// turned into null.
        /// </summary>
        public User getUser(string oid)
        {
            User user = null;
            try
            {
                user = _users[oid];
            }
            catch (Exception)
            {
                user = null;
            }
            return user;
        }

        public ODM getODM()
        {
            return _odm;
        }

        /// <summary>
        /// Parses validODM again through getData and returns whatever ClinicalData.getValue returns
        /// for this key.
        /// </summary>
        public ClinicalData getClinicalData(string studyOID)
        {
            return (ClinicalData)getData(typeof(ClinicalData), studyOID);
        }

        /// <summary>
        /// Unlike the keyed overload, this returns the instance that getValue was called on, not
        /// getValue's return value.
        /// </summary>
        public ClinicalData getClinicalData()
        {
            ClinicalData sData = new ClinicalData();
            sData.getValue(this, validODM, null, null, null);
            return sData;
        }

        /// <summary>
        /// Looks up one subject by key through a fresh parse, as getClinicalData does.
        /// </summary>
        public SubjectData getSubjectData(string subjectKey)
        {
            return (SubjectData)getData(typeof(SubjectData), subjectKey);
        }

        /// <summary>
        /// Returns the instance that getValue ran on; getHeaderData, getDataEntryPerson,
        /// getTrackingNumber and getDataEntryLocation all build on this.
        /// </summary>
        public SubjectData getSubjectData()
        {
            SubjectData sData = new SubjectData();
            sData.getValue(this, validODM, null, null, null);
            return sData;
        }

        /// <summary>
        /// Method to return header data
        /// </summary>        
        /// <returns>Header Data</returns>
        public HeaderData getHeaderData()
        {
            // Uses the header of the first form of the first study event, in dictionary
            // enumeration order, and returns at once. fData is that form's own HeaderData object,
            // so the assignments below change it in place. With several "Treating Investigator"
            // users the last one enumerated wins, and the site changes only for a user with a
            // location OID. With no forms at all a blank HeaderData is returned.
            SubjectData sData = getSubjectData();
            HeaderData fData = new HeaderData();
            foreach (KeyValuePair<string, StudyEventData> studyEventPair in sData.studyEventDataMap)
            {
                foreach (KeyValuePair<string, FormData> formDataPair in studyEventPair.Value.formDataMap)
                {
                    fData = formDataPair.Value.headerData;
                    List<User> treatingInvestigators = this.getUsersByOpenUserType("Treating Investigator");
                    if (treatingInvestigators != null && treatingInvestigators.Count > 0)
                    {
                        foreach(User ti in treatingInvestigators)
                        {
                            fData.treatingPhysician = ti.fullName;
                            if(!ZString.isEmpty(ti.locationOid))
                            {
                                // getLocation never returns null, so for an unknown OID the site
                                // becomes the name of an empty Location.
                                Location loc = this.getLocation(ti.locationOid);
                                if(loc != null)
                                {
                                    fData.treatingSite = loc.name;
                                }
                            }
                        }
                    }
                    return fData;
                }
            }
            return new HeaderData();
        }

        /// <summary>
        /// Parses validODM again and returns the study event for this OID.
        /// </summary>
        public StudyEventData getStudyEventData(string studyEventOID)
        {
            return (StudyEventData)getData(typeof(StudyEventData), studyEventOID);
        }

        /// <summary>
        /// Parses validODM again and returns the form for this OID; the override methods below read
        /// its overrideApprovalList.
        /// </summary>
        public FormData getFormData(string oid)
        {
            return (FormData)getData(typeof(FormData), oid);
        }

        /// <summary>
        /// Returns the instance that getValue ran on, as the other keyless overloads do.
        /// </summary>
        public FormData getFormData()
        {
            FormData sData = new FormData();
            sData.getValue(this, validODM, null, null, null);
            return sData;
        }

        /// <summary>
        /// Use this method to return a flat list of ItemGroupData
        /// regardless of the parent form OID
        /// </summary>
        /// <param name="oid">ItemGroup nXpath</param>
        /// <returns>ItemGroupData list</returns>
        public List<ItemGroupData> getItemGroupData(string oid)
        {
            // getValue for ItemGroupData returns a dictionary of lists here. The lists are joined
            // in enumeration order, so the caller loses which parent entry each group came from.
            Dictionary<string, List<ItemGroupData>> itemGroupDataMap = (Dictionary<string, List<ItemGroupData>>)getData(typeof(ItemGroupData), oid);
            List<ItemGroupData> itemGroupDataList = new List<ItemGroupData>();

            foreach (List<ItemGroupData> itemGroupData in itemGroupDataMap.Values)
            {
                itemGroupDataList.AddRange(itemGroupData);
            }
            return itemGroupDataList;
        }

        public List<ItemData> getItemData(string oid)
        {
            // Keeps only the entries whose trimmed key equals the trimmed oid; a null oid throws
            // NullReferenceException.
            Dictionary<string, List<ItemData>> itemDataDict = (Dictionary<string, List<ItemData>>)getData(typeof(ItemData), oid);
            List<ItemData> itemDataList = new List<ItemData>();

            foreach (KeyValuePair<string, List<ItemData>> keyValuePair in itemDataDict)
            {
                if (keyValuePair.Key.Trim().Equals(oid.Trim()))
                    itemDataList.AddRange(keyValuePair.Value);
            }
            return itemDataList;
        }

        /// <summary>
        /// Parses validODM again on each call. The local variable hides the field of the same name,
        /// so the cached itemDataMap is not updated.
        /// </summary>
        public Dictionary<string, List<ItemData>> getItemDataList()
        {
            ItemData itemData = new ItemData();
            Dictionary<string, List<ItemData>> itemDataMap = (Dictionary<string, List<ItemData>>)itemData.getValue(this, validODM, null, null, null);
            return itemDataMap;
        }

        /// <summary>
        /// returnType must derive from EventBase and have a public parameterless constructor;
        /// otherwise Activator or the cast throws. The caller casts the result to the type it
        /// expects.
        /// </summary>
        private Object getData(Type returnType, string keyValue)
        {
            EventBase dataObject = (EventBase)Activator.CreateInstance(returnType);
            return dataObject.getValue(this, validODM, keyValue, null, null);
        }

        public Demography getStandardDemography()
        {
            // Returns a blank Demography without reading the ODM; getStandardDemographyObject is
            // the one that fills it.
            return new Demography();
        }

        /// <summary>
        /// Method to standard demography object from ODM.
        /// </summary>
        /// <returns>Demography</returns>
        public Demography getStandardDemographyObject()
        {
            // Each field goes from attribute name to ID list to "ID." plus an ID in the item map
            // of the first instance ([0]) of its group. A missing group throws an index error, and
            // the whole result becomes null and is logged. The birth date must be yyyyMMdd:
            // "19800131" parses to 31 January 1980, while "1980-01-31" throws FormatException and
            // likewise makes the result null.
            Demography demo = null;

            try
            {
                demo = new Demography();
                Dictionary<string, List<ItemData>> itemDataMap = this.getItemGroupData("IG.Standard_Patient_Identifier")[0].itemDataMap;
                demo.lastInitial = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.LAST_INITIAL);
                demo.firstInitial = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.FIRST_INITIAL);
                demo.middleInitial = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.MIDDLE_INITIAL);
                demo.patientSsn = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.PT_SSN);
                demo.patientHospitalNbr = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.PT_HOSPITAL_NBR);

                // The demographics group is read from its first instance too, so later repeats of
                // it are ignored.
                itemDataMap = this.getItemGroupData("IG.Standard_Demographics")[0].itemDataMap;
                demo.ethnicity = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.ETHNICITY);
                demo.gender = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.GENDER);
                string dob = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.PT_DOB);
                if (!ZString.isEmpty(dob))
                {
                    demo.patientDateOfBirth = DateTime.ParseExact(dob, "yyyyMMdd", new System.Globalization.CultureInfo("en-US"));
                }
                demo.countryOfResidence = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.COUNTRY_RES);
                demo.zipCode = getSingleValueFromItemDataMap(itemDataMap, ZAppBlock.ZIPCODE);

                // Repeating values are collected across every row of the group. The array is null
                // when the attribute is missing from the mapping and empty when no row has a
                // value.
                demo.raceArray = getRepeatingValueArray("IG.Standard_Race", ZAppBlock.RACE);

                demo.methodOfPaymentArray = getRepeatingValueArray("IG.Standard_Method_of_Payment", ZAppBlock.PAYMENT_METHOD);




            }
            catch (Exception e)
            {
                demo = null;
                notifyLog("RandoNode " + e.Message);
            }
            return demo;


        }






        /// <summary>
        /// Method to return header data.
        /// </summary>
        /// <param name="itemData">ItemData</param>
        private void loadHeaderData(ItemData itemData)
        {

            // Compares one item's OID with each header item definition, and each match overwrites
            // one header field. Treating physician and site are first taken from "Treating
            // Investigator" users on every call; the explicit treating-site and treating-doctor
            // items are checked afterwards, so the item's value replaces the user-derived one when
            // this item is one of them. headerData.metaData must be non-null.
            if (itemData.item != null)
            {
                if (headerData.metaData.DOBItem != null)
                {
                    if (itemData.item.oid.Equals(headerData.metaData.DOBItem.oid))
                    {
                        headerData.DOB = itemData.value;
                    }
                }

                if (headerData.metaData.initialItem != null)
                {
                    if (itemData.item.oid.Equals(headerData.metaData.initialItem.oid))
                    {
                        headerData.initial = itemData.value;
                    }
                }
                if (headerData.metaData.SSNItem != null)
                {
                    if (itemData.item.oid.Equals(headerData.metaData.SSNItem.oid))
                    {
                        headerData.SSN = itemData.value;
                    }
                }
                // Runs for every item, whatever the item is, so the user lookup is repeated for
                // each item passed in.
                List<User> treatingInvestigators = this.getUsersByOpenUserType("Treating Investigator");
                if (treatingInvestigators != null && treatingInvestigators.Count > 0)
                {
                    foreach (User ti in treatingInvestigators)
                    {
                        headerData.treatingPhysician = ti.fullName;
                        if (!ZString.isEmpty(ti.locationOid))
                        {
                            Location loc = this.getLocation(ti.locationOid);
                            if (loc != null)
                            {
                                headerData.treatingSite = loc.name;
                            }
                        }
                    }
                }

                if (headerData.metaData.treatingSiteItem != null)
                {
                    if (itemData.item.oid.Equals(headerData.metaData.treatingSiteItem.oid))
                    {
                        headerData.treatingSite = itemData.value;
                    }
                }
                if (headerData.metaData.treatingDrItem != null)
                {
                    if (itemData.item.oid.Equals(headerData.metaData.treatingDrItem.oid))
                    {
                        headerData.treatingPhysician = itemData.value;
                    }
                }

            }
        }

        /// <summary>
        /// Method to get the DemographyNameToIdMap
        /// </summary>
        /// <returns>demographyNameToIdMap</returns>
        public Dictionary<string, List<string>> getDemographyNameToIdMap()
        {
            // Returns the live map that loadDemographyNameToIdMap clears and refills.
            return demographyNameToIdMap;
        }

        /// <summary>
        /// Method to return the first matching value from ItemDataMap
        /// </summary>
        /// <param name="itemDataMap">ItemDataMap Containing List Of ItemData</param>
        /// <param name="attributeName">standard Attribute needed</param>
        /// <returns>only first value and not list</returns>
        private string getSingleValueFromItemDataMap(Dictionary<string, List<ItemData>> itemDataMap, string attributeName)
        {
            // Tries the attribute's IDs in order, and the first ID with a non-empty list wins,
            // giving that list's first value. Example: IDs ["12", "34"] with only "ID.34" present
            // returns the first value under "ID.34". An attribute missing from the mapping throws
            // KeyNotFoundException, which is logged, and "" is returned.
            string value = "";
            string itemId = "";
            List<ItemData> itemList = null;
            ItemData item = null;
            try
            {
                List<string> itemIdList = demographyNameToIdMap[attributeName];
                if (itemIdList != null)
                {
                    for (int i = 0; i < itemIdList.Count; i++)
                    {
                        itemId = "ID." + itemIdList[i];
                        itemList = itemDataMap.ContainsKey(itemId) ? itemDataMap[itemId] : null;

                        if (itemList != null && itemList.Count > 0)
                        {
                            item = itemList[0];
                            if (item != null)
                            {
                                value = item.value;
                            }
                            // Stops at the first ID that has data, even when its first entry is
                            // null and value stays "".
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("RandoNode " + e.Message);
            }
            return value;
        }


        /// <summary>
        /// Method to return the array of values for specific repeating  attribute.
        /// </summary>
        /// <param name="modName">Module name</param>
        /// <param name="attributeName">Attribute Name eg NAME, DOB etc</param>
        /// <returns>Array of string</returns>
        private string[] getRepeatingValueArray(string modName, string attributeName)
        {
            // The first ID that has any data supplies every non-empty value across all repeats;
            // later IDs are ignored. The array is empty when the attribute is mapped but has no
            // data, and null when the attribute is missing or anything throws.
            string qid = "";
            List<ItemData> itemList = null;
            List<string> valueList = new List<string>();
            string[] valueArray = null;
            ItemData item = null;
            try
            {
                modName = ZString.convertNull(modName);
                // Drops the "IG." prefix because getItemDataByMNameQIdRepeat compares against the
                // group name, which carries no prefix. Example: "IG.Standard_Race" becomes
                // "Standard_Race".
                if (modName.Length > 0 && modName.StartsWith("IG."))
                {
                    modName = modName.Substring(3);
                }
                List<string> idList = demographyNameToIdMap[attributeName];
                if (idList != null)
                {
                    for (int i = 0; i < idList.Count; i++)
                    {
                        qid = "ID." + idList[i];
                        // A repeat key of -1 selects every repeat of the group.
                        itemList = getItemDataByMNameQIdRepeat(modName, qid, -1);
                        if (itemList != null && itemList.Count > 0)
                        {
                            for (int j = 0; j < itemList.Count; j++)
                            {
                                item = itemList[j];
                                if (item != null && item.value != null && item.value.Length >0)
                                {
                                    valueList.Add(item.value);
                                }
                            }
                            break;
                        }
                    }
                    // valueList is always a list here, so an array is always built once the ID
                    // list has been read.
                    if (valueList != null)
                    {
                        valueArray = new string[valueList.Count];
                        for (int j = 0; j < valueList.Count; j++)
                        {
                            valueArray[j] = valueList[j];
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("RandoNode " + e.Message);
            }
            return valueArray;
        }



        /// <summary>
        /// Method to return ItemData matching modName and qid.
        /// </summary>
        /// <param name="modName">Group name of the item data</param>
        /// <param name="qid">item data item oid</param>
        /// <param name="itemGroupRepeatKey">itemGroupRepeatKey</param>
        /// <returns>List of ItemData</returns>
        public List<ItemData> getItemDataByMNameQIdRepeat(string modName, string qid, decimal itemGroupRepeatKey)
        {
            // Reads the cached itemDataMap by the exact qid and skips items whose value
            // ZString.StrIsEmpty treats as empty. A null modName returns every non-empty item,
            // whatever its group or repeat key. Otherwise the group name must match trimmed and
            // case-insensitively, and a repeat key of -1 means any row. Any other key is matched
            // numerically, so key 2 selects items whose repeat key converts to 2. A non-numeric
            // repeat key makes Convert.ToDecimal throw FormatException, which is not caught here.
            int i;
            List<ItemData> itemList = new List<ItemData>();
            List<ItemData> itmDataList = itemDataMap.ContainsKey(qid) ? itemDataMap[qid] : new List<ItemData>();
            bool groupNameMatch = false;

            for (i = 0; i < itmDataList.Count; ++i)
            {
                ItemData item = itmDataList[i];
                groupNameMatch = false;
                if (!ZString.StrIsEmpty(item.value))
                {
                    if (modName != null)
                    {
                        if (item.itemGroup != null && item.itemGroup.name != null && item.itemGroup.name.Trim().Equals(modName.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            groupNameMatch = true;
                        }
                        if (itemGroupRepeatKey == -1)
                        {
                            if (groupNameMatch)
                            {
                                itemList.Add(item);
                            }
                        }
                        else
                        {
                            if (Convert.ToDecimal(item.itemGroupRepeatKey) != -1)
                            {
                                if (Convert.ToDecimal(item.itemGroupRepeatKey) == itemGroupRepeatKey)
                                {
                                    if (groupNameMatch)
                                    {
                                        itemList.Add(item);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        itemList.Add(item);
                    }
                }
            }
            return itemList;
        }

        /// <summary>
        /// Method to load Demography Name to Item (Id) Map
        /// Map between Standard Demography Item Nmaes and Its Id.
        /// </summary>        
        public void loadDemographyNameToIdMap()
        {
            // Clearing first makes a reload replace the old entries. A missing file leaves the map
            // empty and logs nothing.
            demographyNameToIdMap.Clear();
            string itemId = "";
            string attributeName = "";
            XmlNode attributeNode;
            List<string> values = null;
            try
            {

                XmlDocument xmlMapDoc = new XmlDocument();
                // No resolver, so external references in the mapping file are not fetched while it
                // loads.
                xmlMapDoc.XmlResolver = null;
                String file = findFullPath("DemographicsPublicIdMapping.xml", "RandoNode\\Net\\config\\");

                if (File.Exists(file))
                {
                    xmlMapDoc.Load(file);

                    XmlElement root = xmlMapDoc.DocumentElement;
                    if (root != null)
                    {
                        // Finds "attribute" elements at any depth. The first XML attribute of each
                        // gives the name, so the order of attributes in the file matters.
                        XmlNodeList attributeNodeList = xmlMapDoc.GetElementsByTagName("attribute");
                        if (attributeNodeList != null)
                        {
                            int i = 0;
                            while (i < attributeNodeList.Count)
                            {
                                attributeNode = attributeNodeList[i];
                                XmlAttributeCollection collection = attributeNode.Attributes;
                                //this should be NAME  DOB SSN etc..
                                XmlAttribute attrib = collection[0];
                                attributeName = attrib.Value;
                                if (ZString.convertNull(attributeName).Length > 0)
                                {
                                    XmlNodeList childNodes = attributeNode.ChildNodes;
                                    if (childNodes != null)
                                    {
                                        // Every child element of an attribute element contributes
                                        // its child nodes' values, whatever the child element is
                                        // named. Example: <attribute
                                        // name="DOB"><id>123</id><id>456</id></attribute> maps
                                        // "DOB" to ["123", "456"]. Child nodes without a value,
                                        // such as nested elements, are skipped because their Value
                                        // is null.
                                        values = new List<string>();
                                        for (int j = 0; j < childNodes.Count; j++)
                                        {
                                            XmlNodeList valueNodes = childNodes[j].ChildNodes;
                                            for (int k = 0; k < valueNodes.Count; k++)
                                            {
                                                itemId = valueNodes[k].Value;
                                                if (ZString.convertNull(itemId).Length > 0)
                                                {
                                                    values.Add(itemId);
                                                }
                                            }
                                        }
                                    }
                                    // Add throws ArgumentException on a repeated attribute name,
                                    // which ends the load at that point; earlier entries remain.
                                    demographyNameToIdMap.Add(attributeName, values);
                                }
                                i++;
                            }
                        }
                    }
                }
            }

            catch (Exception e)
            {
                notifyLog("RandoNode " + e.Message);
            }
        }

        /// <summary>
        /// Method to get Request Xml in string format created from OpenRequestObjects
        /// </summary>
        /// <param name="openRequest">OpenRequest <see cref="OpenRequest"/></param>
        /// <param name="openRegistration">OpenRegistration <see cref="OpenRegistration"/></param>
        /// <param name="odmData">OdmData <see cref="OdmData"/></param>
        /// <returns></returns>
        public string getRequestXml(OpenRequest openRequest, OpenRegistration openRegistration, OdmData odmData)
        {
            // XmlSerializer would escape the clinical XML as text, so openClinicalData is swapped
            // for the placeholder "LongString" during serialization and restored afterwards. The
            // raw XML, with its UTF-8 declaration removed, is then substituted for the
            // placeholder, and the utf-16 declaration that StringWriter produces is rewritten as
            // UTF-8. Every "LongString" occurrence in the output is replaced, not only the
            // placeholder. A null openClinicalData throws at the Replace call.
            OpenRequestObjects openRequestObjects = new OpenRequestObjects();
            openRequestObjects.openRegistration = openRegistration;
            openRequestObjects.openRequest = openRequest;
            openRequestObjects.odmData = odmData;
            StringBuilder strBuilder = new StringBuilder();

            string tempOpenClinicalData = odmData.openClinicalData;
            odmData.openClinicalData = "LongString";
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(OpenRequestObjects));
            TextWriter serializedRequest = new StringWriter();

            xmlSerializer.Serialize(serializedRequest, openRequestObjects);
            odmData.openClinicalData = tempOpenClinicalData;
            // Only this exact declaration text is removed; one with single quotes or extra
            // attributes stays inside the substituted XML.
            tempOpenClinicalData = tempOpenClinicalData.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");

            strBuilder = strBuilder.Append(serializedRequest.ToString());
            strBuilder = strBuilder.Replace("LongString", tempOpenClinicalData);
            strBuilder = strBuilder.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            return strBuilder.ToString();
        }

        /// <summary>
        /// Method to get ODM file data entry person.
        /// </summary>
        /// <returns>User <see cref="User"/></returns>
        public User getDataEntryPerson()
        {
            // Parses the subject again each call. A subject without an audit record throws
            // NullReferenceException, which is logged with its stack trace, and null is returned.
            User user = null;
            try
            {
                SubjectData subjData = getSubjectData();
                AuditRecord auditRcd = subjData.auditRecord;
                user = auditRcd.person;
            }
            catch (Exception e)
            {
                notifyLog("RandoNode - getDataEntryPerson: " + ZString.getStackTraceAsString(e));
            }

            return user;
        }

        /// <summary>
        /// Method to get the protocol from the odm file.
        /// </summary>
        /// <returns></returns>
        public string getProtocol()
        {
            // The protocol is the study OID without its first six characters. A shorter OID
            // throws, which is logged, and "" is returned.
            string protocol = "";
            try
            {
                if (_metaDataUtil.getStudy() != null)
                {
                    protocol = (_metaDataUtil.getStudy().oid.Substring(6));
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getProtocol: " + ZString.getStackTraceAsString(e));
            }
            return protocol;

        }

        /// <summary>
        /// Method to get patient tracking number in the odm file.
        /// </summary>
        /// <returns>tracking Number</returns>
        public string getTrackingNumber()
        {
            // getSubjectData parses the document again and is called twice, once for the null
            // check and once for the key.
            string trackingNumber = "";
            try
            {
                if (getSubjectData() != null)
                {
                    trackingNumber = getSubjectData().subjectKey;
                }
                else
                {
                    notifyLog("Subject data is null ");
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getTrackingNum: " + ZString.getStackTraceAsString(e));
            }
            return trackingNumber;
        }

        /// <summary>
        /// Method to get Data entry Location.
        /// </summary>
        /// <returns>Location object</returns>
        public Location getDataEntryLocation()
        {
            // Like getDataEntryPerson, this reads the subject's audit record and returns null with
            // a logged stack trace when there is none.
            Location location = null;
            try
            {
                SubjectData subjData = getSubjectData();
                AuditRecord auditRcd = subjData.auditRecord;
                location = auditRcd.location;
            }
            catch (Exception e)
            {
                notifyLog("Exception in getDataEntryLocation: " + ZString.getStackTraceAsString(e));
            }
            return location;
        }

        /// <summary>
        /// Method to check if clinical data entry was made at the ZALVAFEN location.
        /// </summary>
        /// <returns>bool</returns>
        public bool isZALVAFENDataEntryPerson()
        {
            // Only the location's OID is uppercased before the comparison; the ZAppBlock constant
            // is compared as it is, so it matches only if it is itself uppercase.
            bool value = false;
            string oid = "";
            try
            {
                Location dataEnteredLocation = getDataEntryLocation();
                if (dataEnteredLocation != null)
                {
                    oid = ZString.convertNull(dataEnteredLocation.oid);
                    if (oid.Length > 0 && oid.ToUpper().Equals(ZAppBlock.LOC_ZALVAFEN))
                    {
                        value = true;
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in isZALVAFENDataEntryPerson: " + ZString.getStackTraceAsString(e));
            }
            return value;
        }

        /// <summary>
        /// Method to return list of ItemData based on ItemName.
        /// </summary>
        /// <param name="queName">Name of the item</param>
        /// <returns>List of ItemData</returns>
        public List<ItemData> getItemDataByQName(string queName)
        {
            // A null module and a repeat key of -1 select every item with that name in any group
            // and row.
            return getItemDataByMNameQNameRepeat(null, queName, -1);
        }

        /// <summary>
        /// Method to list of ItemData based on module name, item name and repeat key for same item
        /// </summary>
        /// <param name="modName">Module name</param>
        /// <param name="queName">Item name</param>
        /// <param name="itemGroupRepeatKey">Repeat key</param>
        /// <returns>ItemData</returns>
        public List<ItemData> getItemDataByMNameQNameRepeat(string modName, string queName, decimal itemGroupRepeatKey)
        {
            // Scans the whole cached itemDataMap. The item name is trimmed and compared
            // case-sensitively, and the module must equal the group data OID "IG." plus modName
            // exactly, unlike the QId method, which compares group names case-insensitively. A
            // repeat key of -1 matches any row, and any other key matches numerically. An
            // exception, for example from an item with a null definition or a non-numeric key,
            // ends the scan and returns what was gathered so far.
            List<ItemData> itemList = new List<ItemData>();

            try
            {
                ICollection<string> keyCollection = itemDataMap.Keys;

                foreach (String key in keyCollection)
                {
                    List<ItemData> itemDataList = itemDataMap[key];
                    for (int j = 0; j < itemDataList.Count; ++j)
                    {
                        ItemData item = itemDataList[j];
                        if (!item.item.name.Trim().Equals(queName) || (modName != null && !item.itemGroupData.oid.Equals("IG." + modName)))
                        {
                            continue;
                        }
                        if (itemGroupRepeatKey == -1)
                        {
                            itemList.Add(item);
                        }
                        else
                        {
                            if (Convert.ToDecimal(item.itemGroupRepeatKey) != -1)
                            {
                                if (Convert.ToDecimal(item.itemGroupRepeatKey) == itemGroupRepeatKey)
                                {
                                    itemList.Add(item);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getItemDataByMNameQNameRepeat: " + ZString.getStackTraceAsString(e));
            }
            return itemList;
        }

        /// <summary>
        /// Method to get the list of ItemData based on ItemGroup and Item oid.
        /// </summary>
        /// <param name="modName">Module name</param>
        /// <param name="queName">Item name</param>
        /// <returns>List of ItemData</returns>
        public List<ItemData> getItemDataByMNameQName(string modName, string queName)
        {
            // Same as getItemDataByMNameQNameRepeat with every repeat key accepted.
            return getItemDataByMNameQNameRepeat(modName, queName, -1);
        }

        /// <summary>
        /// Method to get the max Item data repeat count base on Item OID.
        /// </summary>
        /// <param name="modName">Module name</param>
        /// <param name="qid">Item id</param>
        /// <returns>Itemdata repeat count</returns>
        ///
        public int getItemDataMaxRepeat(string modName, string qid)
        {
            // Starts at 1, so the result is at least 1 even with no data. Example: repeat keys
            // "1", "3" and "2" give 3. Keys are parsed as UInt16, so a non-numeric value or one
            // above 65535 throws; the error is logged and the maximum found so far is returned.
            int maxRowCount = 1;
            try
            {
                List<ItemGroupData> igList = getItemGroupData("IG." + modName);
                for (int i = 0; i < igList.Count; ++i)
                {
                    Dictionary<string, List<ItemData>> itemDataMap = igList[i].itemDataMap;

                    if (itemDataMap.ContainsKey(qid))
                    {
                        List<ItemData> itemDataList = itemDataMap[qid];
                        for (int j = 0; j < itemDataList.Count; ++j)
                        {
                            ItemData item = itemDataList[j];
                            if (Convert.ToUInt16(item.itemGroupRepeatKey) > maxRowCount)
                            {
                                maxRowCount = Convert.ToUInt16(item.itemGroupRepeatKey);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                notifyLog("Exception in getItemDataMaxRepeat: " + ZString.getStackTraceAsString(e));
            }
            return maxRowCount;
        }

        /// <summary>
        /// Method to get the Override Approval List
        /// </summary>
        /// <param name="formOid">Form oid</param>
        /// <returns>List of OverrideApproval</returns>
        public List<OverrideApproval> getOverrideApprovalList(string formOid)
        {
            // Parses the form again, so the returned list belongs to a fresh FormData and changes
            // to it are not kept anywhere.
            FormData formData = (FormData)getData(typeof(FormData), formOid);
            List<OverrideApproval> approvalList = formData.overrideApprovalList;

            return approvalList;
        }


        /// <summary>
        /// Method to get ItemDataList based on override failure message
        /// </summary>
        /// <param name="ovrrdeFailureMsg">ovrrdeFailureMsg</param>
        /// <param name="formOid">formOid</param>
        /// <returns>List of ItemData</returns>
        public List<ItemData> getItemDataListByOverrideFailureMessage(string ovrrdeFailureMsg, string formOid)
        {
            // Only the first approval whose failure message equals the argument exactly is used.
            // Its items are looked up by group name after dropping the first three characters of
            // the group OID, expected to be "IG.", and across all repeat keys; items with empty
            // values are left out. With no try here, a null failure message throws to the caller.
            FormData formData = (FormData)getData(typeof(FormData), formOid);
            List<OverrideApproval> approvalList = formData.overrideApprovalList;

            List<ItemData> itemDataList = new List<ItemData>();
            List<OverrideItem> overrideItemList = new List<OverrideItem>();
            int i;

            for (i = 0; i < approvalList.Count; ++i)
            {
                if (approvalList[i].failureMessage.Equals(ovrrdeFailureMsg))
                {
                    overrideItemList = approvalList[i].overrideItems;
                    foreach (OverrideItem overrideItem in overrideItemList)
                    {
                        List<ItemData> itemList = getItemDataByMNameQIdRepeat(overrideItem.itemGroupOID.Substring(3), overrideItem.itemOID, -1);
                        for (int j = 0; j < itemList.Count; j++)
                        {
                            itemDataList.Add(itemList[j]);
                        }
                    }
                    break;
                }
            }
            return itemDataList;
        }

        /// <summary>
        /// Method to get ItemDataList based on override code
        /// </summary>
        /// <param name="ovrrdeCode">ovrrdeCode</param>
        /// <param name="formOid">formOid</param>
        /// <returns>List of ItemData</returns>
        public List<ItemData> getItemDataListByOverrideCode(string ovrrdeCode, string formOid)
        {
            // Same flow as getItemDataListByOverrideFailureMessage, except that the first approval
            // is matched on its override code.
            FormData formData = (FormData)getData(typeof(FormData), formOid);
            List<OverrideApproval> approvalList = formData.overrideApprovalList;

            List<ItemData> itemDataList = new List<ItemData>();
            List<OverrideItem> overrideItemList = new List<OverrideItem>();
            int i;

            for (i = 0; i < approvalList.Count; ++i)
            {
                if (approvalList[i].overrideCode.Equals(ovrrdeCode))
                {
                    overrideItemList = approvalList[i].overrideItems;
                    foreach (OverrideItem overrideItem in overrideItemList)
                    {
                        List<ItemData> itemList = getItemDataByMNameQIdRepeat(overrideItem.itemGroupOID.Substring(3), overrideItem.itemOID, -1);
                        for (int j = 0; j < itemList.Count; j++)
                        {
                            itemDataList.Add(itemList[j]);
                        }
                    }
                    break;
                }
            }
            return itemDataList;
        }

        /// <summary>
        /// Method to get Meta Data Version Oid 
        /// </summary>
        /// <returns>version oID</returns>
        public string getMetaDataVersionOid()
        {
            // Rebuilds the version OID as "v." plus the metadata file name, the reverse of the
            // Substring(2) in loadClinicalData. Before any load, Path.GetFileName(null) returns
            // null and the result is just "v.".
            string dataVersionOID = "";
            try
            {
                dataVersionOID = ("v." + Path.GetFileName(getMetaDataFileName()));
            }
            catch (Exception e)
            {
                notifyLog("Exception in getMetaDataVersionOId: " + ZString.getStackTraceAsString(e));
            }
            return dataVersionOID;
        }

        /// <summary>
        /// Method to get data version date
        /// </summary>
        /// <returns>string</returns>
        public string getMetaDataOpenVersionDateString()
        {
            // Returns the third underscore-separated token of the file name, extension included.
            // Example: "A_B_C.xml" gives "C.xml". A name with fewer than three tokens throws
            // IndexOutOfRangeException to the caller.
            string[] tokens = null;
            try
            {
                tokens = Path.GetFileName(_metadataFileName).Split('_');
            }
            catch (Exception e)
            {
                notifyLog("Exception in getMetaDataOpenVersionDateString: " + ZString.getStackTraceAsString(e));
            }
            return tokens[2];
        }

        /// <summary>
        /// Method to get User based on CTEP id or OpenId
        /// </summary>
        /// <param name="userCtepId">userCtepId</param>
        /// <returns>User</returns>
        public User getUserByCtepId(string userCtepId)
        {
            // The key is "USER." followed by the id. A missing key is logged with its stack trace
            // and null is returned.
            User user = null;
            try
            {
                user = userMap["USER." + userCtepId];
            }
            catch (Exception e)
            {
                notifyLog("Exception in getUserByCtepId: " + ZString.getStackTraceAsString(e));
            }
            return user;
        }

        /// <summary>
        /// Method to get Users based on openUserType
        /// </summary>
        /// <param name="openUserType">openUserType</param>
        /// <returns>List of User</returns>
        /// 
        public List<User> getUsersByOpenUserType(string openUserType)
        {
            // Compares trimmed, uppercased type names, and the break adds each user at most once.
            // Order follows the dictionary's enumeration. A null openUserType throws, which is
            // logged, and the list found so far is returned.
            List<User> users = new List<User>();
            List<string> userTypeList = null;
            try
            {
                ICollection<User> userCollection = userMap.Values;
                if (userCollection != null && userCollection.Count > 0)
                {
                    foreach (User user in userCollection)
                    {
                        userTypeList = user._openUserTypeList;
                        if (userTypeList != null)
                        {
                            for (int i = 0; i < userTypeList.Count; i++)
                            {
                                if (userTypeList[i].Trim().ToUpper().Equals(openUserType.Trim().ToUpper()))
                                {
                                    users.Add(user);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getUsersByOpenUserType: " + ZString.getStackTraceAsString(e));
            }
            return users;
        }

        /// <summary>
        /// Method to get SiteRegistrars.
        /// </summary>
        /// <returns>List of User</returns>
        public List<User> getSiteRegistrars()
        {
            // getUsersByOpenUserType catches its own errors, so this gets its list, empty when no
            // user has the "Site Registrar" type.
            List<User> users = null;
            try
            {
                users = getUsersByOpenUserType("Site Registrar");
            }
            catch (Exception e)
            {
                notifyLog("Exception in getSiteRegistrars: " + ZString.getStackTraceAsString(e));
            }
            return users;
        }

        /// <summary>
        /// Method to get all available open user types
        /// </summary>
        /// <returns>List of string</returns>
        public List<string> getAvailableOpenUserTypes()
        {
            // Collects distinct type strings exactly as stored, untrimmed and case-sensitive, so
            // "Site Registrar" and "site registrar" both appear even though getUsersByOpenUserType
            // treats them as one type.
            List<string> openUserTypes = new List<string>();
            List<string> userTypeList = null;
            try
            {
                ICollection<User> userCollection = userMap.Values;
                if (userCollection != null && userCollection.Count > 0)
                {
                    foreach (User user in userCollection)
                    {
                        userTypeList = user._openUserTypeList;
                        if (userTypeList != null)
                        {
                            for (int i = 0; i < userTypeList.Count; i++)
                            {
                                if (!openUserTypes.Contains(userTypeList[i]))
                                {
                                    openUserTypes.Add(userTypeList[i]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getAvailableOpenUserTypes: " + ZString.getStackTraceAsString(e));
            }
            return openUserTypes;
        }

        /// <summary>
        /// Returns action by ancillary study if exists ie "Create", "Update", "Create and Generate"
        /// </summary>
        /// <param name="ancillaryRegArray">OpenRegistration[] <see cref="OpenRegistration"/></param>
        /// <param name="ancillaryStudy">string</param>        
        /// <returns>string</returns>
        public string getActionByAncillaryStudy(OpenRegistration[] ancillaryRegArray, string ancillaryStudy)
        {
            // Each registration's protocol is uppercased but ancillaryStudy is not, so only an
            // uppercase ancillaryStudy can match. The first match wins, and "" is returned when
            // nothing matches.
            string action = "";
            try
            {
                if (ancillaryRegArray != null && ancillaryRegArray.Length > 0)
                {
                    OpenRegistration actReg = null;
                    string protocol = "";
                    for (int i = 0; i < ancillaryRegArray.Length; i++)
                    {
                        actReg = ancillaryRegArray[i];
                        if (actReg != null)
                        {
                            protocol = ZString.convertNull(actReg.protocolNbr);
                            if (protocol.Length > 0 && protocol.ToUpper().Equals(ancillaryStudy))
                            {
                                action = actReg.action;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getActionByAncillaryStudy: " + ZString.getStackTraceAsString(e));
            }
            return action;
        }

        /// <summary>
        /// This method returns a list of protocols for ancillaries whose "Create","Update","Create And Generate" were indicated.
        /// If the action is "Do Not Process" the listed protocol will not be part of the returned list.
        /// Major Use of this method is to determine how many "XX-XML" files need to be generated
        /// </summary>
        /// <param name="ancillaryRegArray">OpenRegistration[] <see cref="OpenRegistration"/></param>
        /// <returns>List of string</returns>
        public List<string> getAncillaryStudiesToProcess(OpenRegistration[] ancillaryRegArray)
        {
            // Returns null for a null or empty array and a list otherwise. Registrations with an
            // empty action are left out along with those whose uppercased action equals
            // ZAppBlock.DO_NOT_PROCESS, and protocol numbers are added exactly as stored.
            List<string> protocolList = null;
            try
            {
                if (ancillaryRegArray != null && ancillaryRegArray.Length > 0)
                {
                    protocolList = new List<string>();
                    OpenRegistration actReg = null;
                    string action = "";
                    for (int i = 0; i < ancillaryRegArray.Length; i++)
                    {
                        actReg = ancillaryRegArray[i];
                        if (actReg != null)
                        {
                            action = ZString.convertNull(actReg.action);
                            if (action.Length > 0 && !action.ToUpper().Equals(ZAppBlock.DO_NOT_PROCESS))
                            {
                                protocolList.Add(actReg.protocolNbr);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getAncillaryStudiesToProcess: " + ZString.getStackTraceAsString(e));
            }
            return protocolList;
        }

        /// <summary>
        /// This method returns a list of protocols for ancillaries .
        /// </summary>
        /// <param name="ancillaryRegArray">OpenRegistration[] <see cref="OpenRegistration"/></param>
        /// <returns>List of string</returns>
        public List<string> getAncillaryStudies(OpenRegistration[] ancillaryRegArray)
        {
            // Adds the protocol number of every non-null registration, whatever its action,
            // including null protocol numbers; a null or empty array gives null.
            List<string> protocolList = null;
            try
            {
                if (ancillaryRegArray != null && ancillaryRegArray.Length > 0)
                {
                    protocolList = new List<string>();
                    OpenRegistration actReg = null;
                    for (int i = 0; i < ancillaryRegArray.Length; i++)
                    {
                        actReg = ancillaryRegArray[i];
                        if (actReg != null)
                        {
                            protocolList.Add(actReg.protocolNbr);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getAncillaryStudiesToProcess: " + ZString.getStackTraceAsString(e));
            }
            return protocolList;
        }

        /// <summary>
        /// This method returns item data using item oid,item group and purpose attribute in formdef
        /// </summary>
        /// <param name="itemOid">itemOid</param>
        /// <param name="moduleName">moduleName</param>
        /// <param name="study">study</param>
        /// <returns>List of ItemData</returns>
        public List<ItemData> getItemDataListByItemItemGroupStudy(string itemOid, string moduleName, string study)
        {
            // A leading "IG." is dropped from the module name. The group name (trimmed) and the
            // module name are compared uppercased, and so are the group's purpose and study. A
            // missing itemOid key, a null moduleName or a null study throws; the error is logged
            // and the list found so far is returned. A blank module name returns an empty list.
            List<ItemData> itemDataList = new List<ItemData>();
            try
            {
                if (moduleName.StartsWith("IG."))
                {
                    moduleName = moduleName.Substring(3);
                }
                List<ItemData> itemList = itemDataMap[itemOid];
                if (itemList == null)
                {
                    throw new NullReferenceException();
                }
                if (moduleName != null && moduleName.Trim().Length > 0)
                {
                    for (int i = 0; i < itemList.Count; ++i)
                    {
                        ItemData item = itemList[i];
                        if (item.itemGroup != null && item.itemGroup.name != null && item.itemGroup.name.Trim().ToUpper().Equals(moduleName.ToUpper()) && item.itemGroup.purpose != null && item.itemGroup.purpose.ToUpper().Equals(study.ToUpper()))
                        {
                            itemDataList.Add(item);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                notifyLog("Exception in getItemDataListByItemItemGroupStudy: " + ZString.getStackTraceAsString(e));
            }
            return itemDataList;
        }

        /// <summary>
        /// Method to get local time from utc time
        /// </summary>
        /// <param name="date">Utc Time</param>
        /// <returns>Local Time</returns>
        public DateTime getLocalDateTime(DateTime date)
        {
            DateTime localTimeVal = date;
            try
            {
                // Treats the value as UTC whatever its Kind and converts it to the machine's local
                // zone. Example: 12:00 passed in on a UTC-5 machine gives 07:00, and a value
                // already marked Local is relabeled as UTC first.
                localTimeVal = (DateTime.SpecifyKind(
                  date,
                  DateTimeKind.Utc
                   ).ToLocalTime());
            }
            catch (Exception e)
            {
                notifyLog("Exception in getLocalDateTime: " + ZString.getStackTraceAsString(e));
            }
            return localTimeVal;
        }
        /// <summary>
        /// Method to return list of prerequisite items List<ItemData>
        /// </summary>        
        /// <returns>List<ItemData></returns>
        public List<ItemData> getPreRequisiteItemDataList()
        {
            // What a null study selects is decided by MetaDataUtil.getPreRequisiteItemsByStudy.
            return getPreRequisiteItemDataListByStudy(null);
        }

        /// <summary>
        /// For each prerequisite item from the metadata, gathers its data within its own group by
        /// OID and joins the results in metadata order; a null item list gives an empty result.
        /// </summary>
        public List<ItemData> getPreRequisiteItemDataListByStudy(string study)
        {
            List<ItemData> itemDataList = new List<ItemData>();
            List<Item> items = _metaDataUtil.getPreRequisiteItemsByStudy(study);
            if (items != null)
            {
                List<ItemData> itemDataTmpList = null;
                foreach (Item item in items)
                {
                    itemDataTmpList = this.getItemDataByIGNameOID(item.itemGroup.name, item.oid);
                    if (itemDataTmpList != null)
                    {
                        itemDataList.AddRange(itemDataTmpList);
                    }
                }
            }
            return itemDataList;
        }

        /// <summary>
        /// Produces &lt;root&gt;&lt;otherValue name="k" value="v" /&gt;...&lt;/root&gt;, with each
        /// key and value escaped by SecurityElement.Escape so quotes, ampersands and angle brackets
        /// stay valid attribute text. root is inserted unescaped and must be a valid element name.
        /// An empty map gives "&lt;root&gt;&lt;/root&gt;" for the given root.
        /// </summary>
        public string convertToXml(Dictionary<string, string> valueMap, string root)
        {
            StringBuilder xmlBuilder = new System.Text.StringBuilder("<");
            xmlBuilder.Append(root);
            xmlBuilder.Append(">");
            foreach (KeyValuePair<string, string> map in valueMap)
            {
                xmlBuilder.Append("<otherValue name=\"" + System.Security.SecurityElement.Escape(map.Key) + "\"" + " value=\"" + System.Security.SecurityElement.Escape(map.Value) + "\"" + " />");
            }
            xmlBuilder.Append("</");
            xmlBuilder.Append(root);
            xmlBuilder.Append(">");
            return xmlBuilder.ToString();
        }

        /// <summary>
        /// Static method is used for handling single quotes in xpath string.
        /// // <returns>string</returns>
        /// </summary>
        public static string GenerateConcatForXPath(string a_xPathQueryString)
        {
            // An XPath 1.0 string literal cannot contain its own delimiter, so text with quotes is
            // split into a concat() call. Traced: a'b gives concat('a', "'", 'b'); O"N gives
            // concat('O', '"', 'N'); text without quotes is simply wrapped in single quotes. A
            // leading quote produces an empty '' piece first.
            string result = string.Empty;
            string workingCopy = a_xPathQueryString;
            char[] quotes = new char[2] { '\'', '"' };
            int firstQuotePosition = workingCopy.IndexOfAny(quotes);

            if (firstQuotePosition == -1)
            {
                result = "'" + workingCopy + "'";
            }
            else
            {
                result = "concat(";

                while (firstQuotePosition != -1)
                {
                    string substring = workingCopy.Substring(0, firstQuotePosition);
                    result += "'" + substring + "', ";
                    // A single quote is emitted inside double quotes and a double quote inside
                    // single quotes, so neither piece breaks the literal it sits in.
                    if (workingCopy.Substring(firstQuotePosition, 1) == "'")
                    {
                        result += "\"'\", ";
                    }
                    else
                    {
                        result += "'\"', ";
                    }

                    // Continues with the text after the quote just handled, so each quote is
                    // processed exactly once.
                    workingCopy = workingCopy.Substring(firstQuotePosition + 1, workingCopy.Length - firstQuotePosition - 1);
                    firstQuotePosition = workingCopy.IndexOfAny(quotes);
                }

                result = result + "'" + workingCopy + "')";

            }

            return result;

        }




    }//class
}//namespace
