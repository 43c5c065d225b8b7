/*
 * Represents a study location and reads every Location element under ODM/AdminData of an ODM XML
 * string into a map keyed by OID. Each parsed Location copies its name, type, CtepId and
 * OPENLocationType attributes and points back to the ODM passed as parent. getCtepId derives its
 * value from the OID rather than from the ctepId field.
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
	public class Location : Identifier
	{
		private	string	_locationType = "";
		private	string	_ctepId = "";
		private	string _OPENLocationType = "";
        /// <summary>
        /// Defaults to a fresh ODM so the field is non-null on a new object. getValue overwrites it
        /// with the parent argument.
        /// </summary>
        public	ODM odm = new ODM();

		public Location(string oid) : base(oid)
		{
		}

		public Location()
		{
		}

		public string locationType
		{
			get
			{
				return this._locationType;
			}
			set
			{
				this._locationType = value;
			}
		}

		public string ctepId
		{
			get
			{
				return _ctepId;
			}
			set
			{
				_ctepId = value;
			}
		}

		public string OPENLocationType
		{
			get
			{
				return _OPENLocationType;
			}
			set
			{
				_OPENLocationType = value;
			}
		}

		public string getCtepId()
		{
			// Returns the segment after the first dot: "X.Y" gives "Y", and "X.Y.Z" also gives
			// "Y". An OID with no dot gives "". The split only runs after IndexOf has found a dot,
			// so the array has at least two elements and elements[1] exists.
			if ( this.oid.IndexOf('.') != -1 )
			{
				string[] elements = this.oid.Split(new char[] {'.'});
				return elements[1];
			} 
			else
			{
				return "";
			}
		}

		/// <summary>
		/// keyValue and child are not read, so every Location in the document is returned. Each
		/// call parses validODM again and builds a new map.
		/// </summary>
		public override object getValue( ClinicalDataUtil clinicalDataUtil, 
		                                string validODM, string keyValue, 
		                                object parent, object child )
		{
			Dictionary<string, Location>	locationMap = new Dictionary<string, Location>();

			StringReader stringReader =  new StringReader(validODM);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			readerSettings.XmlResolver = null;
			XPathDocument xpathDoc = new XPathDocument(XmlReader.Create(stringReader, readerSettings));
			string xpathLocationSelect = "ODM/AdminData/Location";
			XPathNavigator navigator = xpathDoc.CreateNavigator();
			XPathNodeIterator locationIter = navigator.Select(xpathLocationSelect);
			while (  locationIter != null 
				  && locationIter.MoveNext())
			{
				Location tmpLocation = new Location();
				tmpLocation.zLogger = clinicalDataUtil.zLogger;
				tmpLocation.name = locationIter.Current.GetAttribute("Name", String.Empty);
				tmpLocation.locationType = locationIter.Current.GetAttribute("LocationType", String.Empty);
                tmpLocation.odm = (ODM) parent;
				tmpLocation.ctepId = locationIter.Current.GetAttribute("CtepId", String.Empty);
				tmpLocation.OPENLocationType = locationIter.Current.GetAttribute("OPENLocationType", String.Empty);
				tmpLocation.oid = locationIter.Current.GetAttribute("OID", String.Empty);
				// The first Location with a given OID wins and later duplicates are dropped.
				// Elements without an OID attribute all share the key "", so only the first of
				// them is kept.
				if (!locationMap.ContainsKey(tmpLocation.oid))
				{			
					locationMap.Add(tmpLocation.oid, tmpLocation);
				}
			}
			return locationMap;
		}
		public override string ToString()
		{			
			StringBuilder ret = new StringBuilder();

			ret.AppendLine (  "Location" );
			ret.AppendLine (  "                    oid  = " + this.oid);
			ret.AppendLine (  "                   name  = " + this.name);
			ret.AppendLine (  "           locationType  = " + this.locationType);
			ret.AppendLine (  "                 ctepId  = " + this.ctepId);
			ret.AppendLine (  "       OPENLocationType  = " + this.OPENLocationType);

			return ret.ToString();
		}
	}
}
