/*
 * Reads ItemGroupData elements out of an ODM XML string and groups them by ItemGroupOID, creating
 * one ItemGroupData object per element. Each object is linked to its item group metadata from
 * clinicalDataUtil, to a FormData, and to its own item data map built by ItemData.getItemData.
 * When no FormData parent is passed, one is created and its getValue is called with the new, still
 * empty map as child. In every case the finished map is stored on that FormData and also returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	public class ItemGroupData : EventBase 
	{
		/// <summary>
		/// oid, itemGroupRepeatKey and transactionType are copied from the element's attributes.
		/// Each is "" when its attribute is absent, because XPathNavigator.GetAttribute returns
		/// String.Empty in that case.
		/// </summary>
		public string oid					= "";
		public string itemGroupRepeatKey	= "";
		public string transactionType		= "";
		public Dictionary<string, List<ItemData>> itemDataMap = new Dictionary<string, List<ItemData>>();

		public FormData formData;
		public ItemGroup metaData;

		public override object getValue( ClinicalDataUtil clinicalDataUtil, string validODM, string keyValue, object parent, object child )
		{
			Dictionary<string, List<ItemGroupData>>	itemGroupDataMap = new Dictionary<string, List<ItemGroupData>>();

			StringReader stringReader =  new StringReader(validODM);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// DTD processing is set to ignore and the resolver is null, so a DOCTYPE in validODM
			// is skipped and no external entity is loaded during parsing.
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			readerSettings.XmlResolver = null;
			XPathDocument xpathDoc = new XPathDocument(XmlReader.Create(stringReader, readerSettings));
			XPathNavigator navigator = xpathDoc.CreateNavigator();
			string xpathItemGroupDataSelect = "ODM/ClinicalData/SubjectData/StudyEventData/FormData/ItemGroupData";

            // A non-empty keyValue narrows the selection to groups whose ItemGroupOID equals it.
            // The path starts at the document root, so groups under every form in validODM are
            // selected, not only those of the parent form.
            if (!ZString.isEmpty(keyValue))
            {
                xpathItemGroupDataSelect += "[@ItemGroupOID = " +
                    ClinicalDataUtil.GenerateConcatForXPath(keyValue) + "]";
            }
			XPathNodeIterator itemGroupDataIter = navigator.Select(xpathItemGroupDataSelect);
			List<ItemGroupData> itemGroupDataList;
			// A non-null parent that is not a FormData throws InvalidCastException here.
			formData = (FormData) parent;
			if (formData == null)
			{
				formData = new FormData();
				formData.getValue(clinicalDataUtil, validODM, null, null, itemGroupDataMap);
			}

			while (  itemGroupDataIter != null 
				  && itemGroupDataIter.MoveNext())
			{
				ItemGroupData itemGroupData = new ItemGroupData();
				ItemData itemData = new ItemData();

				itemGroupData.oid = itemGroupDataIter.Current.GetAttribute("ItemGroupOID", String.Empty);
				itemGroupData.itemGroupRepeatKey = itemGroupDataIter.Current.GetAttribute("ItemGroupRepeatKey", String.Empty);
				itemGroupData.transactionType = itemGroupDataIter.Current.GetAttribute("TransactionType", String.Empty);
				itemGroupData.metaData = clinicalDataUtil.getMetaDataUtil().getItemGroup(itemGroupData.oid);
				itemGroupData.zLogger = clinicalDataUtil.zLogger;
				itemGroupData.formData = formData;
				itemGroupData.itemDataMap = itemData.getItemData( clinicalDataUtil, validODM, itemGroupData );
				// Repeated groups share one list in document order. For example, elements IG1
				// (repeat key 1), IG2 and IG1 (repeat key 2) yield IG1 mapped to two entries and
				// IG2 mapped to one.
				if (itemGroupDataMap.ContainsKey(itemGroupData.oid))
				{
					itemGroupDataList = itemGroupDataMap[itemGroupData.oid];
				} 
				else
				{
					itemGroupDataList = new List<ItemGroupData>();
					itemGroupDataMap.Add(itemGroupData.oid, itemGroupDataList);
				}
				itemGroupDataList.Add(itemGroupData);
			}

			formData.itemGroupDataMap = itemGroupDataMap;
			return itemGroupDataMap;
		}

        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();

            ret.AppendLine("ItemGroup Data");
            ret.AppendLine("                      oid = " + this.oid);
            ret.AppendLine("       itemGroupRepeatKey = " + this.itemGroupRepeatKey);
            ret.AppendLine("          transactionType = " + this.transactionType);
            ret.AppendLine();
            if (metaData != null)
            {
                ret.AppendLine("   " + this.metaData.ToString());
            }
            foreach (KeyValuePair<string, List<ItemData>> kvp in this.itemDataMap)
            {
                foreach (ItemData itemData in kvp.Value)
                {
                    ret.AppendLine("   " + itemData.ToString() );    
                }
            }
            return ret.ToString();
        }
	}

}
