/*
 * Holds a study's identity, description and protocol name, a string-keyed map of its metadata
 * versions, and a link to the owning ODM. ToString gives a plain text dump of these.
 */
using System;
using System.Text;
using System.Xml.XPath;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	public class Study : Identifier
	{
		/// <summary>
		/// Public and mutable, so callers add MetaDataVersion entries to it directly.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, MetaDataVersion>	metaDataVersionMap = new System.Collections.Generic.Dictionary<string, MetaDataVersion>();
		private	string	_description = "";
		private	string	_protocolName = "";
		/// <summary>
		/// Not initialized here; it stays null until the odm setter runs.
		/// </summary>
		private ODM _odm;

		public Study(string oid) : base(oid)
		{
		}

		public Study()
		{
		}

		public string description
		{
			get
			{
				return _description;
			}
			set
			{
                // Trim drops leading and trailing whitespace, so " abc " is stored as "abc".
                // Assigning null throws NullReferenceException from Trim.
                _description = value.Trim();
			}
		}

		public string protocolName
		{
			get
			{
				return this._protocolName;
			}
			set
			{
				this._protocolName = value;
			}
		}

        public ODM odm
        {
            get
            {
                return _odm;
            }
            set
            {
                _odm = value;
            }
        }

		public override string ToString()
		{			
			StringBuilder ret = new StringBuilder();

			ret.AppendLine (  "Study MetaData" );
			ret.AppendLine (  "                           oid  = " + this.oid);
			ret.AppendLine (  "                          name = " + this.name);
			ret.AppendLine (  "                   description = " + this.description);
			ret.AppendLine (  "                  protocolName = " + this.protocolName);

			return ret.ToString();
		}
	}
}
