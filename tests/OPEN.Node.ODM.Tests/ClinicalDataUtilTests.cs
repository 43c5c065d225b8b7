/*
 * These tests load the sample clinical-data message into a ClinicalDataUtil and read it back
 * through the util's getters, maps and lookups. They cover the ODM tree, item-data searches,
 * header and demography building, users, locations, override approvals, prerequisites, ancillary
 * registrations and small helpers. Most tests share the util built in the field initializer. A
 * test that needs different input edits the sample text with Replace and loads its own util
 * through Sample.loadClinicalData. The values helper flattens item data to strings, so one list
 * assertion checks both the content and the order of the results.
 */
using System.Collections.Generic;
using System.Linq;
using com.Jalvato.ZALVAFEN.zdk.app;
using com.Jalvato.ZALVAFEN.OPEN.Node.ODM;
using Xunit;

namespace com.Jalvato.ZALVAFEN.OPEN.Node.ODM.Tests
{
    public class ClinicalDataUtilTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each Fact, so each test gets a freshly loaded
        /// util. A change to its maps, such as the Insert in the demography test, stays inside that
        /// one test.
        /// </summary>
        private readonly ClinicalDataUtil clinicalDataUtil = Sample.loadClinicalData();

        private static List<string> values(List<ItemData> itemDataList)
        {
            // Each ItemData becomes "groupOid#repeatKey=value". For example, the value Asian in
            // repeat 2 of IG.Standard_Race gives "IG.Standard_Race#2=Asian". The input order is
            // kept.
            return itemDataList.Select(itemData => itemData.itemGroupData.oid + "#" + itemData.itemGroupRepeatKey + "=" + itemData.value).ToList();
        }

        [Fact]
        public void loadClinicalDataReadsTheMessageAndJoinsItToTheODM()
        {
            Assert.Equal("OPEN.E1234.000123", clinicalDataUtil.getODM().fileOid);
            Assert.Equal("Registration", clinicalDataUtil.getODM().openMessageType);
            Assert.Equal("STUDY.E1234", clinicalDataUtil.getMetaDataUtil().getStudy().oid);
            // The util is expected to hand back the exact message text it was given.
            Assert.Equal(Sample.message(), clinicalDataUtil.getClinicalDataXml());
            Assert.Equal("LOC.ZALVAFEN", clinicalDataUtil.auditRecord[0].location.oid);
            // Item ID.2192199 has two entries, one for each race repeat.
            Assert.Equal(2, clinicalDataUtil.itemDataMap["ID.2192199"].Count);
            // The demography map's id lists hold "793" with no "ID." prefix, while itemDataMap is
            // keyed by "ID.793".
            Assert.Equal(new List<string> { "793" }, clinicalDataUtil.getDemographyNameToIdMap()[ZAppBlock.PT_DOB]);

            ODM odm = clinicalDataUtil.getODM();
            // The util and the ODM share one user map instance.
            Assert.Same(clinicalDataUtil.userMap, odm.userMap);
            // Assert.Equal on Keys compares sequences, so the OIDs must also come out in this
            // order.
            Assert.Equal(new[] { "USER.10001", "USER.20002" }, odm.userMap.Keys);
            Assert.Equal(new[] { "LOC.MN001", "LOC.ZALVAFEN" }, odm.locationMap.Keys);
            Assert.Equal("123456", odm.clinicalDataMap["STUDY.E1234"].subjectDataMap["123456"].subjectKey);

            string errorMsg = "";
            // The constructor without a logger must load the same message successfully.
            Assert.True(new ClinicalDataUtil().loadClinicalData(Sample.message(), ref errorMsg), errorMsg);

            // This moves the default namespace declaration to the front of the ODM start tag, so
            // loading must not depend on where xmlns appears.
            string namespaceFirst = Sample.message().Replace(" xmlns=\"http://www.cdisc.org/ns/odm/v1.3\">", ">").Replace("<ODM ", "<ODM xmlns=\"http://www.cdisc.org/ns/odm/v1.3\" ");
            Assert.Equal("Registration", Sample.loadClinicalData(namespaceFirst).getODM().openMessageType);
        }

