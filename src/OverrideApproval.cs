/*
 * Holds one override approval read from a form: reviewer and requester ids, status, code,
 * comments, status and request dates, a failure message, and the OverrideItem entries it covers.
 * FormData.getValue fills every field and sets formData to the owning form. The odm and
 * subjectData properties are derived by walking formData up to the subject and clinical data, and
 * their setters log and throw.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.zdk;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using System.Text;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class OverrideApproval : NHCommon
    {

        private String _reviewerId = "";
        public String reviewerId
        {
            get { return _reviewerId; }
            set { _reviewerId = value; }
        }
        private String _requesterId = "";
        public String requesterId
        {
            get { return _requesterId; }
            set { _requesterId = value; }
        }
        private String _overrideStatus = "";
        public String overrideStatus
        {
            get { return _overrideStatus; }
            set { _overrideStatus = value; }
        }
        private String _overrideCode = "";
        public String overrideCode
        {
            get { return _overrideCode; }
            set { _overrideCode = value; }
        }
        private String _reviewComments = "";
        public String reviewComments
        {
            get { return _reviewComments; }
            set { _reviewComments = value; }
        }
        /// <summary>
        /// The DateTime fields keep default(DateTime) until assigned; FormData sets them from
        /// ZString.convertDateTime.
        /// </summary>
        private DateTime _statusDate;
        public DateTime statusDate
        {
            get { return _statusDate; }
            set { _statusDate = value; }
        }
        private DateTime _requestDate;
        public DateTime requestDate
        {
            get { return _requestDate; }
            set { _requestDate = value; }
        }
        protected String _failureMessage = "";
        public String failureMessage
        {
            get { return _failureMessage; }
            set { _failureMessage = value; }
        }
        /// <summary>
        /// Starts as a fresh FormData whose studyEventData is null, until FormData.getValue
        /// replaces it with the owning form.
        /// </summary>
        private FormData _formData = new FormData();
        public FormData formData
        {
            get { return _formData; }
            set { _formData = value; }
        }
        private List<OverrideItem> _overrideItems = new List<OverrideItem>();
        public List<OverrideItem> overrideItems
        {
            get { return _overrideItems; }
            set { _overrideItems = value; }
        }

        /// <summary>
        /// Needs formData.studyEventData.subjectData.clinicalData all set; on the initial formData,
        /// whose studyEventData is null, this getter throws NullReferenceException.
        /// </summary>
        public ODM odm
        {
            get { return this.formData.studyEventData.subjectData.clinicalData.odm; }

            set { notifyLog("Cannot set odm property in this context."); throw new System.Exception("Property Setter Error (OverrideApproval): Cannot set odm property in this context."); }
        }

        /// <summary>
        /// Same path as odm without the last step, so it needs formData.studyEventData and its
        /// subjectData set.
        /// </summary>
        public SubjectData subjectData
        {
            get { return this.formData.studyEventData.subjectData; }

            set { notifyLog("Cannot set subjectData property in this context."); throw new System.Exception("Property Setter Error (OverrideApproval): Cannot set subjectData property in this context."); }
        }
        /// <summary>
        /// Prints the scalar fields only; overrideItems and formData are not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("OverrideApproval Data");
            sb.AppendLine("               reviewerId = " + this.reviewerId);
            sb.AppendLine("              requesterId = " + this.requesterId);
            sb.AppendLine("           overrideStatus = " + this.overrideStatus);
            sb.AppendLine("             overrideCode = " + this.overrideCode);
            sb.AppendLine("           reviewComments = " + this.reviewComments);
            sb.AppendLine("               statusDate = " + this.statusDate);
            sb.AppendLine("              requestDate = " + this.requestDate);
            sb.AppendLine("           failureMessage = " + this.failureMessage);
            sb.AppendLine();
            return sb.ToString();
        }
    }
}
