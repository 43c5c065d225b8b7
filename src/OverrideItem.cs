/*
 * Carries the OIDs of an item and its item group together with an OverrideApproval; all three
 * start as null.
 */
using System.Xml.XPath;

using com.Jalvato.ZALVAFEN.zdk.log;
using com.Jalvato.ZALVAFEN.zdk.xml;
using com.Jalvato.ZALVAFEN.zdk.app;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class OverrideItem : NHCommon
    {
        private string _itemOID = null;
        public string itemOID
        {
            get
            {
                return _itemOID;
            }
            set
            {
                _itemOID = value;
            }
        }
        /// <summary>
        /// itemData reads and writes the same _itemOID field as itemOID, so a value set through
        /// either property is returned by both.
        /// </summary>
        public string itemData
        {
            get
            {
                return _itemOID;
            }
            set
            {
                _itemOID = value;
            }
        }
        private string _itemGroupOID = null;
        public string itemGroupOID
        {
            get
            {
                return _itemGroupOID;
            }
            set
            {
                _itemGroupOID = value;
            }
        }
        /// <summary>
        /// Protected, so subclasses can reach the approval directly as well as through the
        /// property.
        /// </summary>
        protected OverrideApproval _overrideApproval = null;
        public OverrideApproval overrideApproval
        {
            get
            {
                return this._overrideApproval;
            }
            set
            {
                this._overrideApproval = value;
            }
        }

        public OverrideItem()
        {
        }
    }
}