        [Fact]
        public void eachAuditRecordKeepsItsOwnValues()
        {
            // A second SubjectData is added just before the closing ClinicalData tag, with its own
            // user, location and timestamp.
            string secondSubject = "<SubjectData SubjectKey=\"123457\"><AuditRecord><UserRef UserOID=\"USER.20002\"/><LocationRef LocationOID=\"LOC.MN001\"/>"
                + "<DateTimeStamp>2026-08-02T14:25:00</DateTimeStamp></AuditRecord></SubjectData>";
            ClinicalDataUtil twoSubjects = Sample.loadClinicalData(Sample.message().Replace("</ClinicalData>", secondSubject + "</ClinicalData>"));

            // The audit records are expected in document order, and each one keeps its own person,
            // location and timestamp.
            Assert.Equal(new[] { "USER.10001@LOC.ZALVAFEN@2026-08-02T14:20:00", "USER.20002@LOC.MN001@2026-08-02T14:25:00" },
                twoSubjects.auditRecord.Select(auditRecord => auditRecord.person.oid + "@" + auditRecord.location.oid + "@" + auditRecord.dateTimeStamp));
        }

        [Fact]
        public void loadClinicalDataWithoutItsMetaDataFileFailsWithAMessage()
        {
            ClinicalDataUtil absent = new ClinicalDataUtil(new ZLogger());
            string errorMsg = "";

            // Renaming the metadata file in the message to one that is absent makes loading return
            // false. The error message then names the missing file.
            Assert.False(absent.loadClinicalData(Sample.message().Replace(Sample.MetaDataFileName, "E9999_ODM_20260801_meta.xml"), ref errorMsg));
            Assert.Contains("Metadata file (E9999_ODM_20260801_meta.xml) not found", errorMsg);
        }

        [Fact]
        public void theClinicalDataTreeIsWalkedFromEachLevel()
        {
            SubjectData subjectData = clinicalDataUtil.getClinicalData().subjectDataMap["123456"];
            Assert.Equal("LOC.MN001", subjectData.site.oid);
            Assert.Equal("USER.20002", subjectData.investigator.oid);
            Assert.Equal("USER.10001", subjectData.auditRecord.person.oid);
            Assert.Equal("STUDY.E1234", clinicalDataUtil.getClinicalData("STUDY.E1234").studyOid);
            Assert.Equal("123456", clinicalDataUtil.getSubjectData("123456").subjectKey);
            // The study event data is linked to the same StudyEvent instance that the metadata
            // util holds.
            Assert.Same(clinicalDataUtil.getMetaDataUtil().getStudyEvent("SE.REGISTRATION"), clinicalDataUtil.getStudyEventData("SE.REGISTRATION").metaData);

            FormData formData = clinicalDataUtil.getFormData("F.3001234.1");
            Assert.Equal("Insert", formData.transactionType);
            Assert.Equal(2, formData.itemGroupDataMap["IG.Standard_Race"].Count);
            // The overload without arguments returns the same form here.
            Assert.Equal("F.3001234.1", clinicalDataUtil.getFormData().oid);
            Assert.Equal(new List<string> { "IG.Standard_Race#1=White", "IG.Standard_Race#2=Asian" }, values(clinicalDataUtil.getItemData("ID.2192199")));
            // Repeat keys are strings, in document order.
            Assert.Equal(new[] { "1", "2" }, clinicalDataUtil.getItemGroupData("IG.Standard_Race").Select(itemGroupData => itemGroupData.itemGroupRepeatKey));
            ItemData gender = clinicalDataUtil.getItemDataList()["ID.2200604"][0];
            Assert.Equal("F", gender.value);
            Assert.Equal("GENDER", gender.item.name);
            Assert.Equal("123456", gender.subjectKey);
            Assert.Equal("Standard_Demographics", gender.itemGroup.name);
            // ID.793 also appears in another group, yet the item group data of its first entry
            // holds only its own ID.793.
            Assert.Single(clinicalDataUtil.itemDataMap["ID.793"][0].itemGroupData.itemDataMap["ID.793"]);

            // The ToString checks match exact label text, including the two spaces before "=" in
            // subjectKey.
            string odm = clinicalDataUtil.getODM().ToString();
            Assert.Contains("userMap = User", odm);
            Assert.Contains("locationMap = Location", odm);
            Assert.Contains("clinicalDataMap = clinicalData", odm);
            Assert.Contains("subjectKey  = 123456", subjectData.ToString());
            Assert.Contains("value = Asian", clinicalDataUtil.getItemGroupData("IG.Standard_Race")[1].ToString());
            Assert.Contains("overrideApprovalList", formData.ToString());
        }

