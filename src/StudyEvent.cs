/*
 * Describes a study event definition, with its repeating, type, category and mandatory flags held
 * as strings and a string-keyed map of forms. The owning study is not stored; it is reached
 * through metaDataVersion, and its setter only logs and throws.
 */
using System;
using System.Text;
using System.Xml.XPath;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;
namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM

{
	public class StudyEvent : Identifier
	{
		/// <summary>
		/// Defaults to an empty MetaDataVersion so the study getter does not dereference null on a
		/// new object. Which study it yields depends on what that MetaDataVersion holds.
		/// </summary>
		public MetaDataVersion metaDataVersion = new MetaDataVersion();
		public System.Collections.Generic.Dictionary<string, Form> formMap = new System.Collections.Generic.Dictionary<string, Form>();

		private string _repeating = "";
		private string _type = "";
		private string _category = "";
		private	string	_mandatory = "";

		public StudyEvent(string oid) : base(oid)
		{
		}

		public StudyEvent()
		{
		}

		public string repeating
		{
			get
			{
				return _repeating;
			}
			set
			{
				_repeating = value;
			}
		}

		public string type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public string category
		{
			get
			{
				return _category;
			}
			set
			{
				_category = value;
			}
		}

		public string mandatory
		{
			get
			{
				return _mandatory;
			}
			set
			{
				_mandatory = value;
			}
		}

		public Study study
		{
			get
			{
				return this.metaDataVersion.study;
			}
			set
			{
				// Any assignment to study logs through notifyLog and then throws. The value study
				// returns can change only through metaDataVersion.
				notifyLog("Cannot set study property in this context.");
				throw new Exception("Property Setter Error (StudyEvent): Cannot set study property in this context.");
			}
		}

		public override string ToString()
		{			
			StringBuilder ret = new StringBuilder();

			ret.AppendLine (  "StudyEvent MetaData" );
			ret.AppendLine (  "                           oid  = " + this.oid);
			ret.AppendLine (  "                          name = " + this.name);
			ret.AppendLine (  "                     repeating = " + this.repeating);
			ret.AppendLine (  "                          type = " + this.type);
			ret.AppendLine (  "                      category = " + this.category);
			ret.AppendLine (  "                     mandatory = " + this.mandatory);

			return ret.ToString();
		}
	}

}
