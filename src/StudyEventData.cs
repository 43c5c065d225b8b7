/*
 * Links one study event occurrence into the object tree between its SubjectData and its FormData
 * map, keyed by form OID. getValue reads the event OID and metadata, then takes parent and child
 * from the caller or builds them, passing this so the built object attaches to it instead of
 * building another StudyEventData.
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
    public class StudyEventData : EventBase
    {

        public String oid = "";
        public SubjectData subjectData;
        public Dictionary<String, FormData> formDataMap = new Dictionary<String, FormData>();
        public StudyEvent metaData;


        public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, String keyValue, object parent, object child) {

            StringReader stringReader = new StringReader(validODM);
            XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            XPathNavigator nav = xPathDocument.CreateNavigator();
            XPathNodeIterator xNodeIter;
            xNodeIter = nav.Select("ODM/ClinicalData/SubjectData/StudyEventData"); 
            // Every StudyEventData in the document matches, so with several the last one's OID and
            // metadata are kept.
            while (xNodeIter != null && xNodeIter.MoveNext())
            {
                this.oid = xNodeIter.Current.GetAttribute("StudyEventOID", String.Empty);
                this.metaData = clinicalDataUtil.getMetaDataUtil().getStudyEvent(oid);
            }

            this.zLogger = clinicalDataUtil.zLogger;

            this.subjectData = (SubjectData)parent;
            bool bIsEmpty = this.subjectData == null;
            if (bIsEmpty)
            {
                this.subjectData = new SubjectData();
                // oid is already set here, which SubjectData.getValue needs because it files this
                // event under studyEventData.oid.
                this.subjectData.getValue(clinicalDataUtil, validODM, null, null, this);
            }

            // A SubjectData built just above has already added this event, so the check keeps
            // Dictionary.Add from throwing on a duplicate key; an existing entry under the same
            // OID is kept.
            bool exists = this.subjectData.studyEventDataMap.ContainsKey(this.oid);
            if (!exists){
                this.subjectData.studyEventDataMap.Add(oid, this);
            }

            FormData formData = (FormData)child;
            bIsEmpty = formData == null;
            if (bIsEmpty){
                formData = new FormData();
                formData.getValue(clinicalDataUtil, validODM, null, this, null);
            }
            // A FormData built here gets this as parent and does not add itself, so it is
            // registered in formDataMap only at this point.
            exists = this.formDataMap.ContainsKey(formData.oid);
            if (!exists){
                this.formDataMap.Add(formData.oid, formData);
            }

            return this;
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("StudyEventData");
            sb.AppendLine("                    oid = " + this.oid);

            return sb.ToString();
        }
    }
}
