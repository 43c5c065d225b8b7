/*
 * Holds one subject's key, site, investigator, audit record and a map of StudyEventData by event
 * OID, tied to its ClinicalData for study and metadata version. getValue reads the subject from an
 * ODM string, gets or builds its ClinicalData parent and StudyEventData child, then resolves the
 * investigator and site references through ClinicalDataUtil. ClinicalData must be in place before
 * study and metaDataVersion are copied, so those copies follow the parent step.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using com.Jalvato.ZALVAFEN.zdk.app;


namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class SubjectData : NHCommon
    {
        
        private String _subjectKey;
        public String subjectKey
        {
            get { return this._subjectKey; }
            set { this._subjectKey = value; }
        }
        private Location _site;
        public Location site
        {
            get { return _site; }
            set { _site = value; }
        }
        private User _investigator;
        public User investigator
        {
            get { return _investigator; }
            set { _investigator = value; }
        }
        public ClinicalData clinicalData;
        public AuditRecord auditRecord = new AuditRecord();
        public Dictionary<String, StudyEventData> studyEventDataMap = new Dictionary<String, StudyEventData>();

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

        /// <summary>
        /// A non-empty keyValue selects the subject with that SubjectKey; otherwise every subject
        /// matches and the last key in document order is kept. parent is cast to ClinicalData and
        /// child to StudyEventData. Returns this.
        /// </summary>
        public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, String keyValue, object parent, object child)
        {
            
            String refOIDValue = null;
            StringReader stringReader = new StringReader(validODM);
            XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            String expString = "ODM/ClinicalData/SubjectData";
            XPathNavigator nav = xPathDocument.CreateNavigator();

            XPathNodeIterator xNodeIter;

            bool bIsEmpty = ZString.isEmpty(keyValue);
            if (!bIsEmpty)
            {
                expString = expString + "[" + "@SubjectKey = " +  ClinicalDataUtil.GenerateConcatForXPath(keyValue) + "]";
            }

            xNodeIter = nav.Select(expString);
            while (xNodeIter != null && xNodeIter.MoveNext()){
                this.subjectKey = xNodeIter.Current.GetAttribute("SubjectKey", String.Empty);
            }

            this.zLogger = clinicalDataUtil.zLogger;

            this.clinicalData = (ClinicalData)parent;
            bIsEmpty = this.clinicalData == null;
            if (bIsEmpty){

                this.clinicalData = new ClinicalData();
                this.clinicalData.getValue(clinicalDataUtil, validODM, null, null, this);
            }

            // Assigned once from clinicalData; changing clinicalData's study or metaDataVersion
            // later does not update these fields.
            this._study = this.clinicalData.study;
            this._metaDataVersion = this.clinicalData.metaDataVersion;


            StudyEventData studyEventData = (StudyEventData)child;
            bIsEmpty = studyEventData == null;
            if (bIsEmpty)
            {
                studyEventData = new StudyEventData();
                // A StudyEventData built here gets this as parent and adds itself to
                // studyEventDataMap, so the ContainsKey check below stops a second Add of the same
                // OID from throwing.
                studyEventData.getValue(clinicalDataUtil, validODM, null, this, null);
            }

            if (!this.studyEventDataMap.ContainsKey(studyEventData.oid))
            {
                this.studyEventDataMap.Add(studyEventData.oid, studyEventData);
            }

            // Takes the first entry of clinicalDataUtil.auditRecord, which therefore needs at
            // least one element; the entry is not matched to this subject.
            this.auditRecord = clinicalDataUtil.auditRecord[0];
             
            // These paths carry no SubjectKey filter, so with several subjects the InvestigatorRef
            // and SiteRef of the last one in the document are used.
            xNodeIter = nav.Select("ODM/ClinicalData/SubjectData/InvestigatorRef");
            while (xNodeIter != null && xNodeIter.MoveNext()){
                refOIDValue = xNodeIter.Current.GetAttribute("UserOID", String.Empty);
            }

            bIsEmpty = ZString.isEmpty(refOIDValue);
            if (!bIsEmpty){
                this.investigator = clinicalDataUtil.getUser(refOIDValue);
            }
            else{
                // When ZString.isEmpty reports no usable UserOID, a new User stands in so
                // investigator is not left null.
                this.investigator = new User();
            }

            // Reset so that a UserOID found above is not taken as a site OID when there is no
            // SiteRef.
            refOIDValue = null;
            xNodeIter = nav.Select("ODM/ClinicalData/SubjectData/SiteRef");
            while (xNodeIter != null && xNodeIter.MoveNext())
            {

                refOIDValue = xNodeIter.Current.GetAttribute("LocationOID", String.Empty);
            }

            bIsEmpty = ZString.isEmpty(refOIDValue);
            if (!bIsEmpty){
                this.site = clinicalDataUtil.getLocation(refOIDValue);
            }
            else{
                this.site = new Location();
            }

            nav = null;

            return this;
        }
        
        /// <summary>
        /// Concatenating a null study, site or investigator prints nothing after the equals sign;
        /// site.oid and investigator.oid are printed only when those objects are set.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("subjectData");
          
            bool bIsNull = this.site == null;
            if (!bIsNull)
                sb.AppendLine("               site.oid  = " + this.site.oid);

            bIsNull = this.investigator == null;
            if (!bIsNull)
            sb.AppendLine("       investigator.oid  = " + this.investigator.oid);

            sb.AppendLine("             subjectKey  = " + this.subjectKey);
            sb.AppendLine("             study  = " + this.study);
            sb.AppendLine("             location  = " + this.site);
            sb.AppendLine("             user = " + this.investigator);
            sb.AppendLine("             metadataversion = " + this.metaDataVersion);

            bIsNull = this.auditRecord == null;
            if (!bIsNull)
                sb.AppendLine(this.auditRecord.ToString());

            bIsNull = this.studyEventDataMap == null;
            if (!bIsNull)
            {
                foreach (KeyValuePair<String, StudyEventData> entry in this.studyEventDataMap)
                {
                    sb.AppendLine("  studyEventDataMap.oid = " + entry.Value.oid);

                }
            }

            return sb.ToString();
        }

    }
}