        [Fact]
        public void aSubjectWithoutASiteRefHasNoSite()
        {
            // The SiteRef is removed, and every USER.20002 reference is rewritten to the location
            // OID LOC.MN001.
            string message = Sample.message().Replace("<SiteRef LocationOID=\"LOC.MN001\"/>", "").Replace("USER.20002", "LOC.MN001");

            SubjectData subjectData = Sample.loadClinicalData(message).getSubjectData();

            Assert.Equal("LOC.MN001", subjectData.investigator.oid);
            // The site object is still present, but its oid is null.
            Assert.Null(subjectData.site.oid);
        }

        [Fact]
        public void itemDataIsFoundByGroupItemAndRepeatKey()
        {
            // The group is named without the "IG." prefix, and the item by its OID.
            Assert.Equal(new List<string> { "IG.Header#1=20080215" }, values(clinicalDataUtil.getItemDataByIGNameOID("Header", "ID.793")));
            // The repeat key is passed here as a string.
            Assert.Equal(new List<string> { "IG.Standard_Race#2=Asian" }, values(clinicalDataUtil.getItemDataByIGNameOIDRepeat("Standard_Race", "ID.2192199", "2")));
            Assert.Equal(new List<string> { "IG.Standard_Race#1=White" }, values(clinicalDataUtil.getItemDataByIGNameINameRepeat("Standard_Race", "RACE", "1")));
            Assert.Equal(2, clinicalDataUtil.getItemDataByIName("PATIENT_SSN").Count);
            // PATIENT_SSN is stored in two groups, and both entries come back in this order.
            Assert.Equal(new List<string> { "IG.Header#1=999-99-9999", "IG.Standard_Patient_Identifier#1=999-99-9999" }, values(clinicalDataUtil.getItemDataByQName("PATIENT_SSN")));
            Assert.Equal(new List<string> { "IG.Standard_Race#1=White", "IG.Standard_Race#2=Asian" }, values(clinicalDataUtil.getItemDataByMNameQName("Standard_Race", "RACE")));
            // This overload takes the repeat as an int, so 2 picks the second race entry.
            Assert.Equal(new List<string> { "IG.Standard_Race#2=Asian" }, values(clinicalDataUtil.getItemDataByMNameQNameRepeat("Standard_Race", "RACE", 2)));
            // With -1, the single Header entry of repeat 1 is still returned.
            Assert.Equal(new List<string> { "IG.Header#1=20080215" }, values(clinicalDataUtil.getItemDataByMNameQIdRepeat("Header", "ID.793", -1)));
            Assert.Equal(new List<string> { "IG.Standard_Race#2=Asian" }, values(clinicalDataUtil.getItemDataByMNameQIdRepeat("Standard_Race", "ID.2192199", 2)));
            Assert.Equal(2, clinicalDataUtil.getItemDataMaxRepeat("Standard_Race", "ID.2192199"));
            // The study is given without the "STUDY." prefix.
            Assert.Equal(new List<string> { "IG.Standard_Demographics#1=20080215" }, values(clinicalDataUtil.getItemDataListByItemItemGroupStudy("ID.793", "IG.Standard_Demographics", "E1234")));
        }

