using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Runtime;
using System.Text.RegularExpressions;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    /// <summary>
    /// ItemGroup is a repeatable structural element within a study event or sub-event which is used to organize related data points.  
    /// The ItemGroup serves as a container structure within which one or more items will be nested.
    /// A given instance of an item group represents a group of items collected together which we consider a “unit of information”.
    /// In certain circumstances, a given item group may be repeated in the collection of information for a given study event/sub-event.  
    /// Note that the definition of item group does not imply anything about binding cardinality. 
    /// </summary>
    public class ItemGroup : Identifier
{
        /// <summary>
        /// This is a reference forward to the Form that appears under the Study on which this itemgroup appears
        /// </summary>
        private Form _form = new Form(""); // This ItemGroup is a member of a Form

        /// <summary>
        /// Each string key owns its own list of items. The field is public and getItemListMap hands
        /// out this same instance, so changes made through either are shared. A list must be added
        /// under a new key before items can be appended to it.
        /// </summary>
        public Dictionary<string, List<Item>> _itemListMap = new Dictionary<string, List<Item>>(); // This is a list of the items in this item group
        
        /// <summary>
        /// Position of Item Group in ordering sequence.
        /// </summary>
        private string _orderNumber = "";
        /// <summary>
        /// Define whether or not an item is Mandatory (a value of "Yes") or not (a value of "No")
        /// </summary>
        private string _mandatory = "";
        /// <summary>
        /// Group can be repeated within the parent structure (a value of "Yes") or not (a value of "No")
        /// </summary>
        
        private string _repeating = "";
        /// <summary>
        /// 8 character dataset name derived from the Item Group field in the Define file.
        /// </summary>
        private string _sasDatasetName = "";
        /// <summary>
        /// Purpose of the Item Group. Currently, the only value that will appear on this element is Tabulation. Tabulation means this Item Group will appear in an SDTM-compliant datasets
        /// </summary>
        private string _purpose = "";

        /// <summary>
        /// Whether or not the Item Group is a reference data subject to be hashed and compressed
        /// </summary>
        // This is an SDTM thing.
        private string _isreferenceData = "";

        /// <summary>
        /// SDTM Shorthand Name
        /// </summary>
        private string _domain = "";
        /// <summary>
        /// "From" whose point of view was the data collected.
        /// Example: CRF, Sponsor, etc.
        /// </summary>
        
        private string _origin = "";

        private string _role = "";

        private string _comment = "";

        /// <summary>
        /// Constructor for ItemGroup
        /// </summary>
        /// <param name="oid">Object Identifier</param>
        public ItemGroup(string oid): base(oid) // Constructor
        {
        }

        /// <summary>
        /// Leaves oid as Identifier's parameterless constructor sets it.
        /// </summary>
        public ItemGroup()
        {
        }

        /// <summary>
        /// This is a plain assignment. It does not register this group with the form, so any link
        /// from the form back to the group has to be made separately.
        /// </summary>
        public Form form //Borrowed from the Form object so that you can go up the hierarchy
        {
            // The field starts with a new Form, so this returns a non-null form unless null has
            // been assigned.
            get { return _form; }
            set { _form = value; }
        }

        /// <summary>
        /// Returns the live map, not a copy.
        /// </summary>
        public Dictionary<string, List<Item>> getItemListMap()
        {
            return _itemListMap;
        }

        /// <summary>
        /// Will hold order identifier for defining position of ItemGroup in list of parent structures.
        /// </summary>
        public string orderNumber
        {
            get { return _orderNumber; }
            // Held as text, so a plain string comparison puts "10" before "2".
            set { _orderNumber = value; }
        }

        /// <summary>
        /// A value of Yes says an Item is required to be filled in on the referenced Form
        /// </summary>
        public string mandatory
        {
            get { return _mandatory; }
            // Stored exactly as given. Nothing limits it to "Yes" or "No", so checks elsewhere
            // must match the exact spelling and case.
            set { _mandatory = value; }
        }

        /// <summary>
        /// A value of Yes says this Item Group occurs more than once within the Form and must saved separtely for each occurrence
        /// </summary>
        public string repeating
        {
            get { return _repeating; }
            // Free text like mandatory; it is not parsed into a flag.
            set { _repeating = value; }
        }

        /// <summary>
        /// Dataset name in which Item belongs.
        /// The accepted SAS-based value for the Define-XML dataset abbreviation.
        /// </summary>
        public string sasDatasetName
        {
            get { return _sasDatasetName; }
            // No length check is made here, so the eight-character name described above is not
            // enforced.
            set { _sasDatasetName = value; }
        }

        /// <summary>
        /// SDTM Shorthand Name
        /// </summary>
        public string domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        /// <summary>
        /// An abbreviated version of CDISC's Origin
        /// </summary>
        public string origin
        {
            get { return _origin; }
            set { _origin = value; }
        }

        /// <summary>
        /// Role of the Item Group.
        /// </summary>
        public string role
        {
            get { return _role; }
            set { _role = value; }
        }

        /// <summary>
        /// The comment as it's defined in CDISC XML.
        /// </summary>
        public string comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        /// <summary>
        /// Builds a readable summary of the ItemGroup metadata.
        /// </summary>
        /// <returns>String representation of the ItemGroup element</returns>
        public override string ToString()
        {
            // A null property prints as an empty value, because string concatenation treats null
            // as empty.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("ItemGroup MetaData");
            sb.AppendLine("                        oid  = " + oid);
            sb.AppendLine("                       name = " + name);
            sb.AppendLine("                orderNumber = " + orderNumber);
            sb.AppendLine("                  mandatory = " + mandatory);
            sb.AppendLine("                  repeating = " + repeating);
            sb.AppendLine("             sasDatasetName = " + sasDatasetName);
            sb.AppendLine("                    purpose = " + purpose);
            sb.AppendLine("                     domain = " + domain);
            sb.AppendLine("                     origin = " + origin);
            sb.AppendLine("                    comment = " + comment);
            // The trailing blank line keeps the summaries of several groups apart when they are
            // joined.
            sb.AppendLine();
            return sb.ToString();
        }

        /// <summary>
        /// Purpose of the Item Group. Currently, the only value that will appear on this element is Tabulation.
        /// </summary>
        public string purpose
        {
            get { return _purpose; }
            set { _purpose = value; }
        }
    }
}
