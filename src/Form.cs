// Form.cs: Represents the 'FormDef' element with in the metadata file (odm.xml)

using System;
using System.Collections.Generic;
using System.Text;


namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    public class Form: Identifier
    {
        /// <summary>
        /// Each Form gets its own placeholder StudyEvent with an empty oid until one is assigned.
        /// </summary>
        private StudyEvent _studyEvent = new StudyEvent("");
        /// <summary>
        /// Public and keyed by string; callers fill it directly.
        /// </summary>
        public Dictionary<string, ItemGroup> itemGroupMap = new Dictionary<string, ItemGroup>();
        private string _repeating = "";
        private string _mandatory = "";
        private string _publicId = "";
        private string _version = "";

        /// <summary>
        /// The identifiers are derived by splitting the oid on dots.
        /// </summary>
        public Form(string oid) : base(oid)
        {
            string[] parts = oid.Split('.');
            
            // Three parts, e.g. "F.ABC.2", give publicId "ABC" and version "2".
            if (parts.GetLength(0) == 3)
            {
                _publicId = parts[1];
                _version = parts[2];
            }
            else if (parts.GetLength(0) == 2)
            {
                _publicId = parts[1];
                _version = "";
            }
        }

        /// <summary>
        /// No Oid constructor
        /// </summary>
        public Form()
        {
        }

        public StudyEvent studyEvent
        {
            get 
            {
                return _studyEvent; 
            }
            set
            {
                _studyEvent = value;
            }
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

        public string publicId
        {
            get
            {
                return _publicId;
            }
            set
            {
                _publicId = value;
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

        /// <summary>
        /// Builds a multi-line text dump with one aligned line per field, useful for logging
        /// through notifyLog.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBldr = new StringBuilder();

            strBldr.AppendLine("Form MetaData");
            strBldr.AppendLine("                           oid  = " + this.oid);
            strBldr.AppendLine("                          name = " + this.name);
            strBldr.AppendLine("                     repeating = " + this.repeating);
            strBldr.AppendLine("                     mandatory = " + this.mandatory);
            strBldr.AppendLine("                      publicId = " + this.publicId);
            strBldr.AppendLine("                       version = " + this.version);
            
            return strBldr.ToString();
        }
    }     // End of Form
}
