using System.Collections.Generic;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using Xunit;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM.Tests
{
    public class MetaDataUtilTests
    {
        // J1
        [Fact]
        public void loadMetaDataReadsTheStudyTree()
        {
            MetaDataUtil metaDataUtil = Sample.loadMetaData();

            Assert.True(metaDataUtil.isMetaDataFileFound());
            Assert.Equal("E1234", metaDataUtil.getStudy().name);
            Assert.Same(metaDataUtil.getStudy(), metaDataUtil.getStudy("STUDY.E1234"));
            MetaDataVersion metaDataVersion = metaDataUtil.getMetaDataVersion("v." + Sample.MetaDataFileName);
            Assert.Equal("STUDY.E1234", metaDataVersion.studyOid);
            Assert.Same(metaDataVersion, metaDataUtil.getStudyEvent("SE.REGISTRATION").metaDataVersion);
            Assert.Equal("3001234", metaDataUtil.getForm().publicId);
            Assert.Same(metaDataUtil.getForm("F.3001234.1"), metaDataUtil.getItemGroup("IG.Header").form);
            Assert.Equal("Yes", metaDataUtil.getItemGroup("IG.Standard_Race").repeating);
            Assert.Equal(2, metaDataUtil.getItems("ID.793").Count);
            Assert.Same(metaDataUtil.getItemGroup("IG.Standard_Demographics"), metaDataUtil.getItemsByGroupOidAndItemID("IG.Standard_Demographics", "ID.793")[0].itemGroup);
            Assert.Equal(2, metaDataUtil.getCodeList("CL.Gender").codeListItemList.Count);
            Header header = metaDataUtil.getHeader();
            Assert.Equal("ID.2001039", header.initialItem.oid);
            Assert.Equal("ID.62749", header.treatingDrItem.oid);
            Assert.Equal("Snapshot", metaDataUtil.getODM().fileType);
            Assert.Equal("E1234_ODM_20260801_meta", metaDataUtil.getMetadataFileName());
            Assert.Equal(Sample.path(Sample.MetaDataFileName), metaDataUtil.getMetaFilePathWithFileName());
        }

        [Fact]
        public void loadMetaDataOfAnAbsentFileFailsWithAMessage()
        {
            MetaDataUtil metaDataUtil = new MetaDataUtil(new ZLogger());
            string errorMsg = "";

            Assert.False(metaDataUtil.loadMetaData(Sample.path("absent.xml"), ref errorMsg));
            Assert.False(metaDataUtil.isMetaDataFileFound());
            Assert.Contains("absent.xml\" is not found", errorMsg);
        }
    }
}