        [Fact]
        public void lookUpsByGroupLeaveTheLoadedItemDataInPlace()
        {
            clinicalDataUtil.getItemDataMaxRepeat("Standard_Race", "ID.2192199");
            clinicalDataUtil.getItemDataByMNameQName("Standard_Race", "RACE");

            // With a null group and -1, both ID.793 entries are found. This shows that the earlier
            // group lookups did not remove any loaded item data.
            Assert.Equal(2, clinicalDataUtil.getItemDataByMNameQIdRepeat(null, "ID.793", -1).Count);
            Assert.Equal(new[] { "White", "Asian" }, clinicalDataUtil.getStandardDemographyObject().raceArray);
            Assert.Single(clinicalDataUtil.getItemDataListByOverrideCode("AGE01", "F.3001234.1"));
        }

        [Fact]
        public void headerDataComesFromTheHeaderItemsAndTheTreatingInvestigator()
        {
            HeaderData headerData = clinicalDataUtil.getHeaderData();

            // In the header the initials come as one value, while Demography below holds them one
            // letter per field.
            Assert.Equal("JQD", headerData.initial);
            Assert.Equal("20080215", headerData.DOB);
            Assert.Equal("999-99-9999", headerData.SSN);
            // The treating physician and site are expected to come from the treating
            // investigator's user record.
            Assert.Equal("John Smith", headerData.treatingPhysician);
            Assert.Equal("Lakeside Cancer Center", headerData.treatingSite);
            Assert.Equal("PATIENT_INITIALS", headerData.metaData.initialItem.name);
            Assert.Contains("name = PATIENT_DOB", headerData.ToString());
        }

        [Fact]
        public void standardDemographyIsReadThroughThePublicIdMapping()
        {
            Demography demography = clinicalDataUtil.getStandardDemographyObject();

            Assert.Equal("D", demography.lastInitial);
            Assert.Equal("J", demography.firstInitial);
            Assert.Equal("Q", demography.middleInitial);
            Assert.Equal("999-99-9999", demography.patientSsn);
            Assert.Equal("H-4711", demography.patientHospitalNbr);
            Assert.Equal("Not Hispanic or Latino", demography.ethnicity);
            Assert.Equal("F", demography.gender);
            // The DOB value "20080215", mapped through id "793", is expected to become the date
            // 2008-02-15.
            Assert.Equal(new System.DateTime(2008, 2, 15), demography.patientDateOfBirth);
            Assert.Equal("USA", demography.countryOfResidence);
            Assert.Equal("55901", demography.zipCode);
            Assert.Equal(new[] { "White", "Asian" }, demography.raceArray);
            Assert.Equal(new[] { "Private Insurance" }, demography.methodOfPaymentArray);
            // The map has 12 entries, one for each demography attribute name in ZAppBlock.
            Assert.Equal(12, clinicalDataUtil.getDemographyNameToIdMap().Count);
        }

        [Fact]
        public void standardDemographyTakesTheFirstMappedIdInTheDataAndNeedsNoDateOfBirth()
        {
            // Id "2006416" is put ahead of the zip code's mapped id. Zip code must stay 55901, so
            // a mapped id with no item data is passed over for the next one in the list.
            clinicalDataUtil.getDemographyNameToIdMap()[ZAppBlock.ZIPCODE].Insert(0, "2006416");
            Assert.Equal("55901", clinicalDataUtil.getStandardDemographyObject().zipCode);

            // Both ID.793 values are blanked. Gender must still be read, and the date of birth
            // stays default(DateTime).
            Demography withoutDob = Sample.loadClinicalData(Sample.message().Replace("Value=\"20080215\"", "Value=\"\"")).getStandardDemographyObject();
            Assert.Equal("F", withoutDob.gender);
            Assert.Equal(default(System.DateTime), withoutDob.patientDateOfBirth);
        }

