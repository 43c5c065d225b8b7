/*
 * Describes one item definition from study metadata. Identity comes from Identifier, and the rest
 * is string attributes such as order number, data type, mandatory flag, length and origin, a
 * parent ItemGroup and a string-keyed map of CodeList objects. Every string attribute defaults to
 * empty, so an unset value reads as "" rather than null. The two long constructors fill the same
 * ten attributes, and the longer one also adopts a caller-supplied code list map. ToString dumps
 * every attribute, followed by the OID of each mapped code list.
 */
using System.Text;
using System.Xml.XPath;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	public class Item : Identifier
	{
		/// <summary>
		/// Each Item allocates its own placeholder ItemGroup with an empty OID, so itemGroup is
		/// non-null until a caller replaces it.
		/// </summary>
		private ItemGroup _itemGroup = new ItemGroup("");
		private string	_dataType = "";
		private string	_orderNumber = "";
		private string	_mandatory = "";
		private string	_version = "";
		private	string	_cdePublicId = "";
		private	string	_sasFieldName = "";
		private	string	_length = "";
		private	string	_origin = "";
		private	string	_significantDigits = "";
		private string	_sdsVarName = "";
		private string	_comment = "";  
		/// <summary>
		/// Starts empty. The thirteen-argument constructor replaces it with the caller's dictionary
		/// reference, so later changes to that dictionary are visible here.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, CodeList> _codeListMap = new System.Collections.Generic.Dictionary<string, CodeList>();
		private string		_dictionary	= "";


		public Item(string oid) : base(oid)
		{
		}

		public Item()
		{
		}

		/// <summary>
		/// Sets every attribute except sdsVarName, comment, itemGroup and the code list map, which
		/// keep their defaults. oid and name go to Identifier.
		/// </summary>
		public Item(  string		oid
					, string		name
					, string		orderNo
					, string		dataType
					, string		mandatory
					, string		dictionary
					, string		version
					, string		cdePublicId
					, string		sasFieldName
					, string		length
					, string		origin
					, string		significantDigits
            )
			: base (oid, name)
		{
			this._orderNumber			= orderNo;
			this._dataType				= dataType;
			this._mandatory				= mandatory;
			this._dictionary			= dictionary;
			this._version				= version;
			this._cdePublicId			= cdePublicId;
			this._sasFieldName			= sasFieldName;
			this._length				= length;
			this._origin				= origin;
			this._significantDigits     = significantDigits;
		}

		/// <summary>
		/// Same as the twelve-argument form, but it also stores codeListMap as given. A null map is
		/// stored as null, and ToString handles that by skipping the code list lines.
		/// </summary>
		public Item(  string						oid
					, string						name
					, string						orderNo
					, string						dataType
					, string						mandatory
					, string						dictionary
					, string						version
					, string						cdePublicId
					, string						sasFieldName
					, string						length
					, string						origin
					, string						significantDigits
					, System.Collections.Generic.Dictionary<string, CodeList>	codeListMap
		)
: base (oid, name)
{
	this._orderNumber			= orderNo;
	this._dataType				= dataType;
	this._mandatory				= mandatory;
	this._dictionary			= dictionary;
	this._version				= version;
	this._cdePublicId			= cdePublicId;
	this._sasFieldName			= sasFieldName;
	this._length				= length;
	this._origin				= origin;
	this._significantDigits     = significantDigits;
	this._codeListMap			= codeListMap;
}

		/// <summary>
		/// Returns the stored dictionary itself, so callers can add or remove code lists in place.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, CodeList> getCodeListMap()
		{
			return _codeListMap;
		}

		public ItemGroup itemGroup
		{
			get
			{
				return _itemGroup;
			}
			set
			{
				_itemGroup = value;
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

		public string orderNumber
		{
			get
			{
				return _orderNumber;
			}
			set
			{
				_orderNumber = value;
			}
		}

		public string dataType
		{
			get
			{
				return _dataType;
			}
			set
			{
				_dataType = value;
			}
		}
		public string dictionary
		{
			get
			{
				return _dictionary;
			}
			set
			{
				_dictionary = value;
			}
		}
		public string version
		{
			get
			{
				return _version;
			}
			set
			{
				_version = value;
			}
		}
		public string cdePublicId
		{
			get
			{
				return _cdePublicId;
			}
			set
			{
				_cdePublicId = value;
			}
		}
		public string sasFieldName
		{
			get
			{
				return _sasFieldName;
			}
			set
			{
				_sasFieldName = value;
			}
		}
		public string length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
			}
		}

		public string origin
		{
			get
			{
				return _origin;
			}
			set
			{
				_origin = value;
			}
		}
		public string significantDigits
		{
			get
			{
				return _significantDigits;
			}
			set
			{
				_significantDigits = value;
			}
		}
		public string sdsVarName
		{
			get
			{
				return _sdsVarName;
			}
			set
			{
				_sdsVarName = value;
			}
		}
		public string comment
		{
			get
			{
				return _comment;
			}
			set
			{
				_comment = value;
			}
		}

		/// <summary>
		/// The labels are left-padded so the "=" signs line up in one column when the dump is
		/// logged.
		/// </summary>
		public override string ToString()
		{			
			StringBuilder ret = new StringBuilder();

			ret.AppendLine (  "Item MetaData" );
			ret.AppendLine (  "                           oid = " + this.oid);
			ret.AppendLine (  "                          name = " + this.name);
			ret.AppendLine (  "                   orderNumber = " + this.orderNumber);
			ret.AppendLine (  "                     mandatory = " + this.mandatory);
			ret.AppendLine (  "                      dataType = " + this.dataType);
			ret.AppendLine (  "                       version = " + this.version);
			ret.AppendLine (  "                   cdePublicId = " + this.cdePublicId);
			ret.AppendLine (  "                    dictionary = " + this.dictionary);
			ret.AppendLine (  "                  sasFieldName = " + this.sasFieldName);
			ret.AppendLine (  "                        length = " + this.length);
			ret.AppendLine (  "                        origin = " + this.origin);
			ret.AppendLine (  "             significantDigits = " + this.significantDigits);
			ret.AppendLine (  "                    sdsVarName = " + this.sdsVarName);
			ret.AppendLine (  "                       comment = " + this.comment);

			// Guards against the null map the thirteen-argument constructor can store. Each entry
			// adds one line; for example, key K mapped to a list with OID C prints
			// "_codeListMap[K].oid = C".
			if (this._codeListMap != null)
			{
				foreach( System.Collections.Generic.KeyValuePair<string,CodeList> kvp in this._codeListMap )
				{
					ret.AppendLine (  "         _codeListMap[" + kvp.Key + "].oid = " + kvp.Value.oid);					
				}
			}
			return ret.ToString();
		}

	}
}
