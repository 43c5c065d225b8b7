/*
 * Models a code list that carries its own coded value, translated text and rank, together with a
 * list of CodeListItem objects and a string-keyed map of Item objects. Every field starts with a
 * non-null default, and the constructors only pass an optional OID to Identifier, so callers fill
 * the object through its setters. Clone makes a shallow copy, and ToString reports only the OID,
 * name and data type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	public class CodeList : Identifier, System.ICloneable
	{
        private List<CodeListItem> _codeListItemList = new List<CodeListItem>();
        private string _dataType = "";

        /// <summary>
        /// Keyed by string. itemCount reports the size of this map, not the length of
        /// codeListItemList. getItemMap returns this same dictionary, so callers can add entries to
        /// it directly.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, Item> itemMap = new System.Collections.Generic.Dictionary<string, Item>();
        private Item	_item	= new Item();
		private decimal	_rank	= 0;
		private	string	_codedValue = "";
		private	string	_translatedText = "";

        public CodeList(string oid) :
            base(oid)
        {
        }

        public CodeList()
        {
        }

        public System.Collections.Generic.Dictionary<string, Item> getItemMap()
		{
			return itemMap;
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

		public string codedValue
		{
			get
			{
				return this._codedValue;
			}
			set
			{
				this._codedValue = value;
			}
		}

		public string translatedText
		{
			get
			{
				return this._translatedText;
			}
			set
			{
				this._translatedText = value;
			}
		}

		public decimal rank
		{
			get
			{
				return _rank;
			}
			set
			{
				_rank = value;
			}
		}

		public int itemCount
		{
			get
			{
				return this.itemMap.Count;
			}
		}

		public Item item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}

        public override string ToString()
        {
            StringBuilder ret = new StringBuilder();
            ret.AppendLine("CodeList metaData");
            ret.AppendLine("                           oid = " + this.oid);
            ret.AppendLine("                          name = " + this.name);
            ret.AppendLine("                      dataType = " + this.dataType);

            return ret.ToString();
        }


        public object Clone()
        {
            // MemberwiseClone copies shallowly. The clone shares the same itemMap,
            // codeListItemList and item instances with the original, so adding to either
            // collection shows through both objects.
            return this.MemberwiseClone();
        }

        public List<CodeListItem> codeListItemList
        {
            get
            {
                return _codeListItemList;
            }
            set
            {
                _codeListItemList = value;
            }
        }

    }
}