        [Fact]
        public void usersAndLocationsAreFoundByOidCtepIdAndType()
        {
            User registrar = clinicalDataUtil.getUser("USER.10001");
            Assert.Equal("Site Registrar,Research Nurse", registrar.openUserType_CSL);
            // The CTEP id of USER.10001 is expected to be "10001".
            Assert.Equal("10001", registrar.getCtepId());
            Assert.Equal("Lakeside", registrar.city);
            // A user's location is the same instance the util returns for that OID.
            Assert.Same(clinicalDataUtil.getLocation("LOC.MN001"), registrar.location);
            Assert.Same(registrar, clinicalDataUtil.getUserByCtepId("10001"));
            // The lower-case type "treating investigator" must still match.
            Assert.Equal(new[] { "USER.20002" }, clinicalDataUtil.getUsersByOpenUserType("treating investigator").Select(user => user.oid));
            Assert.Equal(new[] { "USER.10001" }, clinicalDataUtil.getSiteRegistrars().Select(user => user.oid));
            // The distinct user types are expected in this order, across all users.
            Assert.Equal(new List<string> { "Site Registrar", "Research Nurse", "Treating Investigator" }, clinicalDataUtil.getAvailableOpenUserTypes());
            Assert.Equal("MN001", clinicalDataUtil.locationMap["LOC.MN001"].getCtepId());
            Assert.Equal("Registering Site", clinicalDataUtil.getLocation("LOC.MN001").OPENLocationType);
        }

        [Fact]
        public void theMessageNamesItsProtocolSubjectAndMetaDataFile()
        {
            Assert.Equal("E1234", clinicalDataUtil.getProtocol());
            Assert.Equal("123456", clinicalDataUtil.getTrackingNumber());
            // The metadata file name from the message resolves to a full path beside the test
            // assembly.
            Assert.Equal(Sample.path(Sample.MetaDataFileName), clinicalDataUtil.getMetaDataFileName());
            Assert.Equal("v." + Sample.MetaDataFileName, clinicalDataUtil.getMetaDataVersionOid());
            // The date string is expected to match the date segment of the metadata file name.
            Assert.Equal("20260801", clinicalDataUtil.getMetaDataOpenVersionDateString());
        }

        [Fact]
        public void overrideApprovalsLeadToTheirItemData()
        {
            List<OverrideApproval> approvals = clinicalDataUtil.getOverrideApprovalList("F.3001234.1");
            // Approvals come back in document order for the named form.
            Assert.Equal(new[] { "AGE01", "ZIP02" }, approvals.Select(approval => approval.overrideCode));
            Assert.Equal(new[] { "Approved", "Pending" }, approvals.Select(approval => approval.overrideStatus));
            // The status date of the second approval is parsed to a DateTime.
            Assert.Equal(new System.DateTime(2026, 8, 2, 13, 30, 0), approvals[1].statusDate);
            Assert.Equal("123456", approvals[1].subjectData.subjectKey);
            // The first override item of each approval is paired with its group and item OIDs.
            Assert.Equal(new[] { "IG.Header/ID.793", "IG.Standard_Demographics/ID.2006415" }, approvals.Select(approval => approval.overrideItems[0].itemGroupOID + "/" + approval.overrideItems[0].itemOID));

            // Looking up by failure message and by override code both lead to the same item data.
            Assert.Equal(new List<string> { "IG.Header#1=20080215" }, values(clinicalDataUtil.getItemDataListByOverrideFailureMessage("Patient must be at least 18 years old", "F.3001234.1")));
            Assert.Equal(new List<string> { "IG.Header#1=20080215" }, values(clinicalDataUtil.getItemDataListByOverrideCode("AGE01", "F.3001234.1")));
            Assert.Equal(new List<string> { "IG.Standard_Demographics#1=55901" }, values(clinicalDataUtil.getItemDataListByOverrideFailureMessage("Zip code must be in the registering site's state", "F.3001234.1")));
            Assert.Equal(new List<string> { "IG.Standard_Demographics#1=55901" }, values(clinicalDataUtil.getItemDataListByOverrideCode("ZIP02", "F.3001234.1")));
        }

