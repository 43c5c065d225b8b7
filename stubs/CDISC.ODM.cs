// Stand-in for the CDISC ODM 1.3 XmlSerializer classes (org.CDISC.ODM), which can't be had here.
// It holds only the elements and attributes that MetaDataUtil.loadMetaData reads; the serializer
// passes over the rest of an ODM 1.3 metadata file.

using System.Xml.Serialization;

namespace org.CDISC.ODM
{
    internal static class ODMNamespace
    {
        public const string URI = "http://www.cdisc.org/ns/odm/v1.3";
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    [XmlRoot("ODM", Namespace = ODMNamespace.URI, IsNullable = false)]
    public class ODM
    {
        [XmlElement("Study")] public ODMcomplexTypeDefinitionStudy[] Study;
        [XmlAttribute] public FileType FileType;
        [XmlAttribute] public Granularity Granularity;
        [XmlIgnore] public bool GranularitySpecified;
        [XmlAttribute] public string FileOID;
        [XmlAttribute] public System.DateTime CreationDateTime;
        [XmlAttribute] public System.DateTime AsOfDateTime;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionStudy
    {
        public ODMcomplexTypeDefinitionGlobalVariables GlobalVariables;
        [XmlElement("MetaDataVersion")] public ODMcomplexTypeDefinitionMetaDataVersion[] MetaDataVersion;
        [XmlAttribute] public string OID;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionGlobalVariables
    {
        public ODMcomplexTypeDefinitionStudyName StudyName;
        public ODMcomplexTypeDefinitionStudyDescription StudyDescription;
        public ODMcomplexTypeDefinitionProtocolName ProtocolName;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionStudyName
    {
        [XmlText] public string Value;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionStudyDescription
    {
        [XmlText] public string Value;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionProtocolName
    {
        [XmlText] public string Value;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionMetaDataVersion
    {
        public ODMcomplexTypeDefinitionProtocol Protocol;
        [XmlElement("StudyEventDef")] public ODMcomplexTypeDefinitionStudyEventDef[] StudyEventDef;
        [XmlElement("FormDef")] public ODMcomplexTypeDefinitionFormDef[] FormDef;
        [XmlElement("ItemGroupDef")] public ODMcomplexTypeDefinitionItemGroupDef[] ItemGroupDef;
        [XmlElement("ItemDef")] public ODMcomplexTypeDefinitionItemDef[] ItemDef;
        [XmlElement("CodeList")] public ODMcomplexTypeDefinitionCodeList[] CodeList;
        [XmlAttribute] public string OID;
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Description;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionProtocol
    {
        [XmlElement("StudyEventRef")] public ODMcomplexTypeDefinitionStudyEventRef[] StudyEventRef;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionStudyEventRef
    {
        [XmlAttribute] public string StudyEventOID;
        [XmlAttribute] public YesOrNo Mandatory;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionStudyEventDef
    {
        [XmlElement("FormRef")] public ODMcomplexTypeDefinitionFormRef[] FormRef;
        [XmlAttribute] public string OID;
        [XmlAttribute] public string Name;
        [XmlAttribute] public YesOrNo Repeating;
        [XmlAttribute] public EventType Type;
        [XmlAttribute] public string Category;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionFormRef
    {
        [XmlAttribute] public string FormOID;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionFormDef
    {
        [XmlElement("ItemGroupRef")] public ODMcomplexTypeDefinitionItemGroupRef[] ItemGroupRef;
        [XmlAttribute] public string OID;
        [XmlAttribute] public string Name;
        [XmlAttribute] public YesOrNo Repeating;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionItemGroupRef
    {
        [XmlAttribute] public string ItemGroupOID;
        [XmlAttribute(DataType = "positiveInteger")] public string OrderNumber;
        [XmlAttribute] public YesOrNo Mandatory;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionItemGroupDef
    {
        [XmlElement("ItemRef")] public ODMcomplexTypeDefinitionItemRef[] ItemRef;
        [XmlAttribute] public string OID;
        [XmlAttribute] public string Name;
        [XmlAttribute] public YesOrNo Repeating;
        [XmlAttribute] public string Domain;
        [XmlAttribute] public string SASDatasetName;
        [XmlAttribute] public string Purpose;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionItemRef
    {
        [XmlAttribute] public string ItemOID;
        [XmlAttribute(DataType = "positiveInteger")] public string OrderNumber;
        [XmlAttribute] public YesOrNo Mandatory;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionItemDef
    {
        public ODMcomplexTypeDefinitionExternalQuestion ExternalQuestion;
        public ODMcomplexTypeDefinitionCodeListRef CodeListRef;
        [XmlAttribute] public string OID;
        [XmlAttribute] public string Name;
        [XmlAttribute] public DataType DataType;
        [XmlAttribute(DataType = "positiveInteger")] public string Length;
        [XmlAttribute(DataType = "nonNegativeInteger")] public string SignificantDigits;
        [XmlAttribute] public string SASFieldName;
        [XmlAttribute] public string Origin;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionExternalQuestion
    {
        [XmlAttribute] public string Dictionary;
        [XmlAttribute] public string Version;
        [XmlAttribute] public string Code;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionCodeListRef
    {
        [XmlAttribute] public string CodeListOID;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionCodeList
    {
        /// <summary>
        /// Only CodeListItem is mapped into Items here, so the serializer skips EnumeratedItem and
        /// ExternalCodeList children and a code list made of them comes back with Items null; in
        /// the ODM 1.3 schema a CodeList may hold any one of those three kinds.
        /// </summary>
        [XmlElement("CodeListItem", typeof(ODMcomplexTypeDefinitionCodeListItem))] public object[] Items;
        [XmlAttribute] public string OID;
        [XmlAttribute] public string Name;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionCodeListItem
    {
        public ODMcomplexTypeDefinitionDecode Decode;
        [XmlAttribute] public string CodedValue;
        [XmlAttribute] public decimal Rank;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionDecode
    {
        [XmlElement("TranslatedText")] public ODMcomplexTypeDefinitionTranslatedText[] TranslatedText;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public class ODMcomplexTypeDefinitionTranslatedText
    {
        [XmlText] public string Value;
    }

    [XmlType(Namespace = ODMNamespace.URI)]
    public enum FileType { Snapshot, Transactional }

    [XmlType(Namespace = ODMNamespace.URI)]
    public enum Granularity { All, Metadata, AdminData, ReferenceData, AllClinicalData, SingleSite, SingleSubject }

    [XmlType(Namespace = ODMNamespace.URI)]
    public enum YesOrNo { Yes, No }

    [XmlType(Namespace = ODMNamespace.URI)]
    public enum EventType { Scheduled, Unscheduled, Common }

    [XmlType(Namespace = ODMNamespace.URI)]
    public enum DataType
    {
        integer, @float, date, datetime, time, text, @string, @double, URI, boolean,
        hexBinary, base64Binary, hexFloat, base64Float, partialDate, partialTime, partialDatetime,
        durationDatetime, intervalDatetime, incompleteDatetime, incompleteDate, incompleteTime
    }
}
