/*
 * Holds one entry of a code list: a coded value, its translated text and a decimal rank, plus a
 * back reference to the owning CodeList.
 */
using System.Xml.XPath;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
	public class CodeListItem : Identifier
	{
		private string		_codedValue	= "";
		private	string		_translatedText	= "";
		private decimal		_rank = 0;
		/// <summary>
		/// Starts null, and nothing in this class assigns it, so the owner link exists only once a
		/// caller sets codeList.
		/// </summary>
		private CodeList	_codeList = null;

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

		public CodeList codeList
		{
			get
			{
				return _codeList;
			}
			set
			{
				_codeList = value;
			}
		}
	}
}