        [Fact]
        public void overrideApprovalsStayWithTheirFormAndMayNameItemsWithoutData()
        {
            string otherForm = "<FormData FormOID=\"F.3001299.1\" TransactionType=\"Insert\"><OverrideApproval><OverrideStatus>Pending</OverrideStatus>"
                + "<OverrideCode>PID03</OverrideCode><OverrideItems><OverrideItem ItemGroupOID=\"IG.Standard_Patient_Identifier\" ItemOID=\"ID.2179705\"/>"
                + "<OverrideItem ItemGroupOID=\"IG.Standard_Patient_Identifier\" ItemOID=\"ID.780\"/></OverrideItems></OverrideApproval></FormData>";
            // A second form with its own approval is inserted before the study event ends, and the
            // zip code item data is removed.
            string message = Sample.message().Replace("</StudyEventData>", otherForm + "</StudyEventData>").Replace("<ItemData ItemOID=\"ID.2006415\" Value=\"55901\"/>", "");
            ClinicalDataUtil twoForms = Sample.loadClinicalData(message);

            // The first form's approvals are not mixed with the other form's approval.
            Assert.Equal(new[] { "AGE01", "ZIP02" }, twoForms.getOverrideApprovalList("F.3001234.1").Select(approval => approval.overrideCode));
            OverrideApproval otherFormsApproval = Assert.Single(twoForms.getOverrideApprovalList("F.3001299.1"));
            Assert.Equal("PID03", otherFormsApproval.overrideCode);
            // Override items are kept even when the message has no item data for them.
            Assert.Equal(new[] { "ID.2179705", "ID.780" }, otherFormsApproval.overrideItems.Select(overrideItem => overrideItem.itemOID));
            // ZIP02 now points to removed item data, and the lookup yields an empty list.
            Assert.Empty(twoForms.getItemDataListByOverrideCode("ZIP02", "F.3001234.1"));
        }

        [Fact]
        public void preRequisitesAreTheMandatoryItemsOfMandatoryItemGroups()
        {
            MetaDataUtil metaDataUtil = clinicalDataUtil.getMetaDataUtil();

            // A group counts as a prerequisite only if it is mandatory. These results come from
            // all studies.
            Assert.Equal(new[] { "IG.Header", "IG.Ancillary_Consent" }, metaDataUtil.getPreRequisiteItemGroups().Select(itemGroup => itemGroup.oid));
            // The study is matched here as the lower-case "e1234".
            Assert.Equal(new[] { "IG.Header" }, metaDataUtil.getPreRequisiteItemGroupsByStudy("e1234").Select(itemGroup => itemGroup.oid));
            // Only mandatory items of those groups are returned, in this order.
            Assert.Equal(new[] { "Header/ID.2001039", "Header/ID.793", "Ancillary_Consent/ID.2001100" }, metaDataUtil.getPreRequisiteItems().Select(item => item.itemGroup.name + "/" + item.oid));
            Assert.Equal(new[] { "ID.2001100" }, metaDataUtil.getPreRequisiteItemsByStudy("S5678").Select(item => item.oid));
            Assert.Equal(new List<string> { "IG.Header#1=JQD", "IG.Header#1=20080215", "IG.Ancillary_Consent#1=Yes" }, values(clinicalDataUtil.getPreRequisiteItemDataList()));
            // Only the S5678 prerequisite item has data here, so it is the only entry.
            Assert.Equal(new List<string> { "IG.Ancillary_Consent#1=Yes" }, values(clinicalDataUtil.getPreRequisiteItemDataListByStudy("S5678")));
        }

        [Fact]
        public void theDataEntryPersonAndLocationComeFromTheAuditRecord()
        {
            Assert.Equal("Jane Registrar", clinicalDataUtil.getDataEntryPerson().fullName);
            Assert.Equal("LOC.ZALVAFEN", clinicalDataUtil.getDataEntryLocation().oid);
            // Expected true for this sample, whose audit record location is LOC.ZALVAFEN.
            Assert.True(clinicalDataUtil.isZALVAFENDataEntryPerson());
        }

