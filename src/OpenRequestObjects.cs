using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:node:open:zalvafen:jalvato:com")]
    public class OpenRequestObjects
    {

        private OdmData odmDataField;

        private OpenRegistration openRegistrationField;

        private OpenRequest openRequestField;

        public string testString;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public OdmData odmData
        {
            get
            {
                return this.odmDataField;
            }
            set
            {
                this.odmDataField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public OpenRegistration openRegistration
        {
            get
            {
                return this.openRegistrationField;
            }
            set
            {
                this.openRegistrationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public OpenRequest openRequest
        {
            get
            {
                return this.openRequestField;
            }
            set
            {
                this.openRequestField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:node:open:zalvafen:jalvato:com")]
    public class OdmData
    {

        private string openClinicalDataField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string openClinicalData
        {
            get
            {
                return this.openClinicalDataField;
            }
            set
            {
                this.openClinicalDataField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:node:open:zalvafen:jalvato:com")]
    public class OpenRegistration
    {

        private string protocolNbrField;

        private string actionField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string protocolNbr
        {
            get
            {
                return this.protocolNbrField;
            }
            set
            {
                this.protocolNbrField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string action
        {
            get
            {
                return this.actionField;
            }
            set
            {
                this.actionField = value;
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:node:open:zalvafen:jalvato:com")]
    public class OpenRequest
    {
    }
}
