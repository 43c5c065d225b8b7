/*
 * Finds the sample files beside the test assembly and loads them the way a caller would, with a
 * ZLogger and an error string passed by ref. A failed load fails the test and shows the loader's
 * message.
 */
using System;
using System.IO;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using Xunit;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM.Tests
{
    /// <summary>
    /// The sample of examples/ReadClinicalData, copied beside the test assembly, loaded as a caller would.
    /// </summary>
    public static class Sample
    {
        public const string MetaDataFileName = "E1234_ODM_20260801_meta.xml";

        public static string path(string fileName)
        {
            return Path.Combine(AppContext.BaseDirectory, fileName);
        }

        public static string message()
        {
            // The file is read again on every call, so a test can edit its copy of the text
            // freely.
            return File.ReadAllText(path("SampleClinicalData.xml"));
        }

        public static ClinicalDataUtil loadClinicalData()
        {
            return loadClinicalData(message());
        }

        public static ClinicalDataUtil loadClinicalData(string message)
        {
            ClinicalDataUtil clinicalDataUtil = new ClinicalDataUtil(new ZLogger());
            string errorMsg = "";
            // The loader's error text becomes the assertion message if loading fails.
            Assert.True(clinicalDataUtil.loadClinicalData(message, ref errorMsg), errorMsg);
            return clinicalDataUtil;
        }

        public static MetaDataUtil loadMetaData()
        {
            MetaDataUtil metaDataUtil = new MetaDataUtil(new ZLogger());
            string errorMsg = "";
            Assert.True(metaDataUtil.loadMetaData(path(MetaDataFileName), ref errorMsg), errorMsg);
            return metaDataUtil;
        }
    }
}
