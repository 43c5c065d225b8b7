// Identifier.cs: Represents the ODM identifier element.

using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM
{
    /// <summary>
    /// The default constructor leaves oid and name null.
    /// </summary>
    public abstract class Identifier : NHCommon
    {
        private string _oid;
        private string _name;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public Identifier()
        { }

        /// <summary>
        /// Creates an Identifier with an OID and empty name.
        /// </summary>
        /// <param name="oid"></param>
        public Identifier(string oid)
        {
            // The constructors store values as given, untrimmed and possibly null, unlike the
            // setters.
            _oid = oid;
            _name = "";
        }

        /// <summary>
        /// Creates an Identifier with an OID and name.
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="name"></param>
        public Identifier(string oid, string name)
        {
            _oid = oid;
            _name = name;
        }

        /// <summary>
        /// Object Identifier
        /// </summary>
        public string oid
        {
            get
            {
                return _oid;
            }
            set
            {
                // The setter trims, so " F.X " is stored as "F.X". Assigning null throws.
                _oid = value.Trim();
            }
        }

        /// <summary>
        /// Generic Identifier Name.
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value.Trim();
            }
        }
    }
}