        [Fact]
        public void ancillaryRegistrationsMarkedDoNotProcessAreLeftOut()
        {
            // The null entry checks that each ancillary method skips missing registrations.
            OpenRegistration[] ancillaries = new OpenRegistration[]
            {
                new OpenRegistration { protocolNbr = "S5678", action = "Create" },
                null,
                new OpenRegistration { protocolNbr = "S9012", action = "Do Not Process" },
            };

            Assert.Equal("Do Not Process", clinicalDataUtil.getActionByAncillaryStudy(ancillaries, "S9012"));
            // The protocol number is compared case-sensitively. No match gives "" rather than
            // null.
            Assert.Equal("", clinicalDataUtil.getActionByAncillaryStudy(ancillaries, "s9012"));
            // The action "Do Not Process" differs in case from ZAppBlock.DO_NOT_PROCESS, yet it is
            // still left out.
            Assert.Equal(new List<string> { "S5678" }, clinicalDataUtil.getAncillaryStudiesToProcess(ancillaries));
            Assert.Equal(new List<string> { "S5678", "S9012" }, clinicalDataUtil.getAncillaryStudies(ancillaries));
            // An empty array gives null, not an empty list.
            Assert.Null(clinicalDataUtil.getAncillaryStudies(new OpenRegistration[0]));
        }

        [Fact]
        public void theRequestXmlCarriesTheClinicalDataMessageUnescaped()
        {
            OdmData odmData = new OdmData { openClinicalData = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ODM FileOID=\"F1\"/>" };

            string requestXml = clinicalDataUtil.getRequestXml(new OpenRequest(), new OpenRegistration { protocolNbr = "E1234", action = "Create" }, odmData);

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", requestXml);
            Assert.Contains("<protocolNbr>E1234</protocolNbr>", requestXml);
            // The clinical data is embedded without its XML declaration and without escaping its
            // markup.
            Assert.Contains("<openClinicalData><ODM FileOID=\"F1\"/></openClinicalData>", requestXml);
            // The OdmData passed in keeps its declaration, so the call leaves its input unchanged.
            Assert.StartsWith("<?xml", odmData.openClinicalData);
        }

        [Fact]
        public void helpersBuildXmlQuoteXPathAndConvertTimes()
        {
            // Each dictionary pair becomes an otherValue element inside the named root element.
            Assert.Equal("<values><otherValue name=\"a\" value=\"1\" /></values>", clinicalDataUtil.convertToXml(new Dictionary<string, string> { { "a", "1" } }, "values"));
            Assert.Equal("'E1234'", ClinicalDataUtil.GenerateConcatForXPath("E1234"));
            // Worked example for O'Brien "Jr": the text is split at every quote, each quote
            // character is wrapped in the other kind of quote, and an empty literal closes the
            // concat.
            Assert.Equal("concat('O', \"'\", 'Brien ', '\"', 'Jr', '\"', '')", ClinicalDataUtil.GenerateConcatForXPath("O'Brien \"Jr\""));
            System.DateTime utc = new System.DateTime(2026, 8, 2, 12, 0, 0);
            // The input time is treated as UTC and converted to local time.
            Assert.Equal(System.DateTime.SpecifyKind(utc, System.DateTimeKind.Utc).ToLocalTime(), clinicalDataUtil.getLocalDateTime(utc));
        }

        [Fact]
        public void blankOrUnknownKeysFindNothing()
        {
            // A whitespace-only group name or an empty item name finds nothing.
            Assert.Empty(clinicalDataUtil.getItemDataByIGNameIName(" ", "RACE"));
            Assert.Empty(clinicalDataUtil.getItemDataByIGNameIName("Standard_Race", ""));
            Assert.Empty(clinicalDataUtil.getItemDataByIGNameOIDRepeat("Standard_Race", "ID.2192199", " "));
            // A whitespace or null repeat key returns an empty list, not null.
            Assert.Empty(clinicalDataUtil.getItemDataByIGNameINameRepeat("Standard_Race", "RACE", null));
            Assert.Null(clinicalDataUtil.getUserByCtepId("99999"));
            Assert.Null(clinicalDataUtil.getUser("USER.99999"));
            // An unknown OID gives a new Location with a null oid, and the util does not add it to
            // locationMap.
            Location unknown = clinicalDataUtil.getLocation("LOC.UNKNOWN");
            Assert.Null(unknown.oid);
            Assert.DoesNotContain(unknown, clinicalDataUtil.locationMap.Values);
        }
    }
}
