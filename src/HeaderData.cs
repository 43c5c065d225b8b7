/*
 * Plain holder for the subject header values that FormData.setHeaderData copies out of a form's
 * items, plus the Header metadata naming which item supplies each value. Fields start as empty
 * strings, so a value absent from the form stays empty. ToString prints the values and, when
 * metaData is set, its text.
 */
using System;
using System.Xml.XPath;
using System.Xml.Serialization;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using System.Text;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class HeaderData : EventBase
    {
   
        public String initial = "";
        public String DOB = "";
        public String SSN = "";
        public String treatingSite = "";
        public String treatingPhysician = "";
        public Header metaData = new Header();

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Header Data");
            sb.AppendLine("                  initial = " + this.initial);
            sb.AppendLine("                      DOB = " + this.DOB);
            sb.AppendLine("                      SSN = " + this.SSN);
            sb.AppendLine("             treatingSite = " + this.treatingSite);
            sb.AppendLine("        treatingPhysician = " + this.treatingPhysician);
            sb.AppendLine();
            if (this.metaData != null)
            {
                sb.AppendLine(this.metaData.ToString());
            }

            return sb.ToString();
        }
    }
}
