/*
 * These tests load the sample metadata file through MetaDataUtil and check its study tree, code
 * lists, study-scoped queries and persistence. Each test loads its own util through
 * Sample.loadMetaData. The persist test uses a local IHibernate that records every saved object in
 * order. It can therefore check what is saved and in what order, without a real session.
 */
using System.Collections.Generic;
using System.Linq;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using Xunit;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM.Tests
{
    public class MetaDataUtilTests
    {
        [Fact]
        public void loadMetaDataReadsTheStudyTree()
        {
            MetaDataUtil metaDataUtil = Sample.loadMetaData();

            Assert.True(metaDataUtil.isMetaDataFileFound());
            Assert.Equal("E1234", metaDataUtil.getStudy().name);
            // The getStudy overload with no OID returns the same study as the lookup by OID.
            Assert.Same(metaDataUtil.getStudy(), metaDataUtil.getStudy("STUDY.E1234"));
            MetaDataVersion metaDataVersion = metaDataUtil.getMetaDataVersion("v." + Sample.MetaDataFileName);
            Assert.Equal("STUDY.E1234", metaDataVersion.studyOid);
            // Study events and item groups are linked by reference to their metadata version and
            // form.
            Assert.Same(metaDataVersion, metaDataUtil.getStudyEvent("SE.REGISTRATION").metaDataVersion);
            Assert.Equal("3001234", metaDataUtil.getForm().publicId);
            Assert.Same(metaDataUtil.getForm("F.3001234.1"), metaDataUtil.getItemGroup("IG.Header").form);
            Assert.Equal("Yes", metaDataUtil.getItemGroup("IG.Standard_Race").repeating);
            // ID.793 has one item definition in each of two groups.
            Assert.Equal(2, metaDataUtil.getItems("ID.793").Count);
            Assert.Same(metaDataUtil.getItemGroup("IG.Standard_Demographics"), metaDataUtil.getItemsByGroupOidAndItemID("IG.Standard_Demographics", "ID.793")[0].itemGroup);
            Assert.Equal(2, metaDataUtil.getCodeList("CL.Gender").codeListItemList.Count);
            Header header = metaDataUtil.getHeader();
            Assert.Equal("ID.2001039", header.initialItem.oid);
            Assert.Equal("ID.62749", header.treatingDrItem.oid);
            Assert.Equal("Snapshot", metaDataUtil.getODM().fileType);
            // The file name is returned without its directory or extension.
            Assert.Equal("E1234_ODM_20260801_meta", metaDataUtil.getMetadataFileName());
            Assert.Equal(Sample.path(Sample.MetaDataFileName), metaDataUtil.getMetaFilePathWithFileName());
        }

        [Fact]
        public void loadMetaDataOfAnAbsentFileFailsWithAMessage()
        {
            MetaDataUtil metaDataUtil = new MetaDataUtil(new ZLogger());
            string errorMsg = "";

            // An absent path makes loading return false and clears the found flag, and the error
            // message quotes the path.
            Assert.False(metaDataUtil.loadMetaData(Sample.path("absent.xml"), ref errorMsg));
            Assert.False(metaDataUtil.isMetaDataFileFound());
            Assert.Contains("absent.xml\" is not found", errorMsg);
        }

        [Fact]
        public void codedValuesAreDecodedThroughTheirCodeList()
        {
            MetaDataUtil metaDataUtil = Sample.loadMetaData();

            // The coded value "f" matches the code list entry for F, so decoding ignores case.
            Assert.Equal("Female", metaDataUtil.getTranslatedTextByCodeList("CL.Gender", "f"));
            Assert.Equal(1, metaDataUtil.getCodeListItemByCodedValue("CL.Gender", "M").rank);
            Assert.Equal("Male", metaDataUtil.getTranslatedTextByItemNCodedValue("IG.Standard_Demographics", "ID.2200604", "M"));
        }

        [Fact]
        public void metaDataIsQueriedByStudyItemGroupAndItem()
        {
            MetaDataUtil metaDataUtil = Sample.loadMetaData();

            // E1234 has five item groups. The sixth group saved in the persist test belongs to
            // S5678.
            Assert.Equal(5, metaDataUtil.getItemGroupsByStudy("E1234").Count);
            // The group name matches regardless of case. A group outside the named study gives
            // null.
            Assert.Equal("IG.Standard_Race", metaDataUtil.getItemGroupByModNameStudy("standard_race", "E1234").oid);
            Assert.Null(metaDataUtil.getItemGroupByModNameStudy("Standard_Race", "S5678"));
            Assert.Equal(new[] { "ID.2001100" }, metaDataUtil.getItemsByStudy("S5678").Select(item => item.oid));
            Assert.Equal(5, metaDataUtil.getItemsByItemGroupStudy("IG.Header", "E1234").Count);
            Assert.Empty(metaDataUtil.getItemsByItemGroupStudy("IG.Header", "S5678"));
            // A blank study name drops the study filter and returns all five Header items.
            Assert.Equal(5, metaDataUtil.getItemsByItemGroupStudy("IG.Header", " ").Count);
            Assert.Equal("Standard_Demographics", Assert.Single(metaDataUtil.getItemsByItemOidItemGroupStudy("ID.793", "IG.Standard_Demographics", "e1234")).itemGroup.name);
            Assert.Equal("Header", Assert.Single(metaDataUtil.getItemByMNameQId("IG.Header", "ID.780")).itemGroup.name);
            Assert.Equal("S5678", metaDataUtil.getStudyByItemGroup("IG.Ancillary_Consent"));
            Assert.Equal("S5678", metaDataUtil.getStudyByItemItemGroup("ID.2001100", "IG.Ancillary_Consent"));
            // One study is listed for each definition of the item, so duplicates stay.
            Assert.Equal(new List<string> { "E1234", "E1234" }, metaDataUtil.getStudiesByItem("ID.793"));
            Assert.Equal("0", metaDataUtil.getSignificantDigitsByItem("IG.Ancillary_Consent", "ID.2001100"));
            // The item is named by its number with no "ID." prefix, and ID.793 counts as
            // recurring.
            Assert.True(metaDataUtil.isRecurringItem("793"));
            Assert.False(metaDataUtil.isRecurringItem("2001039"));
            Assert.Equal("E1234", metaDataUtil.getMainStudyName(new OpenRegistration { protocolNbr = "E1234" }));
        }

        /// <summary>
        /// Keeps every saved object in call order. Its transaction and session methods do nothing,
        /// so the test only sees the calls to saveObject.
        /// </summary>
        private class RecordingHibernate : IHibernate
        {
            public List<object> saved = new List<object>();
            public void saveObject(object obj) { saved.Add(obj); }
            public void openTransaction() { }
            public void commitTransaction() { }
            public void rollbackTransaction() { }
            public void closeSession() { }
        }

        [Fact]
        public void persistSavesTheMetaDataThroughTheCallersSession()
        {
            MetaDataUtil metaDataUtil = Sample.loadMetaData();
            RecordingHibernate hibernate = new RecordingHibernate();
            // Starts with a non-empty value, so the test shows that a successful persist resets
            // the message to "".
            string errMsg = "not set";

            Assert.True(metaDataUtil.persist(hibernate, ref errMsg));
            Assert.Equal("", errMsg);
            // The ODM is saved first and the study second.
            Assert.Same(metaDataUtil.getODM(), hibernate.saved[0]);
            Assert.Same(metaDataUtil.getStudy(), hibernate.saved[1]);
            Assert.Equal(6, hibernate.saved.OfType<ItemGroup>().Count());
            Assert.Equal(18, hibernate.saved.OfType<Item>().Count());
            List<CodeList> codeLists = hibernate.saved.OfType<CodeList>().ToList();
            // Each code list item is saved as its own CodeList, M before F, and each is linked to
            // the gender item.
            Assert.Equal(new[] { "M=Male", "F=Female" }, codeLists.Select(codeList => codeList.codedValue + "=" + codeList.translatedText));
            Assert.All(codeLists, codeList => Assert.Equal("ID.2200604", codeList.item.oid));
        }
    }
}
