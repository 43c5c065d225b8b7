/*
 * Loads one form's data from an ODM string and wires it into the object tree: form metadata,
 * parent StudyEventData, a map of ItemGroupData lists keyed by group OID, header values picked out
 * of those items, and override approvals with their items. getValue takes parent and child links
 * from the caller; when either is null it builds that side itself, passing this so the other
 * object attaches to it instead of parsing a second FormData. setHeaderData must run after the
 * group map is filled, since it scans every ItemData in it.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.zdk;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using System.Text;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class FormData : EventBase
    {
        public string oid = "";
        public StudyEventData studyEventData;
        public Dictionary<String, List<ItemGroupData>> itemGroupDataMap = new Dictionary<String, List<ItemGroupData>>();
        public HeaderData headerData = new HeaderData();
        public Form metaData;
        public String transactionType = "";
        public List<OverrideApproval> overrideApprovalList = new List<OverrideApproval>();
        /// <summary>
        /// A non-empty keyValue limits the search to FormData with that FormOID. parent must be a
        /// StudyEventData or null and child a Dictionary&lt;String, List&lt;ItemGroupData&gt;&gt;
        /// or null, or the casts throw. Returns this.
        /// </summary>
        public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, String keyValue, object parent, object child)
        {
            string searchGroupName_OverrideApprovals = "";
            StringReader stringReader = new StringReader(validODM);
            XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            MetaDataUtil metaDataUtil = clinicalDataUtil.getMetaDataUtil();
            XPathNavigator nav = xPathDocument.CreateNavigator();
            String expString = "ODM/ClinicalData/SubjectData/StudyEventData/FormData";

            bool bIsEmpty = ZString.isEmpty(keyValue);
            if (!bIsEmpty)
            {
                expString += "[@FormOID = " + ClinicalDataUtil.GenerateConcatForXPath(keyValue) + "]";
            }

            XPathNodeIterator xNodeIter = nav.Select(expString);
            // When several FormData elements match, each pass overwrites oid and transactionType,
            // so the last one in document order wins; with no match both keep their previous
            // values.
            foreach (XPathNavigator xNavTemp in xNodeIter)
            {
                this.oid = xNavTemp.GetAttribute("FormOID", String.Empty);
                this.transactionType = xNavTemp.GetAttribute("TransactionType", String.Empty);
            }

            // oid must be set before the StudyEventData step below, because
            // StudyEventData.getValue files this object in its formDataMap under formData.oid.
            this.metaData = clinicalDataUtil.getMetaDataUtil().getForm(oid);

            this.zLogger = clinicalDataUtil.zLogger;

            this.studyEventData =(StudyEventData) parent;
            bIsEmpty = this.studyEventData == null;
            if (bIsEmpty){
                this.studyEventData = new StudyEventData();
                // Passing this as child makes the new StudyEventData register this object rather
                // than build another FormData.
                this.studyEventData.getValue(clinicalDataUtil, validODM, null, null, this);
            }

            this.itemGroupDataMap = (Dictionary<String, List<ItemGroupData>>) child;
            bIsEmpty = itemGroupDataMap == null;
            if (bIsEmpty){
                ItemGroupData itemGroupData = new ItemGroupData();
                // ItemGroupData.getValue receives this as parent and its result is cast to the
                // group map; setHeaderData below enumerates this map, so a null result would throw
                // there.
                itemGroupDataMap = (Dictionary<String, List<ItemGroupData>>) itemGroupData.getValue(clinicalDataUtil, validODM, null, this , null);
            }
          

            setHeaderData(metaDataUtil);

            // The same filter as the form search is reused, so without a keyValue, approvals under
            // every FormData in the document are collected here. They are appended to
            // overrideApprovalList, which is not cleared first.
            xNodeIter = nav.Select(expString + "/OverrideApproval");
            while (xNodeIter != null && xNodeIter.MoveNext()){
                
                OverrideApproval overrideApproval = new OverrideApproval();
                overrideApproval.zLogger = zLogger;

                overrideApproval.reviewerId = GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "ReviewerId");
                overrideApproval.requesterId = GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "RequesterId");
                overrideApproval.overrideStatus = GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "OverrideStatus");
                overrideApproval.overrideCode = GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "OverrideCode");
                overrideApproval.reviewComments = GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "ReviewComments");
                overrideApproval.statusDate = ZString.convertDateTime(GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "StatusDate"));
                overrideApproval.requestDate = ZString.convertDateTime(GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "RequestDate"));
                overrideApproval.failureMessage = GetExtendedValue(searchGroupName_OverrideApprovals, xNodeIter.Current, "FailureMessage");
                // This back link lets OverrideApproval.odm and subjectData walk up through this
                // form's studyEventData, which is already set at this point.
                overrideApproval.formData = this;
                this.overrideApprovalList.Add(overrideApproval);

                // Relative to the current OverrideApproval node, so only that approval's
                // OverrideItem elements are attached to it.
                XPathNodeIterator overrideItemIter = xNodeIter.Current.Select("OverrideItems/OverrideItem");
                while (overrideItemIter != null && overrideItemIter.MoveNext()){
                    OverrideItem overrideItem = new OverrideItem();
                    overrideItem.overrideApproval = overrideApproval;
                    overrideItem.itemGroupOID = overrideItemIter.Current.GetAttribute("ItemGroupOID", String.Empty);
                    overrideItem.itemOID = overrideItemIter.Current.GetAttribute("ItemOID", String.Empty);
                    overrideApproval.overrideItems.Add(overrideItem);
                }
            }

            return this;
        }

        /// <summary>
        /// Fills headerData by comparing each ItemData OID in itemGroupDataMap with the item OIDs
        /// named by the header metadata. Branches are checked in the order DOB, initial, SSN,
        /// treating physician, treating site, so an OID listed for two header fields fills only the
        /// first. If the same OID occurs in several groups or repeats, the value visited last wins:
        /// DOB items with values A then B leave DOB as B.
        /// </summary>
        public void setHeaderData(MetaDataUtil metaDataUtil) {

            this.headerData.metaData = metaDataUtil.getHeader();

            foreach (KeyValuePair<String, List<ItemGroupData>> entry in this.itemGroupDataMap) {
            
                foreach (ItemGroupData itemGroupData in entry.Value) {

                    foreach (KeyValuePair<String, List<ItemData>> itemEntry in itemGroupData.itemDataMap) {

                        foreach (ItemData itemData in itemEntry.Value) {

                            if (metaDataUtil.getHeader().DOBItem.oid == itemData.oid) {
                                this.headerData.DOB = itemData.value;
                            } else if (metaDataUtil.getHeader().initialItem.oid == itemData.oid) {
                                this.headerData.initial = itemData.value;
                            } else if (metaDataUtil.getHeader().SSNItem.oid == itemData.oid) {
                                this.headerData.SSN = itemData.value;
                            } else if (metaDataUtil.getHeader().treatingDrItem.oid == itemData.oid) {
                                this.headerData.treatingPhysician = itemData.value;
                            } else if (metaDataUtil.getHeader().treatingSiteItem.oid == itemData.oid) {
                                this.headerData.treatingSite = itemData.value;
                            }
                        }
                    }
                }
            }
        }

        public override string ToString(){
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Form Data");
            sb.AppendLine("                      oid = " + this.oid);

            foreach (OverrideApproval overrideApproval in this.overrideApprovalList)
            {
                sb.AppendLine("     overrideApprovalList : " + overrideApproval.ToString());
            }
            sb.AppendLine();
            return sb.ToString();
        }
    }
}
