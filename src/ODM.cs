/*
 * Builds objects from an ODM XML message: the root element's attributes, MetaDataVersion records
 * and ClinicalData entries with their subject data. Each getValue parses the whole XML string
 * again, selects its own node path and copies attributes into fields. ClinicalData.getValue gets
 * the ODM object from ClinicalDataUtil and looks up the study and metadata version by OID through
 * its MetaDataUtil. The ToString overrides build indented multi-line text dumps of the fields and
 * mapped children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.zdk.data;
using com.Jalvato.ZALVAFEN.zdk.io;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	/// <summary>
	/// Holds the root attributes of one ODM message, plus maps of users, locations, clinical data
	/// and studies; getValue fills only the attributes, and ToString prints every map.
	/// </summary>
	public class ODM : NHCommon
	{
		private string _fileType = "";
		private string _fileOid = "";
		private DateTime _creationDateTime;
		private string _granularity = "";
		private DateTime _asOfDateTime;
		private string _openMessageType;
		public string fileType { get { return _fileType; } set { _fileType = value; } }
		public string fileOid { get { return _fileOid; } set { _fileOid = value; } }
		public DateTime creationDateTime { get { return _creationDateTime; } set { _creationDateTime = value; } }
		public string granularity { get { return _granularity; } set { _granularity = value; } }
		public DateTime asOfDateTime { get { return _asOfDateTime; } set { _asOfDateTime = value; } }
		public string openMessageType { get { return _openMessageType; } set { _openMessageType = value; } }
		public Dictionary<string, User> userMap = new Dictionary<string, User>();
		public Dictionary<string, Location> locationMap = new Dictionary<string, Location>();
		public Dictionary<string, ClinicalData> clinicalDataMap = new Dictionary<string, ClinicalData>();
		public Dictionary<string, Study> studyMap = new Dictionary<string, Study>();

		public object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, string keyValue, object parent, object child)
		{
			StringReader sr = new StringReader(validODM);
			// Ignoring DTD processing with a null resolver means DTD declarations are skipped and
			// no external resource is fetched while parsing.
			XPathDocument xdoc = new XPathDocument(XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
			string nodeStr = "ODM";
			XPathNavigator nav = xdoc.CreateNavigator();
			// Selects the document element only when it is named ODM; with a single root there is
			// at most one match, so the loop body runs zero or one time.
			XPathNodeIterator nodes = nav.Select(nodeStr);
			while (nodes != null && nodes.MoveNext())
			{
				// GetAttribute returns an empty string for a missing attribute, so convertDateTime
				// receives "" in that case.
				this.creationDateTime = ZString.convertDateTime(nodes.Current.GetAttribute("CreationDateTime", string.Empty));
				this.fileOid = nodes.Current.GetAttribute("FileOID", string.Empty);
				this.fileType = nodes.Current.GetAttribute("FileType", string.Empty);
				this.asOfDateTime = ZString.convertDateTime(nodes.Current.GetAttribute("AsOfDateTime", string.Empty));
				this.granularity = nodes.Current.GetAttribute("Granularity", string.Empty);
				this.openMessageType = nodes.Current.GetAttribute("OPENMessageType", string.Empty);
			}
			// The logger is copied even when no ODM element matched and every field kept its
			// previous value.
			this.zLogger = clinicalDataUtil.zLogger;
			// Returns itself, so callers get the same instance they invoked this on.
			return this;
		}

		/// <summary>
		/// Each map contributes one line per entry in the dictionary's enumeration order, with a
		/// blank line after every section.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("ODM ClinicalData");
			sb.AppendLine("                  fileOid = " + this.fileOid);
			sb.AppendLine("                 fileType = " + this.fileType);
			sb.AppendLine("         creationDateTime = " + this.creationDateTime);
			sb.AppendLine("              granularity = " + this.granularity);
			sb.AppendLine("             asOfDateTime = " + this.asOfDateTime);
			sb.AppendLine("          OPENMessageType = " + this.openMessageType);
			sb.AppendLine();
			foreach (KeyValuePair<string, User> kvp in this.userMap)
			{
				sb.AppendLine("                  userMap = " + kvp.Value.ToString());
			}
			sb.AppendLine();
			foreach (KeyValuePair<string, Location> kvp in this.locationMap)
			{
				sb.AppendLine("              locationMap = " + kvp.Value.ToString());
			}
			sb.AppendLine();
			foreach (KeyValuePair<string, ClinicalData> kvp in this.clinicalDataMap)
			{
				sb.AppendLine("          clinicalDataMap = " + kvp.Value.ToString());
			}
			sb.AppendLine();
			foreach (KeyValuePair<string, Study> kvp in this.studyMap)
			{
				sb.AppendLine("                 studyMap = " + kvp.Value.ToString());
			}
			sb.AppendLine();
			return sb.ToString();
		}
	}

	/// <summary>
	/// Describes one metadata version by OID and name, with a description, an optional link to its
	/// study and a map of study events.
	/// </summary>
	public class MetaDataVersion : Identifier
	{
		private string _description = "";
		private Study _study;
		public Dictionary<string, StudyEvent> studyEventMap = new Dictionary<string, StudyEvent>();
		public MetaDataVersion(string oid) : base(oid) { }
		public MetaDataVersion() { }
		public Study study { get { return _study; } set { _study = value; } }
		public string description { get { return _description; } set { _description = value; } }

		/// <summary>
		/// Returns "" instead of throwing when no study has been linked yet.
		/// </summary>
		public string studyOid
		{
			get
			{
				if (this._study != null)
				{
					return this.study.oid;
				}
				else
				{
					return "";
				}
			}
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("MetaDataVersion MetaData");
			sb.AppendLine("                           oid = " + this.oid);
			sb.AppendLine("                          name = " + this.name);
			sb.AppendLine("                   description = " + this.description);
			return sb.ToString();
		}
	}

	public class ClinicalData : NHCommon
	{
		public string studyOid = "";
		public string metaDataVersionOid = "";
		public Dictionary<string, SubjectData> subjectDataMap = new Dictionary<string, SubjectData>();
		private ODM _odm;
		public ODM odm { get { return _odm; } set { _odm = value; } }
		private Study _study;
		public Study study { get { return _study; } set { _study = value; } }
		private MetaDataVersion _metaDataVersion;
		public MetaDataVersion metaDataVersion { get { return _metaDataVersion; } set { _metaDataVersion = value; } }

		/// <summary>
		/// Fills this object from the ClinicalData elements under the ODM root and collects subject
		/// data into subjectDataMap.
		/// </summary>
		public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, string keyValue, object parent, object child)
		{
			StringReader sr = new StringReader(validODM);
			XPathDocument xdoc = new XPathDocument(XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
			// Matches every ClinicalData child of the root; each iteration overwrites studyOid,
			// metaDataVersionOid, study and metaDataVersion, so with two ClinicalData elements
			// these fields end with the second one's values.
			string nodeStr = "ODM/ClinicalData";
			XPathNavigator nav = xdoc.CreateNavigator();
			XPathNodeIterator nodes = nav.Select(nodeStr);
			MetaDataUtil metaDataUtil = clinicalDataUtil.getMetaDataUtil();
			while (nodes != null && nodes.MoveNext())
			{
				this.studyOid = nodes.Current.GetAttribute("StudyOID", string.Empty);
				this.zLogger = clinicalDataUtil.zLogger;
				this.metaDataVersionOid = nodes.Current.GetAttribute("MetaDataVersionOID", string.Empty);
				this.odm = clinicalDataUtil.getODM();
				this.metaDataVersion = metaDataUtil.getMetaDataVersion(this.metaDataVersionOid);
				this.study = metaDataUtil.getStudy(this.studyOid);
				// Casting a null child gives null; a non-null child that is not a SubjectData
				// throws InvalidCastException here.
				SubjectData subjectData = (SubjectData)child;
				// When no child is passed, a new SubjectData is parsed from the whole document
				// with this object as its parent; a passed child is reused for every ClinicalData
				// element.
				if (child == null)
				{
					subjectData = new SubjectData();
					subjectData.getValue(clinicalDataUtil, validODM, null, this, null);
				}
				// A subject key already present keeps its first entry, so later SubjectData
				// objects with the same key are dropped.
				if (!this.subjectDataMap.ContainsKey(subjectData.subjectKey))
				{
					this.subjectDataMap.Add(subjectData.subjectKey, subjectData);
				}
			}
			return this;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("clinicalData");
			sb.AppendLine("               studyOid  = " + this.studyOid);
			sb.AppendLine("     metaDataVersionOid  = " + this.metaDataVersionOid);
			// Checked for null before enumeration because the field is public and can be
			// reassigned.
			if (this.subjectDataMap != null)
			{
				foreach (KeyValuePair<string, SubjectData> kvp in this.subjectDataMap)
				{
					sb.AppendLine("     subjectDataMap = " + kvp.Value.ToString());
				}
			}
			return sb.ToString();
		}
	}
}
