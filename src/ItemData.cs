/*
 * Represents one ItemData element (item OID and value) linked to its ItemGroupData and, through
 * it, to the form, study event, subject, study and metadata version. getItemData parses the items
 * of one group repeat into a map from item OID to a list of ItemData; getValue instead merges the
 * already parsed item maps of every group in the parent group's form. The context properties form,
 * formTransactionType, igTransactionType, itemGroup and itemGroupRepeatKey read through
 * itemGroupData on each call and refuse to be set.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using com.Jalvato.ZALVAFEN.zdk.app;
using System.Text;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class ItemData : NHCommon
    {
        public String oid = "";
        private String _value = "";
        public String value
        {
            get { return _value; }
            set { _value = value; }
        }
        private ItemGroupData _itemGroupData;
        public ItemGroupData itemGroupData
        {
            get { return _itemGroupData; }
            set { _itemGroupData = value; }
        }

        private Item metaData;
     
        public Item item
        {
            get { return this.metaData; }
            set { this.metaData = value; }
        }

        private Form _form;
        /// <summary>
        /// Reads the form metadata through itemGroupData.formData on each call rather than from
        /// _form, so itemGroupData and its formData must be set or the getter throws
        /// NullReferenceException.
        /// </summary>
        public Form form
        {
            get 
            { 
                return this.itemGroupData.formData.metaData; 
            }
            // Each context setter logs through notifyLog before throwing, so a rejected assignment
            // leaves a log entry as well as the exception.
            set 
            { 
                notifyLog("Cannot set form property in this context." ); 
                throw new System.Exception("Property Setter Error (ItemData): Cannot set form property in this context." );
            }
        }

        private String _formTransactionType;
        public String formTransactionType
        {
            get 
            {
                return this.itemGroupData.formData.transactionType; 
            }
            set 
            { 
                notifyLog("Cannot set formTransactionType property in this context.");
                throw new System.Exception("Property Setter Error (ItemData): Cannot set formTransactionType property in this context.");
            }
        }

        public String igTransactionType
        {
            get
            {
                return this.itemGroupData.transactionType;
            }
            set
            {
                notifyLog("Cannot set igTransactionType property in this context.");
                throw new System.Exception("Property Setter Error (ItemData): Cannot set igTransactionType property in this context.");
            }
        }

        public ItemGroup itemGroup
        {
            get { return this.itemGroupData.metaData; }


            set { notifyLog("Cannot set itemGroup property in this context."); throw new System.Exception("Property Setter Error (ItemData): Cannot set itemGroup property in this context."); }
        }

        public String itemGroupRepeatKey
        {
            get { return this.itemGroupData.itemGroupRepeatKey; }

            set { notifyLog("Cannot set itemGroupRepeatKey property in this context."); throw new System.Exception("Property Setter Error (ItemData): Cannot set itemGroupRepeatKey property in this context."); }
        }

        private MetaDataVersion _metaDataVersion;
        public MetaDataVersion metaDataVersion
        {
            get { return _metaDataVersion; }

            set { _metaDataVersion = value; }
        }
        private Study _study;
        public Study study
        {
            get { return _study; }

            set { _study = value; }
        }
        private StudyEvent _studyEvent;
        public StudyEvent studyEvent
        {
            get { return _studyEvent; }

            set { _studyEvent = value; }
        }
        private SubjectData _subjectData;
        public SubjectData subjectData
        {
            get { return _subjectData; }

            set { _subjectData = value; }
        }

        /// <summary>
        /// Read-only; needs subjectData set, which getItemData copies from the group's form chain.
        /// </summary>
        public String subjectKey
        {
            get { return this.subjectData.subjectKey;  }
        }

     
        
        /// <summary>
        /// The XPath matches ItemGroupData by both ItemGroupOID and ItemGroupRepeatKey under any
        /// subject, event and form in the document, keeping items of one repeat apart from other
        /// repeats. igData must already carry formData with studyEventData, subjectData and
        /// clinicalData filled in, since each new ItemData copies references from that chain.
        /// </summary>
        public Dictionary<String, List<ItemData>> getItemData(ClinicalDataUtil clinicalDataUtil, string validODM, ItemGroupData igData)
        {
            
            Dictionary<String, List<ItemData>> itemDatas = new Dictionary<String, List<ItemData>>();
            List<ItemData> itemDataMatchesList = new List<ItemData>();
            StringReader stringReader = new StringReader(validODM);
            XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            XPathNavigator nav = xPathDocument.CreateNavigator();
            MetaDataUtil metaDataUtil = clinicalDataUtil.getMetaDataUtil();
            string expString = "ODM/ClinicalData/SubjectData/StudyEventData/FormData/ItemGroupData[@ItemGroupOID =" +  ClinicalDataUtil.GenerateConcatForXPath(igData.oid) +
                    " and @ItemGroupRepeatKey = " +ClinicalDataUtil.GenerateConcatForXPath(igData.itemGroupRepeatKey)    +  "]/ItemData";

            XPathNodeIterator xNodeIter = nav.Select(expString);
            while (xNodeIter != null && xNodeIter.MoveNext()){
                ItemData itemData = new ItemData();
                itemData.zLogger = clinicalDataUtil.zLogger;
                itemData.oid = xNodeIter.Current.GetAttribute("ItemOID", String.Empty);
                itemData.value = xNodeIter.Current.GetAttribute("Value", String.Empty);
                // Takes the first metadata item the lookup returns for this group and item OID;
                // indexing [0] needs at least one match.
                itemData.item = metaDataUtil.getItemsByGroupOidAndItemID(igData.oid, itemData.oid)[0];
                itemData.itemGroupData = igData;
                // _form is stored here, though the form getter reads the same metadata through
                // itemGroupData instead.
                itemData._form = igData.formData.metaData;
                itemData._metaDataVersion = igData.formData.studyEventData.subjectData.clinicalData.metaDataVersion;
                itemData._study = igData.formData.studyEventData.subjectData.clinicalData.study;
                itemData._studyEvent = igData.formData.studyEventData.metaData;
                itemData._subjectData = igData.formData.studyEventData.subjectData;

                // Items are grouped by ItemOID in document order: for ItemData A=1, B=2, A=3 the
                // map becomes {A: [1, 3], B: [2]}.
                bool bIsEmpty = !itemDatas.ContainsKey(itemData.oid);
                if (!bIsEmpty){
                    itemDataMatchesList = itemDatas[itemData.oid];
                }
                else{
                    itemDataMatchesList = new List<ItemData>();
                    itemDatas.Add(itemData.oid, itemDataMatchesList);
                }
                itemDataMatchesList.Add(itemData);
            }

            return itemDatas;
        }

        /// <summary>
        /// Returns a merged Dictionary&lt;String, List&lt;ItemData&gt;&gt; for the whole form that
        /// owns the parent group, not just the parent group; keyValue and child are ignored. parent
        /// must be an ItemGroupData or null; when null, a new ItemGroupData is created and parsed,
        /// and its formData must then be reachable for the loop below.
        /// </summary>
        public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, string keyValue, object parent, object child)
        {
            Dictionary<String, List<ItemData>> itemDatas = new Dictionary<String, List<ItemData>>();
            Dictionary<String, List<ItemGroupData>> itemGroupDataMap = new Dictionary<String, List<ItemGroupData>>();

            StringReader stringReader = new StringReader(validODM);
            XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            XPathNavigator nav = xPathDocument.CreateNavigator();
            
            this.itemGroupData = (ItemGroupData)parent;
           
            bool bIsEmpty = this.itemGroupData == null;
            if (bIsEmpty)
            {
                this.itemGroupData = new ItemGroupData();
                itemGroupDataMap = (Dictionary<String, List<ItemGroupData>>)itemGroupData.getValue(clinicalDataUtil, validODM, null, null, null);
            }

            foreach (KeyValuePair<String, List<ItemGroupData>> entry in this.itemGroupData.formData.itemGroupDataMap)  {
                
                foreach (ItemGroupData itemGroupData in entry.Value){
                

                    foreach (KeyValuePair<String, List<ItemData>> itemEntry in itemGroupData.itemDataMap)  {
                        bIsEmpty = !itemDatas.ContainsKey(itemEntry.Key);
                        if (!bIsEmpty){
                            List<ItemData> itemDataMatchesList = itemEntry.Value;
                            List<ItemData> itemDataList = itemDatas[itemEntry.Key];
                            itemDataList.AddRange(itemDataMatchesList);
                        }
                        else{
                           
                            // A copy is stored so that later AddRange calls extend the merged list
                            // and not the first group's own list. Example: group 1 has A:[x],
                            // group 2 has A:[y]; the result holds A:[x, y] while group 1 still
                            // holds A:[x].
                            itemDatas.Add(itemEntry.Key, new List<ItemData>(itemEntry.Value));
                        }
                        
                    }
                }
            }

            return itemDatas;

        }
        /// <summary>
        /// metaData is the item definition also exposed as item; it is printed only when set.
        /// </summary>
        public override string ToString(){
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Item Data");
            sb.AppendLine("                      oid = " + this.oid);
            sb.AppendLine("                    value = " + this.value);
            if (this.metaData != null)
            {
                sb.AppendLine("                 metaData : " + this.metaData.ToString());
            }
            return sb.ToString();
        }
    }
}
