using System.Collections.Generic;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using Xunit;

namespace OPEN.Node.ODM.Tests
{
    public class ClinicalDataUtilTests
    {
        // J6
        [Fact]
        public void loadClinicalDataReadsTheMessageAndItsMetaData()
        {
            ClinicalDataUtil clinicalDataUtil = Sample.loadClinicalData();

            Assert.Equal("OPEN.E1234.000123", clinicalDataUtil.getODM().fileOid);
            Assert.Equal("Registration", clinicalDataUtil.getODM().openMessageType);
            Assert.Equal("STUDY.E1234", clinicalDataUtil.getMetaDataUtil().getStudy().oid);
            Assert.Equal(Sample.message(), clinicalDataUtil.getClinicalDataXml());
            Assert.Equal(2, clinicalDataUtil.userMap.Count);
            Assert.Equal("LOC.ZALVAFEN", clinicalDataUtil.auditRecord[0].location.oid);
            Assert.Equal(2, clinicalDataUtil.itemDataMap["ID.2192199"].Count);
            Assert.Equal(new List<string> { "793" }, clinicalDataUtil.getDemographyNameToIdMap()[ZAppBlock.PT_DOB]);
        }

        [Fact]
        public void loadClinicalDataWithoutItsMetaDataFileFailsWithAMessage()
        {
            ClinicalDataUtil clinicalDataUtil = new ClinicalDataUtil(new ZLogger());
            string errorMsg = "";

            Assert.False(clinicalDataUtil.loadClinicalData(Sample.message().Replace(Sample.MetaDataFileName, "E9999_ODM_20260801_meta.xml"), ref errorMsg));
            Assert.Contains("Metadata file (E9999_ODM_20260801_meta.xml) not found", errorMsg);
        }
    }
}
