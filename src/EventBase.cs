/*
 * Gives ODM node types an optional logger, a default getValue that returns the object itself, and
 * two XPath lookup helpers. Each helper appends a suffix to a base query, selects against the
 * navigator, and returns the first match's text or attribute, or "" when nothing matches.
 */
using com.Jalvato.ZALVAFEN.zdk.app;
using System.Xml.XPath;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class EventBase
    {
        private ZLogger zLoggerField;
        public ZLogger zLogger
        {
            get { return zLoggerField; }

            set { zLoggerField = value; }
        }

        /// <summary>
        /// Called to log messages for this event type.
        /// </summary>
        /// <param name="message">Message to be logged.</param>
        public void notifyLog(string message)
        {
            // With no logger assigned, messages are dropped silently.
            if (null != zLoggerField)
                zLoggerField.logMessage(message);
        }

        /// <summary>
        /// Subclasses can override this; the base version ignores all arguments.
        /// </summary>
        public virtual object getValue(ClinicalDataUtil clinicalDataUtil, string clinicalDataXml, string keyValue, object parent, object child)
        {
            return this;
        }

        protected string GetExtendedValue(string basicQuery, XPathNavigator clinicalDataNav, string extended)
        {
            string retVal = "";

            // The query is plain string concatenation, so the suffix must be valid XPath after the
            // base.
            XPathNodeIterator nodeIter = clinicalDataNav.Select(basicQuery + extended);
            if (null != nodeIter && nodeIter.MoveNext())
            {
                return nodeIter.Current.Value;
            }

            return retVal;
        }

        protected string GetExtendedAttribute(string basicQuery, XPathNavigator clinicalDataNav, string extended, string attribute)
        {
            string retVal = "";

            XPathNodeIterator nodeIter = clinicalDataNav.Select(basicQuery + extended);
            if (null != nodeIter && nodeIter.MoveNext())
            {
                // Uses the empty namespace URI; an absent attribute yields an empty string.
                return nodeIter.Current.GetAttribute(attribute, string.Empty);
            }

            return retVal;
        }

    }
}
