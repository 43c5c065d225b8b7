// Stand-in for the ZALVAFEN zdk (com.Jalvato.ZALVAFEN.zdk.*), which can't be had here.
// It holds only the members this library calls: ZLogger, ZString and ZAppBlock, written from their callers.
// The namespaces zdk.data, zdk.io, zdk.log and zdk.xml are imported by the library but none of their types is used.

using System;
using System.Globalization;

namespace com.Jalvato.ZALVAFEN.zdk.data { }
namespace com.Jalvato.ZALVAFEN.zdk.io { }
namespace com.Jalvato.ZALVAFEN.zdk.log { }
namespace com.Jalvato.ZALVAFEN.zdk.xml { }

namespace com.Jalvato.ZALVAFEN.zdk.app
{
    /// <summary>
    /// Logger handed in by the library's caller; writes each message as one line to standard error.
    /// </summary>
    public class ZLogger
    {
        public ZLogger()
        {
        }

        public void logMessage(string message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>
    /// String helpers.
    /// </summary>
    public static class ZString
    {
        /// <summary>
        /// Converts an ISO 8601 date time; an empty or unparsable value gives DateTime.MinValue.
        /// </summary>
        public static DateTime convertDateTime(string value)
        {
            DateTime dateTime;
            if (isEmpty(value) || !DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateTime))
            {
                return DateTime.MinValue;
            }
            return dateTime;
        }

        public static bool isEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool StrIsEmpty(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static string convertNull(string value)
        {
            return value == null ? "" : value;
        }

        public static string getStackTraceAsString(Exception e)
        {
            return e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace;
        }
    }

    /// <summary>
    /// Application constants: the demography attribute names of DemographicsPublicIdMapping.xml,
    /// the ZALVAFEN location OID and the ancillary action that is not processed.
    /// </summary>
    public static class ZAppBlock
    {
        public const string LAST_INITIAL = "LAST_INITIAL";
        public const string FIRST_INITIAL = "FIRST_INITIAL";
        public const string MIDDLE_INITIAL = "MIDDLE_INITIAL";
        public const string PT_SSN = "SSN";
        public const string PT_HOSPITAL_NBR = "HOSPITAL_NBR";
        public const string ETHNICITY = "ETHNICITY";
        public const string GENDER = "GENDER";
        public const string PT_DOB = "DOB";
        public const string COUNTRY_RES = "COUNTRY_RES";
        public const string ZIPCODE = "ZIPCODE";
        public const string RACE = "RACE";
        public const string PAYMENT_METHOD = "PAYMENT_METHOD";

        public const string LOC_ZALVAFEN = "LOC.ZALVAFEN";

        public const string DO_NOT_PROCESS = "DO NOT PROCESS";
    }
}
