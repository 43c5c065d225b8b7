/*
 * Loads a CDISC ODM metadata XML file into an in-memory graph of studies, metadata versions, study
 * events, forms, item groups, items and code lists, each keyed by OID. It then answers lookups
 * over that graph and hands the graph to a persistence layer. loadMetaData must run first: it
 * replaces every dictionary and the deserialized tree that the getters and persist read. Within
 * each metadata version the build order matters: code lists come before items, items before item
 * groups, groups before forms, forms before study events, and study events before protocol refs,
 * because each step links to objects the earlier step stored. Most query methods catch exceptions,
 * log them through the optional logger and return a default value.
 */
namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using org.CDISC.ODM;
    using com.Jalvato.ZALVAFEN.zdk;
    using com.Jalvato.ZALVAFEN.zdk.app;

    public class MetaDataUtil
    {
        /// <summary>
        /// Code lists keyed by OID. Each one collects its decoded entries, and through getItemMap
        /// the items whose ItemDef references it.
        /// </summary>
        private Dictionary<string, CodeList> _codeLists;

        /// <summary>
        /// Maps an item OID to every Item object built for it. The first entry comes from the
        /// ItemDef, and further entries are per-group copies added while item groups are read. The
        /// field is initialized here, so it exists before any load, and loadMetaData replaces it.
        /// </summary>
        public Dictionary<string, List<Item>> _itemListMap = new Dictionary<string, List<Item>>();

        /// <summary>
        /// Item groups keyed by OID. Their mandatory, order and form values are overwritten by each
        /// form that references them.
        /// </summary>
        private Dictionary<string, ItemGroup> _itemGroups;

        private Dictionary<string, Form> _forms;

        private Dictionary<string, StudyEvent> _studyEvents;

        private Dictionary<string, MetaDataVersion> _metaDataVersions;

        /// <summary>
        /// This same dictionary instance is assigned to the ODM root's studyMap, so the root and
        /// this property see the same entries.
        /// </summary>
        private Dictionary<string, Study> _studyMap;
        public Dictionary<string, Study> StudyMap { get { return this._studyMap; } }

        /// <summary>
        /// May be null when the parameterless constructor is used. Every log call uses the
        /// null-conditional operator, so without a logger the caught exceptions are silently
        /// dropped.
        /// </summary>
        private ZLogger zLogger;

        /// <summary>
        /// Deserialized XML tree. The parameterless getStudy and getForm walk it directly instead
        /// of using the dictionaries, so they throw until a load has succeeded.
        /// </summary>
        private org.CDISC.ODM.ODM _metaData;

        /// <summary>
        /// Root domain object built during load. persist saves it first, and getMetadataFileName
        /// reads its file OID.
        /// </summary>
        private ODM _odm;

        public ODM getODM()
        {
            return this._odm;
        }

        /// <summary>
        /// Set at the start of loadMetaData, even when the file turns out not to exist.
        /// </summary>
        private string metaDataFilePath = "";

        private Boolean metaDataFileFound = false;

        /// <summary>
        /// OID of the item group whose name is exactly "Header". It stays empty when no such group
        /// exists, and getHeader tests for that.
        /// </summary>
        private String _headerItemGroupOID = "";

        /// <summary>
        /// This and the following four OIDs are filled from ItemDefs that match fixed external
        /// question codes during load. An empty value tells getHeader that no match was found.
        /// </summary>
        private String _initialItemOID = "";

        private String _dobItemOID = "";

        private String _treatingSiteOID = "";

        private String _treatingDocOID = "";

        private String _ssnOID = "";

        public MetaDataUtil()
        {
        }

        public MetaDataUtil(ZLogger zLogger)
        {
            this.zLogger = zLogger;
        }

        public string getMetadataFilePath()
        {
            return metaDataFilePath;
        }

        public Boolean isMetaDataFileFound()
        {
            return metaDataFileFound;
        }

        /// <summary>
        /// Returns false and appends a message when the file is missing. Otherwise it returns true,
        /// or lets an exception escape from deserialization, from a missing OID lookup or from the
        /// protocol step. errorMsg is appended to, not replaced, so a caller can gather messages
        /// across several calls.
        /// </summary>
        public bool loadMetaData(String metadata_xml_location, ref String errorMsg)
        {
            metaDataFilePath = metadata_xml_location;
            Boolean fileFound = File.Exists(metadata_xml_location);

            if (!fileFound)
            {
                metaDataFileFound = false;
                errorMsg += "Metadata file \"" + metadata_xml_location + "\" is not found\n";
                return false;
            }

            metaDataFileFound = true;

            using TextReader textReader = new StreamReader(metadata_xml_location);
            XmlSerializer serializer = new XmlSerializer(typeof(org.CDISC.ODM.ODM));
            this._metaData = (org.CDISC.ODM.ODM)serializer.Deserialize(textReader);
            textReader.Close();

            // Fresh dictionaries on every call mean a second load discards the earlier graph
            // rather than merging into it.
            _codeLists = new Dictionary<string, CodeList>();
            _itemListMap = new Dictionary<string, List<Item>>();
            _itemGroups = new Dictionary<string, ItemGroup>();
            _forms = new Dictionary<string, Form>();
            _studyEvents = new Dictionary<string, StudyEvent>();
            _metaDataVersions = new Dictionary<string, MetaDataVersion>();
            _studyMap = new Dictionary<string, Study>();
            _odm = new ODM();
            _odm.studyMap = _studyMap;
            _odm.creationDateTime = this._metaData.CreationDateTime;
            _odm.fileOid = this._metaData.FileOID;
            _odm.fileType = this._metaData.FileType.ToString();

            // Granularity is an optional attribute. XmlSerializer's Specified flag tells whether
            // it was present, and when it was not, the ODM granularity is left unset.
            if (this._metaData.GranularitySpecified)
            {
                _odm.granularity = this._metaData.Granularity.ToString();
            }

            _odm.asOfDateTime = this._metaData.AsOfDateTime;

            //---to be saved in database--->
            foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionStudy study in this._metaData.Study)
            {
                _studyMap[study.OID] = new Study(study.OID);
                _studyMap[study.OID].name = study.GlobalVariables.StudyName.Value;
                _studyMap[study.OID].description = study.GlobalVariables.StudyDescription.Value;
                _studyMap[study.OID].protocolName = study.GlobalVariables.ProtocolName.Value;
                _studyMap[study.OID].odm = _odm;

                foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionMetaDataVersion metaDataVersion in study.MetaDataVersion)
                {
                    // Metadata versions live in one dictionary across all studies, so a version
                    // OID repeated in two studies keeps only the later object.
                    _metaDataVersions[metaDataVersion.OID] = new MetaDataVersion(metaDataVersion.OID);
                    _metaDataVersions[metaDataVersion.OID].description = metaDataVersion.Description;
                    _metaDataVersions[metaDataVersion.OID].study = _studyMap[study.OID];
                    _metaDataVersions[metaDataVersion.OID].name = metaDataVersion.Name;


                    // Code lists are read first so that ItemDefs in the next loop can link to them
                    // by OID.
                    foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionCodeList codeList in metaDataVersion.CodeList)
                    {
                        _codeLists[codeList.OID] = new CodeList(codeList.OID);
                        _codeLists[codeList.OID].name = codeList.Name;

                        CodeListItem codeListItem = null;
                        // The Items array can hold several element types. Only plain code list
                        // items are converted, and every other type is skipped.
                        foreach (Object item in codeList.Items)
                        {

                            if (item.GetType() == typeof(org.CDISC.ODM.ODMcomplexTypeDefinitionCodeListItem))
                            {

                                org.CDISC.ODM.ODMcomplexTypeDefinitionCodeListItem codeListItemType = (org.CDISC.ODM.ODMcomplexTypeDefinitionCodeListItem)item;

                                // The break makes this loop run at most once. A code list item
                                // with no TranslatedText produces no entry, and one with several
                                // produces a single entry that takes the first text, for example
                                // the first of two language variants.
                                foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionTranslatedText translatedTextType in codeListItemType.Decode.TranslatedText)
                                {
                                    codeListItem = new CodeListItem();
                                    codeListItem.codedValue = codeListItemType.CodedValue;
                                    codeListItem.translatedText = codeListItemType.Decode.TranslatedText[0].Value;
                                    codeListItem.rank = codeListItemType.Rank;
                                    _codeLists[codeList.OID].codeListItemList.Add(codeListItem);
                                    break;
                                }
                            }
                        }


                    }

                    foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionItemDef itemDef in metaDataVersion.ItemDef)
                    {
                        // An empty SignificantDigits string is stored as null, so later readers
                        // see null for both a missing value and an empty one.
                        String significantDigits = itemDef.SignificantDigits == "" ? null : itemDef.SignificantDigits;
                        Item item = new Item(itemDef.OID, itemDef.Name, " ", itemDef.DataType.ToString(),
                            " ", itemDef.ExternalQuestion.Dictionary, itemDef.ExternalQuestion.Version,
                            itemDef.ExternalQuestion.Code, itemDef.SASFieldName, itemDef.Length,
                            itemDef.Origin, significantDigits);

                        List<Item> itemList = null;

                        // Appends to any existing list for the OID. This happens when another
                        // metadata version defined the same OID earlier, so one OID can end up
                        // mapping to several Items before grouping even starts.
                        if (_itemListMap.ContainsKey(itemDef.OID))
                        {
                            itemList = _itemListMap[itemDef.OID];
                        }
                        else
                        {
                            itemList = new List<Item>();
                        }
                        itemList.Add(item);
                        _itemListMap[item.oid] = itemList;


                        // Links the item and its code list in both directions. The code list must
                        // have been read already, in this version or an earlier one, or the lookup
                        // throws KeyNotFoundException.
                        if (itemDef.CodeListRef != null)
                        {
                            _codeLists[itemDef.CodeListRef.CodeListOID].getItemMap()[itemDef.OID] = item;
                            item.getCodeListMap()[itemDef.CodeListRef.CodeListOID] = _codeLists[itemDef.CodeListRef.CodeListOID];
                        }

                        // Each of these checks compares the external question code against a fixed
                        // value. When several ItemDefs match, the last one read wins, and
                        // getHeader later uses the first Item stored under that OID.
                        if (itemDef.ExternalQuestion.Code == "2001039")//"INITIALS")
                        {
                            _initialItemOID = itemDef.OID;
                        }
                        if (itemDef.ExternalQuestion.Code == "2413209")//"TREATING_SITE")
                        {
                            _treatingSiteOID = itemDef.OID;
                        }
                        if (itemDef.ExternalQuestion.Code == "793")//"DOB")
                        {
                            _dobItemOID = itemDef.OID;
                        }
                        if (itemDef.ExternalQuestion.Code == "62749")//"TREATING_DOCTOR_NAME")
                        {
                            _treatingDocOID = itemDef.OID;
                        }
                        if (itemDef.ExternalQuestion.Code == "780")//"SSN")
                        {
                            _ssnOID = itemDef.OID;
                        }
                    }

                    
                    // Declared outside the loop but reset for each ItemRef at the start of that
                    // ItemRef's processing, so it acts as a per-reference flag counter of 0 or 1.
                    int ungroupedItemCount = 0;
                    foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionItemGroupDef itemGroupDef in metaDataVersion.ItemGroupDef)
                    {
                        _itemGroups[itemGroupDef.OID] = new ItemGroup(itemGroupDef.OID);
                        _itemGroups[itemGroupDef.OID].name = itemGroupDef.Name;
                        _itemGroups[itemGroupDef.OID].repeating = itemGroupDef.Repeating.ToString();
                        _itemGroups[itemGroupDef.OID].sasDatasetName = itemGroupDef.SASDatasetName;
                        _itemGroups[itemGroupDef.OID].purpose = itemGroupDef.Purpose;
                        _itemGroups[itemGroupDef.OID].domain = itemGroupDef.Domain;
                        foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionItemRef itemRef in itemGroupDef.ItemRef)
                        {
                            // Throws KeyNotFoundException if an ItemRef names an item OID that no
                            // ItemDef defined.
                            List<Item> items = _itemListMap[itemRef.ItemOID];
                            var hasUngroupedItem = false;
                            ungroupedItemCount = 0;
                            // Finds out whether any Item for this OID has not yet been claimed by
                            // a group. The check reads itemGroup.name, so it relies on every Item
                            // carrying a non-null itemGroup.
                            for (int i = 0; i < items.Count; i++)
                            {
                                if (items[i].itemGroup.name == null || items[i].itemGroup.name.Equals(""))
                                {
                                    ungroupedItemCount++;
                                    break;
                                }
                            }
                            if (ungroupedItemCount > 0)
                            {
                                hasUngroupedItem = true;
                            }
                            // Two paths follow. An Item not yet in a group is claimed directly by
                            // this group. An Item already in a group is copied for this group,
                            // keeping its code list map. Example: I.1 referenced by group A, then
                            // group B. At A, I.1 gets group A and A maps I.1 to [I.1]. At B, a
                            // copy with group B goes into B's list, and _itemListMap[I.1] becomes
                            // [I.1(A), copy(B)].
                            Item itemWithMultiParents = null;
                            foreach (Item item in items)
                            {
                                List<Item> itemList = null;

                                if (_itemGroups[itemGroupDef.OID].getItemListMap().ContainsKey(itemRef.ItemOID))
                                {
                                    itemList = _itemGroups[itemGroupDef.OID].getItemListMap()[itemRef.ItemOID];
                                }

                                // In the claiming path each pass starts a new list, so when
                                // several Items share the OID, the group's entry ends up holding
                                // only the last one.
                                if (hasUngroupedItem || itemList == null)
                                {
                                    itemList = new List<Item>();
                                }

                                // Each existing entry produces one copy for this group, and all of
                                // those copies go into the group's list, while only the last copy
                                // is appended to _itemListMap below.
                                if (!hasUngroupedItem)
                                {
                                    itemWithMultiParents = new Item(item.oid, item.name, " ", item.dataType,
                                        " ", item.dictionary, item.version, item.cdePublicId, item.sasFieldName,
                                        item.length, item.origin, item.significantDigits, item.getCodeListMap());
                                    // Mandatory and order number come from the ItemRef, so the
                                    // same item can carry different values in different groups.
                                    itemWithMultiParents.mandatory = itemRef.Mandatory.ToString();
                                    itemWithMultiParents.orderNumber = itemRef.OrderNumber;
                                    itemWithMultiParents.itemGroup = _itemGroups[itemGroupDef.OID];
                                    itemList.Add(itemWithMultiParents);
                                }
                                else
                                {
                                    item.mandatory = itemRef.Mandatory.ToString();
                                    item.orderNumber = itemRef.OrderNumber;
                                    item.itemGroup = _itemGroups[itemGroupDef.OID];
                                    itemList.Add(item);
                                }
                                _itemGroups[itemGroupDef.OID].getItemListMap()[itemRef.ItemOID] = itemList;
                            }
                            // The copy is appended only after the foreach has finished, because
                            // adding to items while enumerating it would throw
                            // InvalidOperationException.
                            if (!hasUngroupedItem && itemWithMultiParents != null)
                            {
                                items.Add(itemWithMultiParents);
                            }
                        }

                        // The name comparison is exact and case-sensitive, and a later group named
                        // "Header" replaces an earlier one.
                        if (itemGroupDef.Name == "Header")
                        {
                            _headerItemGroupOID = itemGroupDef.OID;
                        }
                    }

                    foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionFormDef formDef in metaDataVersion.FormDef)
                    {
                        _forms[formDef.OID] = new Form(formDef.OID);
                        _forms[formDef.OID].name = formDef.Name;
                        _forms[formDef.OID].repeating = formDef.Repeating.ToString();

                        // Each ItemGroupRef overwrites the shared group's mandatory, order and
                        // form values. A group referenced by two forms appears in both forms' maps
                        // but keeps the last form's values.
                        foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionItemGroupRef itemGroupRef in formDef.ItemGroupRef)
                        {
                            // These values feed getPreRequisiteItemGroupsByStudy, which compares
                            // mandatory with "Yes".
                            _itemGroups[itemGroupRef.ItemGroupOID].mandatory = itemGroupRef.Mandatory.ToString();
                            _itemGroups[itemGroupRef.ItemGroupOID].orderNumber = itemGroupRef.OrderNumber;
                            _itemGroups[itemGroupRef.ItemGroupOID].form = _forms[formDef.OID];
                            _forms[formDef.OID].itemGroupMap[itemGroupRef.ItemGroupOID] = _itemGroups[itemGroupRef.ItemGroupOID];
                        }
                    }

                    foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionStudyEventDef studyEventDef in metaDataVersion.StudyEventDef)
                    {
                        _studyEvents[studyEventDef.OID] = new StudyEvent(studyEventDef.OID);
                        _studyEvents[studyEventDef.OID].name = studyEventDef.Name;
                        _studyEvents[studyEventDef.OID].repeating = studyEventDef.Repeating.ToString();
                        _studyEvents[studyEventDef.OID].type = studyEventDef.Type.ToString();
                        _studyEvents[studyEventDef.OID].category = studyEventDef.Category;
                        // Links the event to its metadata version object, not to the study. The
                        // version is assigned its study earlier in the load.
                        _studyEvents[studyEventDef.OID].metaDataVersion = _metaDataVersions[metaDataVersion.OID];
                        foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionFormRef formRef in studyEventDef.FormRef)
                        {
                            // A form referenced by several study events points back to the last
                            // one, though it appears in every event's formMap.
                            _forms[formRef.FormOID].studyEvent = _studyEvents[studyEventDef.OID];
                            _studyEvents[studyEventDef.OID].formMap[formRef.FormOID] = _forms[formRef.FormOID];
                        }
                    }

                    // A missing Protocol throws NullReferenceException, and an unknown
                    // StudyEventOID throws KeyNotFoundException. Both are rethrown with a message
                    // that wraps the original. The load then aborts with the dictionaries partly
                    // filled.
                    try
                    {
                        foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionStudyEventRef studyEventRef in metaDataVersion.Protocol.StudyEventRef)
                        {
                            // Only study events listed in the Protocol go into the version's
                            // studyEventMap. Unlisted events stay in _studyEvents and are still
                            // saved by persist.
                            _studyEvents[studyEventRef.StudyEventOID].mandatory = studyEventRef.Mandatory.ToString();
                            _metaDataVersions[metaDataVersion.OID].studyEventMap[studyEventRef.StudyEventOID] = _studyEvents[studyEventRef.StudyEventOID];
                        }
                    }
                    catch (Exception exc)
                    {
                        throw new Exception("Problem encountered while getting study event data. Please check the study event meta and clinical data", exc);
                    }

                    // The version is attached to its study only after every part of it has been
                    // linked.
                    _studyMap[study.OID].metaDataVersionMap[metaDataVersion.OID] = _metaDataVersions[metaDataVersion.OID];
                }


            }

            return true;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown OID instead of returning null.
        /// </summary>
        public Study getStudy(String oid)
        {
            return _studyMap[oid];
        }

        /// <summary>
        /// Returns the first study in document order, or null when the file has no Study element.
        /// </summary>
        public Study getStudy()
        {
            foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionStudy study in this._metaData.Study)
            {
                return getStudy(study.OID);
            }
            return null;
        }

        public Dictionary<string, MetaDataVersion> getMetaDataVersions()
        {
            return this._metaDataVersions;
        }

        public MetaDataVersion getMetaDataVersion(String oid)
        {
            return _metaDataVersions[oid];
        }

        public StudyEvent getStudyEvent(String oid)
        {
            return _studyEvents[oid];
        }

        public Form getForm(String oid)
        {
            return _forms[oid];
        }

        /// <summary>
        /// Returns the first FormDef in document order across all studies and versions. Versions
        /// with no forms are passed over. When no form exists anywhere, a new Form with an empty
        /// OID is returned rather than null.
        /// </summary>
        public Form getForm()
        {
            foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionStudy globalStudy in this._metaData.Study)
            {
                foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionMetaDataVersion metaDataVersion in globalStudy.MetaDataVersion)
                {
                    foreach (org.CDISC.ODM.ODMcomplexTypeDefinitionFormDef formDef in metaDataVersion.FormDef)
                    {
                        return getForm(formDef.OID);
                    }
                }
            }
            return new Form("");
        }

        public ItemGroup getItemGroup(String oid)
        {
            return _itemGroups[oid];
        }

        /// <summary>
        /// Returns the live list stored in the map, so a caller that changes it changes the loaded
        /// graph. An unknown OID throws KeyNotFoundException.
        /// </summary>
        public List<Item> getItems(String oid)
        {
            return _itemListMap[oid];
        }

        /// <summary>
        /// Returns the group's own per-item list rather than the global one. Both the group OID and
        /// the item OID must exist, or a KeyNotFoundException escapes.
        /// </summary>
        public List<Item> getItemsByGroupOidAndItemID(string groupOid, string itemOid)
        {
            ItemGroup itemGroup = getItemGroup(groupOid);
            return itemGroup.getItemListMap()[itemOid];
        }

        public CodeList getCodeList(String oid)
        {
            return _codeLists[oid];
        }

        /// <summary>
        /// Builds a new Header on each call. Each detected OID is filled with the first Item in its
        /// list, which is the ItemDef instance and carries the first group that claimed it. Parts
        /// that were not detected stay unset.
        /// </summary>
        public Header getHeader()
        {
            Header header = new Header();
            if (_headerItemGroupOID != "")
            {
                header.headerItemGroup = _itemGroups[_headerItemGroupOID];
            }

            if (_dobItemOID != "")
            {
                header.DOBItem = _itemListMap[_dobItemOID][0];
            }
            if (_initialItemOID != "")
            {
                header.initialItem = _itemListMap[_initialItemOID][0];
            }
            if (_ssnOID != "")
            {
                header.SSNItem = _itemListMap[_ssnOID][0];
            }
            if (_treatingDocOID != "")
            {
                header.treatingDrItem = _itemListMap[_treatingDocOID][0];
            }
            if (_treatingSiteOID != "")
            {
                header.treatingSiteItem = _itemListMap[_treatingSiteOID][0];
            }
            return header;
        }

        /// <summary>
        /// Saves the root, then studies, versions, events, forms, groups, items and code list rows,
        /// in this fixed order. errMsg is cleared and true is returned, so failures show up only as
        /// exceptions that escape from saveObject.
        /// </summary>
        public Boolean persist(IHibernate hibernateUtil, ref String errMsg)
        {
            errMsg = "";
            hibernateUtil.saveObject(this._odm);
            foreach (KeyValuePair<String, Study> entry in _studyMap)
            {
                hibernateUtil.saveObject(entry.Value);
            }

            foreach (KeyValuePair<String, MetaDataVersion> entry in _metaDataVersions)
            {
                hibernateUtil.saveObject(entry.Value);
            }

            foreach (KeyValuePair<String, StudyEvent> entry in _studyEvents)
            {
                hibernateUtil.saveObject(entry.Value);
            }
            foreach (KeyValuePair<String, Form> entry in _forms)
            {
                hibernateUtil.saveObject(entry.Value);
            }
            foreach (KeyValuePair<String, ItemGroup> entry in _itemGroups)
            {
                hibernateUtil.saveObject(entry.Value);
            }

            // Saves every Item in every list, including the per-group copies, so one ItemDef can
            // produce several saved rows.
            foreach (KeyValuePair<String, List<Item>> entry in _itemListMap)
            {
                foreach (Item item in entry.Value)
                {
                    hibernateUtil.saveObject(item);
                }
            }


            // Code lists are saved as flattened clones, one for each pair of an entry and a
            // referencing item. For example, 3 entries and 2 referencing items give 6 saved
            // clones. A code list that no item references saves nothing, and the CodeList objects
            // themselves are not saved by this method.
            foreach (KeyValuePair<String, CodeList> entry in _codeLists)
            {
                foreach (CodeListItem codeListItem in entry.Value.codeListItemList)
                {
                    Dictionary<String, Item> itemMap = entry.Value.getItemMap();
                    foreach (KeyValuePair<String, Item> entry2 in itemMap)
                    {
                        CodeList codeList = (CodeList)entry.Value.Clone();
                        codeList.codedValue = codeListItem.codedValue;
                        codeList.translatedText = codeListItem.translatedText;
                        codeList.rank = codeListItem.rank;
                        codeList.item = entry2.Value;
                        hibernateUtil.saveObject(codeList);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the FileOID from the ODM header, not the name of the file on disk. Before a
        /// load, _odm is null and this call throws.
        /// </summary>
        public string getMetadataFileName()
        {
            return this._odm.fileOid;
        }

        public string getMetaFilePathWithFileName()
        {
            return this.metaDataFilePath;
        }

        /// <summary>
        /// Reads significant digits from the first Item in the group's list for that item OID. An
        /// unknown group or item, or an empty list, is logged and null is returned.
        /// </summary>
        public string getSignificantDigitsByItem(string itemgroupId, string itemOid)
        {
            string value = null;
            try
            {
                Item item = this.getItemsByGroupOidAndItemID(itemgroupId, itemOid)[0];
                if (item != null)
                {
                    value = item.significantDigits;
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage(ZString.getStackTraceAsString(e));
            }
            return value;
        }

        /// <summary>
        /// Returns the group's purpose, which this class treats as its study name throughout. An
        /// unknown OID throws KeyNotFoundException, which is logged, and the empty string is
        /// returned.
        /// </summary>
        public String getStudyByItemGroup(String itemGroupOid)
        {
            String study = "";
            try
            {
                if (this._itemGroups[itemGroupOid] != null)
                {
                    study = this._itemGroups[itemGroupOid].purpose;
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage(ZString.getStackTraceAsString(e));
            }
            return study;
        }

        /// <summary>
        /// Gathers the group purpose of every Item stored under the OID, so a purpose can appear
        /// more than once. An unknown OID is logged and null is returned. A known OID always gives
        /// a list, which may be empty.
        /// </summary>
        public List<string> getStudiesByItem(string itemOid)
        {
            List<String> studies = null;
            try
            {
                List<Item> items = this._itemListMap[itemOid];
                if (items == null)
                {
                    throw new NullReferenceException();
                }

                Item itemTmp = null;
                ItemGroup itemGroupTmp = null;
                studies = new List<string>();
                for (int i = 0; i < items.Count; i++)
                {
                    itemTmp = items[i];
                    if (itemTmp != null)
                    {
                        itemGroupTmp = itemTmp.itemGroup;
                        if (itemGroupTmp != null && ZString.convertNull(itemGroupTmp.purpose).Length > 0)
                        {
                            studies.Add(itemGroupTmp.purpose);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage(ZString.getStackTraceAsString(e));
            }
            return studies;
        }

        /// <summary>
        /// Returns the registration's protocol number. A null registration is caught and logged,
        /// and the empty string is returned.
        /// </summary>
        public String getMainStudyName(OpenRegistration openReg)
        {
            String mainStudy = "";
            try
            {
                mainStudy = openReg.protocolNbr;
            }
            catch (Exception e)
            {
                zLogger?.logMessage(ZString.getStackTraceAsString(e));
            }
            return mainStudy;
        }

        /// <summary>
        /// Scans item OID keys, ignoring case, for those that contain "ID.&lt;id&gt;." or equal
        /// "ID.&lt;id&gt;". The item is recurring when any matching key holds more than one Item,
        /// or when two keys match. Example with id 123: keys ID.123.A and ID.123.B, each with one
        /// Item, bring count to 2, so the result is true. ID.1234 matches neither form.
        /// </summary>
        public Boolean isRecurringItem(String cdePublicId)
        {
            Boolean isRecurring = false;
            try
            {
                int count = 0;

                Dictionary<String, List<Item>>.KeyCollection itemOids = this._itemListMap.Keys;

                if (itemOids != null && itemOids.Count > 0)
                {
                    IEnumerator itemOidEnumerator = itemOids.GetEnumerator();
                    String oidTmp = "";

                    while (itemOidEnumerator.MoveNext())
                    {
                        oidTmp = (String)itemOidEnumerator.Current;
                        if (oidTmp.ToUpper().Contains("ID." + cdePublicId.ToUpper() + ".") || oidTmp.ToUpper().Equals("ID." + cdePublicId.ToUpper()))
                        {
                            if (this._itemListMap[oidTmp].Count > 1)
                            {
                                isRecurring = true;
                                break;
                            }
                            count++;
                        }

                        if (count > 1)
                        {
                            isRecurring = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ez)
            {
                zLogger?.logMessage("Exception in isRecurring: " + ZString.getStackTraceAsString(ez));
            }
            return isRecurring;
        }

        /// <summary>
        /// Compares purpose with the study, ignoring case. Returns null when there are no groups at
        /// all or when an exception is logged. Returns an empty list when groups exist but none
        /// match.
        /// </summary>
        public List<ItemGroup> getItemGroupsByStudy(string study)
        {
            List<ItemGroup> itemGroups = null;
            try
            {
                ICollection itemGrpCollection = this._itemGroups.Values;
                ItemGroup itemGroup = null;

                if (itemGrpCollection != null && itemGrpCollection.Count > 0)
                {
                    itemGroups = new List<ItemGroup>();
                    IEnumerator itemGroupEnum = itemGrpCollection.GetEnumerator();

                    while (itemGroupEnum.MoveNext())
                    {
                        itemGroup = (ItemGroup)itemGroupEnum.Current;
                        if (itemGroup != null && itemGroup.purpose != null && itemGroup.purpose.ToUpper().Equals(study.ToUpper()))
                        {
                            itemGroups.Add(itemGroup);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("getItemGroupsByStudy exception: " + ZString.getStackTraceAsString(e));
            }
            return itemGroups;
        }

        /// <summary>
        /// Narrows to the study's groups, then matches moduleName against either the group name or
        /// the group OID, ignoring case. Returns the first match, or null when nothing matches.
        /// </summary>
        public ItemGroup getItemGroupByModNameStudy(string moduleName, string study)
        {
            ItemGroup itemGroup = null;
            bool found = false;
            try
            {
                List<ItemGroup> itemGroups = getItemGroupsByStudy(study);
                if (itemGroups != null && itemGroups.Count > 0)
                {
                    for (int i = 0; i < itemGroups.Count; i++)
                    {
                        itemGroup = itemGroups[i];
                        if (itemGroup != null && (itemGroup.name.ToUpper().Equals(moduleName.ToUpper()) || itemGroup.oid.ToUpper().Equals(moduleName.ToUpper())))
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    itemGroup = null;
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getItemGroupByModNameStudy: " + ZString.getStackTraceAsString(e));
            }
            return itemGroup;
        }

        /// <summary>
        /// Returns the translated text of the first entry whose coded value matches, ignoring case.
        /// An unknown code list or no match gives the empty string.
        /// </summary>
        public String getTranslatedTextByCodeList(String codeListOid, String codedValue)
        {
            String value = "";
            try
            {
                List<CodeListItem> codeListItems = new List<CodeListItem>();
                String codedValTmp = "";
                CodeList codeList = this._codeLists[codeListOid];
                codeListItems = codeList.codeListItemList;

                for (int i = 0; i < codeListItems.Count; i++)
                {
                    codedValTmp = codeListItems[i].codedValue;
                    if (codedValTmp != null && codedValTmp.ToUpper().Equals(codedValue.ToUpper()))
                    {
                        value = codeListItems[i].translatedText;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getTranslatedTextByCodeList: " + ZString.getStackTraceAsString(e));
            }
            return value;
        }

        /// <summary>
        /// Removes a leading "IG." from the group id, then compares what remains with the group
        /// name, not its OID, trimmed and ignoring case. The group's purpose must also equal the
        /// study. For example, "IG.Demo" matches a group named "demo ". A null or blank group id
        /// returns null.
        /// </summary>
        public List<Item> getItemsByItemOidItemGroupStudy(string itemOid, string itemgroupId, string study)
        {
            List<Item> items = null;
            try
            {
                if (itemgroupId != null && itemgroupId.Trim().Length > 0)
                {
                    if (itemgroupId.StartsWith("IG."))
                    {
                        itemgroupId = itemgroupId.Substring(3);
                    }

                    List<Item> vecItemsByOID = this._itemListMap[itemOid];

                    if (vecItemsByOID == null)
                    {
                        throw new NullReferenceException();
                    }

                    Item itemTmp = null;
                    ItemGroup itemGroup = null;

                    items = new List<Item>();
                    for (int i = 0; i < vecItemsByOID.Count; i++)
                    {
                        itemTmp = vecItemsByOID[i];
                        if (itemTmp != null)
                        {
                            itemGroup = itemTmp.itemGroup;

                            if (itemGroup != null
                                && itemGroup.name != null && itemGroup.name.Trim().ToUpper().Equals(itemgroupId.Trim().ToUpper())
                                && itemGroup.purpose != null && itemGroup.purpose.ToUpper().Equals(study.ToUpper()))
                            {
                                items.Add(itemTmp);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getItemsByItemOidItemGroupStudy: " + ZString.getStackTraceAsString(e));
            }
            return items;
        }

        /// <summary>
        /// Walks every list in _itemListMap, so both ItemDef instances and per-group copies are
        /// checked. Each one whose group purpose matches the study is added.
        /// </summary>
        public List<Item> getItemsByStudy(string study)
        {
            List<Item> items = null;
            try
            {
                ICollection itemsValues = this._itemListMap.Values;

                if (itemsValues == null)
                {
                    throw new NullReferenceException();
                }

                Item itemTmp = null;
                List<Item> vecItems = null;
                ItemGroup itemGroup = null;

                items = new List<Item>();
                IEnumerator itemsEnumerator = itemsValues.GetEnumerator();

                while (itemsEnumerator.MoveNext())
                {
                    vecItems = (List<Item>)itemsEnumerator.Current;
                    if (vecItems != null && vecItems.Count > 0)
                    {
                        for (int i = 0; i < vecItems.Count; i++)
                        {

                            itemTmp = vecItems[i];
                            if (itemTmp != null)
                            {
                                itemGroup = itemTmp.itemGroup;

                                if (itemGroup != null
                                    && itemGroup.purpose != null && itemGroup.purpose.ToUpper().Equals(study.ToUpper()))
                                {
                                    items.Add(itemTmp);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getItemsByStudy: " + ZString.getStackTraceAsString(e));
            }
            return items;
        }

        /// <summary>
        /// Works like getItemsByItemOidItemGroupStudy but across all item OIDs. When
        /// ZString.StrIsEmpty reports the study as empty, the purpose filter is dropped and any
        /// non-null purpose qualifies.
        /// </summary>
        public List<Item> getItemsByItemGroupStudy(string itemgroupId, string study)
        {
            List<Item> items = null;
            try
            {
                if (itemgroupId != null && itemgroupId.Trim().Length > 0)
                {
                    if (itemgroupId.StartsWith("IG."))
                    {
                        itemgroupId = itemgroupId.Substring(3);
                    }

                    ICollection itemsValues = this._itemListMap.Values;

                    if (itemsValues == null)
                    {
                        throw new NullReferenceException();
                    }

                    Item itemTmp = null;
                    List<Item> vecItems = null;
                    ItemGroup itemGroup = null;

                    items = new List<Item>();
                    IEnumerator itemsEnumerator = itemsValues.GetEnumerator();

                    while (itemsEnumerator.MoveNext())
                    {
                        vecItems = (List<Item>)itemsEnumerator.Current;
                        if (vecItems != null && vecItems.Count > 0)
                        {
                            for (int i = 0; i < vecItems.Count; i++)
                            {

                                itemTmp = vecItems[i];
                                if (itemTmp != null)
                                {
                                    itemGroup = itemTmp.itemGroup;

                                    if (itemGroup != null
                                        && itemGroup.name != null && itemGroup.name.Trim().ToUpper().Equals(itemgroupId.Trim().ToUpper())
                                        && itemGroup.purpose != null)
                                    {
                                        if (!ZString.StrIsEmpty(study))
                                        {
                                            if (itemGroup.purpose.ToUpper().Equals(study.ToUpper()))
                                            {
                                                items.Add(itemTmp);
                                            }
                                        }
                                        else
                                        {
                                            items.Add(itemTmp);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getItemsByItemGroupStudy: " + ZString.getStackTraceAsString(e));
            }
            return items;
        }

        /// <summary>
        /// Returns the same value as getStudyByItemGroup for the given group OID.
        /// </summary>
        public String getStudyByItemItemGroup(String itemOid, String itemGroupOid)
        {
            String study = "";
            try
            {
                if (this._itemGroups[itemGroupOid] != null)
                {
                    study = this._itemGroups[itemGroupOid].purpose;
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getStudyByItemItemGroup: " + ZString.getStackTraceAsString(e));
            }
            return study;
        }

        /// <summary>
        /// Has no try block, so an unknown item OID throws KeyNotFoundException to the caller.
        /// itemgroupId must be non-null, because the prefix is removed before the null check. A
        /// blank group id gives an empty list.
        /// </summary>
        public List<Item> getItemByMNameQId(String itemgroupId, String itemOid)
        {

            if (itemgroupId.StartsWith("IG."))
            {
                itemgroupId = itemgroupId.Substring(3);
            }

            List<Item> vecItemsByOID = this._itemListMap[itemOid];
            List<Item> vecItemsByGroup = new List<Item>();
            if (vecItemsByOID == null)
            {
                throw new NullReferenceException();
            }

            if (itemgroupId != null && itemgroupId.Trim().Length > 0)
            {
                for (int i = 0; i < vecItemsByOID.Count; i++)
                {
                    Item itemTmp = vecItemsByOID[i];

                    if (itemTmp.itemGroup != null && itemTmp.itemGroup.name != null
                        && itemTmp.itemGroup.name.Trim().ToUpper().Equals(itemgroupId.Trim().ToUpper()))
                    {
                        vecItemsByGroup.Add(itemTmp);
                    }
                }
            }
            return vecItemsByGroup;
        }

        /// <summary>
        /// Uses the same case-insensitive match as getTranslatedTextByCodeList but returns the
        /// entry itself, or null when there is no match or an error is logged.
        /// </summary>
        public CodeListItem getCodeListItemByCodedValue(String codeListOid, String codedValue)
        {
            String codedValTmp = "";
            CodeListItem codeListBco = null;
            try
            {
                CodeList codeList = this._codeLists[codeListOid];

                List<CodeListItem> codeListItems = codeList.codeListItemList;

                if (codeListItems != null)
                {
                    for (int i = 0; i < codeListItems.Count; i++)
                    {
                        codedValTmp = codeListItems[i].codedValue;
                        if (codedValTmp != null && codedValTmp.ToUpper().Equals(codedValue.ToUpper()))
                        {
                            codeListBco = codeListItems[i];
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getCodeListItemByCodedValue: " + ZString.getStackTraceAsString(e));
            }
            return codeListBco;
        }

        /// <summary>
        /// Uses the first Item found for the group and item, then scans every code list attached to
        /// it. The break leaves only the inner loop, so a match in a later code list overwrites an
        /// earlier one. When no Item is found, indexing the empty list throws, the error is logged,
        /// and the empty string is returned.
        /// </summary>
        public String getTranslatedTextByItemNCodedValue(String itemgroupOid, String itemOid, String codedValue)
        {
            String value = "";
            try
            {
                
                Item item = this.getItemByMNameQId(itemgroupOid, itemOid)[0];
                ICollection<CodeList> codeListBcos = item.getCodeListMap().Values;

                if (codeListBcos != null && codeListBcos.Count > 0)
                {
                    List<CodeListItem> codeListItems = new List<CodeListItem>();
                    String codedValTmp = "";

                    IEnumerator<CodeList> codeListEnumerator = codeListBcos.GetEnumerator();
                    while (codeListEnumerator.MoveNext())
                    {
                        CodeList codeListBco = codeListEnumerator.Current;
                        codeListItems = codeListBco.codeListItemList;

                        for (int i = 0; i < codeListItems.Count; i++)
                        {
                            codedValTmp = codeListItems[i].codedValue;
                            if (codedValTmp != null && codedValTmp.ToUpper().Equals(codedValue.ToUpper()))
                            {
                                value = codeListItems[i].translatedText;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                zLogger?.logMessage("Exception in getTranslatedTextByItemNCodedValue: " + ZString.getStackTraceAsString(e));
            }
            return value;
        }

        /// <summary>
        /// A null study disables the purpose filter, so all mandatory groups are returned.
        /// </summary>
        public List<ItemGroup> getPreRequisiteItemGroups()
        {
            return getPreRequisiteItemGroupsByStudy(null);
        }

        /// <summary>
        /// Keeps groups whose mandatory value, set from a form's ItemGroupRef during load, equals
        /// "Yes" exactly. Equals is called on mandatory, so every group needs a non-null value
        /// there, including groups that no form references.
        /// </summary>
        public List<ItemGroup> getPreRequisiteItemGroupsByStudy(string studyName)
        {
            List<ItemGroup> itemGroups = new List<ItemGroup>();
            foreach (ItemGroup itemGroup in this._itemGroups.Values)
            {
                if (itemGroup.mandatory.Equals("Yes")
                    && (studyName == null || (itemGroup.purpose != null && itemGroup.purpose.ToUpper().Equals(studyName.ToUpper()))))
                {
                    itemGroups.Add(itemGroup);
                }
            }
            return itemGroups;
        }

        public List<Item> getPreRequisiteItems()
        {
            return getPreRequisiteItemsByStudy(null);
        }

        /// <summary>
        /// Within each mandatory group, keeps the Items whose own mandatory value from the ItemRef
        /// is "Yes". An item referenced by several such groups appears once for each group.
        /// </summary>
        public List<Item> getPreRequisiteItemsByStudy(string studyName)
        {
            List<Item> itemsList = new List<Item>();
            foreach (ItemGroup itemGroup in getPreRequisiteItemGroupsByStudy(studyName))
            {
                foreach (List<Item> items in itemGroup.getItemListMap().Values)
                {
                    foreach (Item item in items)
                    {
                        if (item.mandatory.Equals("Yes"))
                        {
                            itemsList.Add(item);
                        }
                    }
                }
            }
            return itemsList;
        }
    }
}
