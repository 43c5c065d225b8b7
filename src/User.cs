/*
 * Represents an ODM user and parses every User element under ODM/AdminData of an ODM XML string
 * into a map keyed by OID. The first element for an OID fills the attributes, the child values
 * such as names, email and phone, the address attributes, and the Location looked up through
 * clinicalDataUtil. Later elements with the same OID only add their OPENUserType. Those types are
 * kept both as a list and as a comma-separated string. Every parsed user is linked to the ODM
 * passed as parent.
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
	public class User : NHCommon
	{
		/// <summary>
		/// User derives from NHCommon rather than Identifier, so it keeps its own OID field here.
		/// </summary>
		private string _oid						= "";
		public  string locationOid				= "";
		private string _firstName				= "";
		private string _lastName				= "";
		private string _email					= "";
		private	string _phone					= "";
		private	string _userType				= "";
		private	string _streetName				= "";
		private	string _city					= "";
		private	string _stateProv				= "";
		private	string _country					= "";
		private	string _postalCode				= "";
		private	string _otherText				= "";
		private	string _loginName				= "";
		private	string _displayName				= "";
		private	string _organization			= "";
		private	string _ctepId					= "";
        /// <summary>
        /// Exposed publicly through the _openUserTypeList property. getValue gives the first
        /// element of each OID a fresh list and then appends one OPENUserType per element.
        /// </summary>
        private List<string> openUserTypeList   = new List<string>();
		private	string _fullName				= "";
        public	ODM odm							= new ODM();
		private	string _fax						= "";
		/// <summary>
		/// Comma-separated copy of the OPENUserType values collected by getValue, in document
		/// order.
		/// </summary>
		private	string _openUserType_CSL		= "";


		private Location _location;

		public string oid
		{
			get
			{
				return _oid;
			}
			set
			{
				_oid = value;
			}
		}

		public Location location
		{
			get
			{
				return _location;
			}
			set 
			{
				_location = value;
			}
		}

		
		public string firstName
		{
			get
			{
				return _firstName;
			}
			set
			{
				_firstName = value;
			}
		}


		public string lastName
		{
			get
			{
				return _lastName;
			}
			set
			{
				_lastName = value;
			}
		}


		public string email
		{
			get
			{
				return _email;
			}
			set
			{
				_email = value;
			}
		}


		public string phone
		{
			get
			{
				return _phone;
			}
			set
			{
				_phone = value;
			}
		}


		public string userType
		{
			get
			{
				return _userType;
			}
			set
			{
				_userType = value;
			}
		}


		public string streetName
		{
			get
			{
				return _streetName;
			}
			set
			{
				_streetName = value;
			}
		}


		public string city
		{
			get
			{
				return _city;
			}
			set
			{
				_city = value;
			}
		}


		public string stateProv
		{
			get
			{
				return _stateProv;
			}
			set
			{
				_stateProv = value;
			}
		}


		public string country
		{
			get
			{
				return _country;
			}
			set
			{
				_country = value;
			}
		}


		public string postalCode
		{
			get
			{
				return _postalCode;
			}
			set
			{
				_postalCode = value;
			}
		}


		public string otherText
		{
			get
			{
				return _otherText;
			}
			set
			{
				_otherText = value;
			}
		}


		public string loginName
		{
			get
			{
				return _loginName;
			}
			set
			{
				_loginName = value;
			}
		}


		public string displayName
		{
			get
			{
				return _displayName;
			}
			set
			{
				_displayName = value;
			}
		}


		public string organization
		{
			get
			{
				return _organization;
			}
			set
			{
				_organization = value;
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


		public List<string> _openUserTypeList
		{
			get
			{
				return openUserTypeList;
			}
			set
			{
				openUserTypeList = value;
			}
		}

		public string fullName
		{
			get
			{
				return _fullName;
			}
			set
			{
				_fullName = value;
			}
		}

		public string fax
		{
			get
			{
				return _fax;
			}
			set
			{
				_fax = value;
			}
		}

		public string openUserType_CSL
		{
			get
			{
				return _openUserType_CSL;
			}
			set
			{
				_openUserType_CSL = value;
			}
		}

		/// <summary>
		/// keyValue and child are not read. Each call parses validODM again and returns a new map.
		/// </summary>
		public override object getValue(ClinicalDataUtil clinicalDataUtil, string validODM, string keyValue, object parent, object child)
		{
			Dictionary<string, User>		userMap = new Dictionary<string, User>();

			StringReader stringReader =  new StringReader(validODM);
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// As in the other parsers, DTDs are ignored and no resolver is set, so no external
			// entity is loaded.
			readerSettings.DtdProcessing = DtdProcessing.Ignore;
			readerSettings.XmlResolver = null;
			XPathDocument xpathDoc = new XPathDocument(XmlReader.Create(stringReader, readerSettings));
			string xpathUserSelect = "ODM/AdminData/User";
			XPathNavigator navigator = xpathDoc.CreateNavigator();
			string openUserType;
			XPathNodeIterator userIter = navigator.Select(xpathUserSelect);
			while (  userIter != null 
				  && userIter.MoveNext())
			{
				User tmpUser = new User();
				// The logger comes from this instance, whereas Location and ItemGroupData take
				// theirs from clinicalDataUtil.
				tmpUser.zLogger = this.zLogger;
				tmpUser.oid = userIter.Current.GetAttribute("OID", String.Empty);
				// Path prefix that selects this user's element by OID. It ends in "/" so that a
				// child element name can follow it. The OID passes through GenerateConcatForXPath
				// before it goes into the predicate.
				string xpathProps = "ODM/AdminData/User[@OID = "  + 
					ClinicalDataUtil.GenerateConcatForXPath(tmpUser.oid) + "]/";
				openUserType = userIter.Current.GetAttribute("OPENUserType", String.Empty);
				// Only the first element for an OID sets the scalar fields. On later duplicates,
				// attributes and child values are ignored apart from OPENUserType.
				if (!userMap.ContainsKey(tmpUser.oid))
				{
					userMap.Add(tmpUser.oid, tmpUser);
					tmpUser.userType	= userIter.Current.GetAttribute("UserType", String.Empty);
					tmpUser.ctepId		= userIter.Current.GetAttribute("CtepId", String.Empty);

					tmpUser.openUserTypeList = new List<string>();
					tmpUser.openUserTypeList.Add(openUserType);

					tmpUser.email		= GetExtendedValue(xpathProps, navigator, "Email");
					tmpUser.firstName	= GetExtendedValue(xpathProps, navigator, "FirstName");
					tmpUser.lastName	= GetExtendedValue(xpathProps, navigator, "LastName");
					tmpUser.locationOid	= GetExtendedAttribute(xpathProps, navigator, "LocationRef", "LocationOID");
                    // Resolved through clinicalDataUtil.getLocation from the LocationOID attribute
                    // of LocationRef, so locationOid must be assigned before this line.
                    tmpUser.location	= clinicalDataUtil.getLocation(tmpUser.locationOid);
					tmpUser.phone		= GetExtendedValue(xpathProps, navigator, "Phone");
					tmpUser.loginName	= GetExtendedValue(xpathProps, navigator, "LoginName");
					tmpUser.fullName	= GetExtendedValue(xpathProps, navigator, "FullName");
					tmpUser.displayName	= GetExtendedValue(xpathProps, navigator, "DisplayName");
					tmpUser.organization = GetExtendedValue(xpathProps, navigator, "Organization");
					
					//address attribute(s)
					tmpUser.city		= GetExtendedAttribute(xpathProps, navigator, "Address", "City");
					tmpUser.stateProv	= GetExtendedAttribute(xpathProps, navigator, "Address", "StateProv");
					tmpUser.country		= GetExtendedAttribute(xpathProps, navigator, "Address", "Country");
					tmpUser.postalCode	= GetExtendedAttribute(xpathProps, navigator, "Address", "PostalCode");
					tmpUser.otherText   = GetExtendedAttribute(xpathProps, navigator, "Address", "OtherText");
	
				}
				else
				{
					tmpUser = userMap[tmpUser.oid];
					tmpUser.openUserTypeList.Add(openUserType);
					// Adds a separator only when text is already present. For OID U1 with types A
					// and then B, the string goes "" → "A" → "A,B", and the list becomes [A, B].
					if (ZString.convertNull(tmpUser.openUserType_CSL).Length > 0 )
					{
						openUserType = "," + openUserType;
					}

				}
				// Runs for every element, first and duplicate alike. A non-null parent that is not
				// an ODM throws InvalidCastException.
				tmpUser.odm = (ODM) parent;
				tmpUser.openUserType_CSL += openUserType;
			}
			return userMap;
		}

		public override string ToString()
		{
			StringBuilder ret = new StringBuilder();

			ret.AppendLine("User");
			ret.AppendLine("                    oid = " + this.oid);
			ret.AppendLine("            locationOid = " + this.locationOid);
			ret.AppendLine("              firstName = " + this.firstName);
			ret.AppendLine("               lastName = " + this.lastName);
			ret.AppendLine("               fullName = " + this.fullName);
			ret.AppendLine("              loginName = " + this.loginName);
			ret.AppendLine("            displayName = " + this.displayName);
			ret.AppendLine("           organization = " + this.organization);
			ret.AppendLine("                  email = " + this.email);
			ret.AppendLine("                  phone = " + this.phone);
			ret.AppendLine("               userType = " + this.userType);
			ret.AppendLine("             streetName = " + this.streetName);
			ret.AppendLine("                   city = " + this.city);
			ret.AppendLine("              stateProv = " + this.stateProv);
			ret.AppendLine("                country = " + this.country);
			ret.AppendLine("             postalCode = " + this.postalCode);
			ret.AppendLine("              otherText = " + this.otherText);
			ret.AppendLine("                 ctepId = " + this.ctepId);
			ret.AppendLine("               location = " + this.location.ToString());
			ret.AppendLine("                    fax = " + this.fax);
			return ret.ToString();
		}
		public string getCtepId()
		{
			// Same rule as Location.getCtepId: returns the segment after the first dot of oid
			// ("X.Y.Z" gives "Y"), or "" when there is no dot. It does not read the ctepId field.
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
		public string getPhone()
		{
			return this.phone;
		}
	}
}
