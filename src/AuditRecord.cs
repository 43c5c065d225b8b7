/*
 * Holds one audit entry (user, location, time stamp, source id) and parses every AuditRecord
 * element found under any SubjectData in an ODM string into a list of new instances. User and
 * location are not read inline: each entry's UserRef and LocationRef OIDs are resolved through
 * ClinicalDataUtil.getUser and getLocation, so those lookups must be ready before getValue runs.
 * ToString gives a fixed-width text dump.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.Jalvato.ZALVAFEN.zdk.app;
using System.Text;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class AuditRecord : EventBase
    {
        private User _person = new User();
        public User person
        {
            get { return _person; }
            set { _person = value; }
        }
        private Location _location = new Location("");
        public Location location
        {
            get { return _location; }
            set { _location = value; }
        }
        private String _dateTimeStamp = "";
        public String dateTimeStamp
        {
            get { return _dateTimeStamp; }
            set { _dateTimeStamp = value; }
        }

        private String _sourceId = "";
        public String sourceId
        {
            get { return _sourceId; }
            set { _sourceId = value; }
        }

        /// <summary>
        /// Returns a List&lt;AuditRecord&gt; boxed as object, not this instance; keyValue, parent
        /// and child are ignored. The path has no subject filter, so records from every SubjectData
        /// in the document land in one list in document order, and an ODM string with no match
        /// yields an empty list.
        /// </summary>
        public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, String keyValue, object parent, object child)
        {
            List<AuditRecord> auditRecords = new List<AuditRecord>();
            StringReader stringReader = new StringReader(validODM);
            XPathDocument xPathDocument = new XPathDocument(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            String searchGroupNameAuditRecords = "ODM/ClinicalData/SubjectData/AuditRecord";
            String prefix = "";
            XPathNavigator nav = xPathDocument.CreateNavigator();
            XPathNodeIterator xNodeIter =  nav.Select(searchGroupNameAuditRecords);
            while (xNodeIter != null && xNodeIter.MoveNext()){
                AuditRecord auditRecord = new AuditRecord();
                String refOID = GetExtendedAttribute(prefix, xNodeIter.Current, "UserRef", "UserOID");
                auditRecord._person = clinicalDataUtil.getUser(refOID);
                refOID = GetExtendedAttribute(prefix, xNodeIter.Current, "LocationRef", "LocationOID");
                auditRecord._location = clinicalDataUtil.getLocation(refOID);
                auditRecord.dateTimeStamp = GetExtendedValue(prefix, xNodeIter.Current, "DateTimeStamp");
                auditRecords.Add(auditRecord);
            }

            return auditRecords;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("auditRecord");
            sb.AppendLine("               SourceId = " + this.sourceId);
            sb.AppendLine("          DateTimeStamp = " + this.dateTimeStamp);

            // The person and location lines are written only when set, so a null from getUser or
            // getLocation drops the line instead of throwing.
            bool bIsNull = this._person == null;
            if (!bIsNull)
                sb.AppendLine("             Person.oid = " + this._person.oid);

            bIsNull = this.location == null;
            if (!bIsNull)
                sb.AppendLine("           Location.oid = " + this.location.oid);

           
            return sb.ToString();
        }
    }
}
