#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global :: System.Collections.Generic;
namespace Generated.BrariVan {

  /// <summary>Holder for reflection information generated from db/autobahn/app_management_service.proto</summary>
  public static partial class AppManagementServiceReflection {
    #region Descriptor
    /// <summary>File descriptor for db/autobahn/app_management_service.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the field without a null check. The first read of this getter is what triggers the
      // static constructor, so when the body runs the descriptor has either been built or the
      // constructor has thrown. If it threw, the runtime rethrows a TypeInitializationException on
      // every later access to the class. Callers can walk the message types, fields and oneofs
      // through the standard protobuf reflection API instead of going through the generated
      // classes.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor below and read only through the Descriptor getter,
    /// so it holds one shared instance for the whole process. The runtime runs a static constructor
    /// exactly once, under a lock, so concurrent first readers all see the same fully built object.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs at most once, before the first use of any static member of this class, and the order of
    /// its steps matters. The bytes are decoded first, and then the argument list reads each
    /// imported file's Descriptor property. Reading those properties runs the other classes' static
    /// constructors, so the dependencies are fully built before FromGeneratedCode is called. A
    /// failure anywhere in here, such as bad base64 or a type table that does not fit the
    /// descriptor, surfaces on first access as a TypeInitializationException that wraps the
    /// original exception.
    /// </summary>
    static AppManagementServiceReflection() {
      // The chunks are joined with no separator, so the split points carry no meaning and only the
      // full concatenation is valid base64. The decoded bytes are a serialized
      // FileDescriptorProto, the standard form that protobuf code generators embed.
      // Convert.FromBase64String throws a FormatException if the text is changed in a way that
      // breaks the base64 alphabet or padding. Any schema change means regenerating this whole
      // string together with the type table below, since that table is matched to the messages in
      // these bytes by position.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CihkYi9hdXRvYmFobi9hcHBfbWFuYWdlbWVudF9zZXJ2aWNlLnByb3RvEgtk",
            "Yi5hdXRvYmFobhobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGh5nb29n",
            "bGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8aH2dvb2dsZS9wcm90b2J1Zi90",
            "aW1lc3RhbXAucHJvdG8aI2RiL2F1dG9iYWhuL3dvcmtzcGFjZV9zZXJ2aWNl",
            "LnByb3RvGhVpbnRlcm9wL29wdGlvbnMucHJvdG8iXAoSR2V0QXBwTGlzdFJl",
            "c3BvbnNlEiIKBGFwcHMYASADKAsyFC5kYi5hdXRvYmFobi5BcHBJbmZvOiKS",
            "2wQeZGIuYXV0b2JhaG4uR2V0QXBwTGlzdFJlc3BvbnNlIvgGCgdBcHBJbmZv",
            "EgwKBG5hbWUYASABKAkSFAoMZGlzcGxheV9uYW1lGAIgASgJEg8KB2FwcF9r",
            "ZXkYAyABKAkSEwoLZGVzY3JpcHRpb24YBCABKAkSGAoQaWNvbjMyX2ZpbGVf",
            "cGF0aBgFIAEoCRITCgthcHBfdmVyc2lvbhgGIAEoCRIdChVkZWZhdWx0X2xv",
            "Y2F0aW9uX25hbWUYByABKAkSKwoJbG9jYXRpb25zGAggAygLMhguZGIuYXV0",
            "b2JhaG4uQXBwTG9jYXRpb24SGQoRbGF1bmNoX29uX3N0YXJ0dXAYCSABKAgS",
            "GwoTc3VwcG9ydF9hdXRvX2xhdW5jaBgKIAEoCBIdChVzdXBwb3J0X25vbmVf",
            "bG9jYXRpb24YCyABKAgSIAoYc3VwcG9ydF9jdXN0b21fbG9jYXRpb25zGAwg",
            "ASgIEh8KF3N1cHBvcnRfc2Vjb25kYXJ5X2xvZ2luGA0gASgIEhYKDnN1cHBv",
            "cnRfcmVwYWlyGA4gASgIEjEKEWRlZmF1bHRfd29ya3NwYWNlGA8gASgLMhYu",
            "ZGIuYXV0b2JhaG4uV29ya3NwYWNlEjMKD2xhc3RfbG9naW5fdGltZRgQIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASFgoOaXNfaWNvbl9oaWRk",
            "ZW4YESABKAgSLQoKYXR0cmlidXRlcxgSIAMoCzIZLmRiLmF1dG9iYWhuLkFw",
            "cEF0dHJpYnV0ZRI3ChFwYWNrYWdlX2xvY2F0aW9ucxgTIAMoCzIcLmRiLmF1",
            "dG9iYWhuLlBhY2thZ2VMb2NhdGlvbhIQCghrZXl3b3JkcxgUIAEoCRI2ChBh",
            "cHBfcmVzdHJpY3Rpb25zGBUgASgLMhwuZGIuYXV0b2JhaG4uQXBwUmVzdHJp",
            "Y3Rpb25zEgwKBHJhbmsYFiABKAUSFgoOc2NyZWVuc2hvdF91cmwYFyABKAkS",
            "GAoQaWNvbjI0X2ZpbGVfcGF0aBgYIAEoCRIYChBpY29uNjRfZmlsZV9wYXRo",
            "GBkgASgJEhUKDWlzX2luX215X2FwcHMYGiABKAgSEgoIcG9zaXRpb24YGyAB",
            "KAVIABIXCg9wbHVnaW5fYXBwX2tleXMYHCADKAk6F5LbBBNkYi5hdXRvYmFo",
            "bi5BcHBJbmZvQg0KC2lzX2Zhdm9yaXRlIpQCCg9BcHBSZXN0cmljdGlvbnMS",
            "GQoRZGVza3RvcF9zdXBwb3J0ZWQYASABKAgSGQoRYnJvd3Nlcl9zdXBwb3J0",
            "ZWQYAiABKAgSGAoQbW9iaWxlX3N1cHBvcnRlZBgDIAEoCBIdChVyZXN0cmlj",
            "dGVkX3RvX2NsaWVudHMYBCADKAkSJQodcmVzdHJpY3RlZF90b19kZXNrdG9w",
            "X3N5c3RlbXMYBSADKAkSJAoccmVzdHJpY3RlZF90b19tb2JpbGVfc3lzdGVt",
            "cxgGIAMoCRIkChxyZXN0cmljdGVkX3RvX21vYmlsZV9zY3JlZW5zGAcgAygJ",
            "Oh+S2wQbZGIuYXV0b2JhaG4uQXBwUmVzdHJpY3Rpb25zIn8KD1BhY2thZ2VM",
            "b2NhdGlvbhIUCgxkb3dubG9hZF91cmwYASABKAkSNQoQcGx1Z2luc19tZXRh",
            "ZGF0YRgCIAMoCzIbLmRiLmF1dG9iYWhuLlBsdWdpbk1ldGFkYXRhOh+S2wQb",
            "ZGIuYXV0b2JhaG4uUGFja2FnZUxvY2F0aW9uIlgKDlBsdWdpbk1ldGFkYXRh",
            "EgoKAmlkGAEgASgJEgwKBHR5cGUYAiABKAkSDAoEZGF0YRgDIAEoCToektsE",
            "GmRiLmF1dG9iYWhuLlBsdWdpbk1ldGFkYXRhIkwKCVdvcmtzcGFjZRIkCgJp",
            "ZBgBIAEoCzIYLmRiLmF1dG9iYWhuLldvcmtzcGFjZUlkOhmS2wQVZGIuYXV0",
            "b2JhaG4uV29ya3NwYWNlIoMBCgxBcHBBdHRyaWJ1dGUSCgoCaWQYASABKAUS",
            "KwoEdHlwZRgCIAEoCzIdLmRiLmF1dG9iYWhuLkFwcEF0dHJpYnV0ZVR5cGUS",
            "DQoFdmFsdWUYAyABKAkSDQoFb3JkZXIYBCABKAU6HJLbBBhkYi5hdXRvYmFo",
            "bi5BcHBBdHRyaWJ1dGUiTgoQQXBwQXR0cmlidXRlVHlwZRIKCgJpZBgCIAEo",
            "BRIMCgRuYW1lGAMgASgJOiCS2wQcZGIuYXV0b2JhaG4uQXBwQXR0cmlidXRl",
            "VHlwZSJ3CgtBcHBMb2NhdGlvbhIMCgRuYW1lGAEgASgJEgsKA3VybBgCIAEo",
            "CRITCgtpc19lZGl0YWJsZRgDIAEoCBIbChNjdXN0b21fbG9jYXRpb25fdXJs",
            "GAQgASgJOhuS2wQXZGIuYXV0b2JhaG4uQXBwTG9jYXRpb24ibAoUQXBwT3Bl",
            "cmF0aW9uUmVzcG9uc2USLgoQdXBkYXRlZF9hcHBfaW5mbxgBIAEoCzIULmRi",
            "LmF1dG9iYWhuLkFwcEluZm86JJLbBCBkYi5hdXRvYmFobi5BcHBPcGVyYXRp",
            "b25SZXNwb25zZSJHChFHZXRBcHBJbmZvUmVxdWVzdBIPCgdhcHBfa2V5GAEg",
            "ASgJOiGS2wQdZGIuYXV0b2JhaG4uR2V0QXBwSW5mb1JlcXVlc3QieAoYQ2hh",
            "bmdlQXBwTG9jYXRpb25SZXF1ZXN0Eg8KB2FwcF9rZXkYASABKAkSIQoZbmV3",
            "X2RlZmF1bHRfbG9jYXRpb25fbmFtZRgCIAEoCTooktsEJGRiLmF1dG9iYWhu",
            "LkNoYW5nZUFwcExvY2F0aW9uUmVxdWVzdCKjAQoYQWRkQ3VzdG9tTG9jYXRp",
            "b25SZXF1ZXN0Eg8KB2FwcF9rZXkYASABKAkSFQoNbG9jYXRpb25fbmFtZRgC",
            "IAEoCRIUCgxsb2NhdGlvbl91cmwYAyABKAkSHwoXc3dpdGNoX3RvX3RoaXNf",
            "bG9jYXRpb24YBCABKAg6KJLbBCRkYi5hdXRvYmFobi5BZGRDdXN0b21Mb2Nh",
            "dGlvblJlcXVlc3QiyAEKG01vZGlmeUN1c3RvbUxvY2F0aW9uUmVxdWVzdBIP",
            "CgdhcHBfa2V5GAEgASgJEhkKEW9sZF9sb2NhdGlvbl9uYW1lGAIgASgJEhkK",
            "EW5ld19sb2NhdGlvbl9uYW1lGAMgASgJEhQKDGxvY2F0aW9uX3VybBgEIAEo",
            "CRIfChdzd2l0Y2hfdG9fdGhpc19sb2NhdGlvbhgFIAEoCDorktsEJ2RiLmF1",
            "dG9iYWhuLk1vZGlmeUN1c3RvbUxvY2F0aW9uUmVxdWVzdCJyChtEZWxldGVD",
            "dXN0b21Mb2NhdGlvblJlcXVlc3QSDwoHYXBwX2tleRgBIAEoCRIVCg1sb2Nh",
            "dGlvbl9uYW1lGAIgASgJOiuS2wQnZGIuYXV0b2JhaG4uRGVsZXRlQ3VzdG9t",
            "TG9jYXRpb25SZXF1ZXN0IngKGVNldExhdW5jaE9uU3RhcnR1cFJlcXVlc3QS",
            "DwoHYXBwX2tleRgBIAEoCRIfChdhcHBfbGF1bmNoZXNfb25fc3RhcnR1cBgC",
            "IAEoCDopktsEJWRiLmF1dG9iYWhuLlNldExhdW5jaE9uU3RhcnR1cFJlcXVl",
            "c3QiZAoUU2V0SXNJbk15QXBwc1JlcXVlc3QSDwoHYXBwX2tleRgBIAEoCRIV",
            "Cg1pc19pbl9teV9hcHBzGAIgASgIOiSS2wQgZGIuYXV0b2JhaG4uU2V0SXNJ",
            "bk15QXBwc1JlcXVlc3QirwEKElNldEZhdm9yaXRlUmVxdWVzdBI2ChRyZW1v",
            "dmVfZnJvbV9mYXZvcml0ZRgBIAEoCzIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
            "eUgAEh8KFXNldF9mYXZvcml0ZV9wb3NpdGlvbhgCIAEoBUgAEg8KB2FwcF9r",
            "ZXkYAyABKAk6IpLbBB5kYi5hdXRvYmFobi5TZXRGYXZvcml0ZVJlcXVlc3RC",
            "CwoJb3BlcmF0aW9uImYKEFJlcGFpckFwcFJlcXVlc3QSDwoHYXBwX2tleRgB",
            "IAEoCRIfChdjbG9zZV9hcHBfYmVmb3JlX3JlcGFpchgCIAEoCDogktsEHGRi",
            "LmF1dG9iYWhuLlJlcGFpckFwcFJlcXVlc3QiZgoQRGVsZXRlQXBwUmVxdWVz",
            "dBIPCgdhcHBfa2V5GAEgASgJEh8KF2Nsb3NlX2FwcF9iZWZvcmVfZGVsZXRl",
            "GAIgASgIOiCS2wQcZGIuYXV0b2JhaG4uRGVsZXRlQXBwUmVxdWVzdCJJChJP",
            "cGVuQXBwSW5mb1JlcXVlc3QSDwoHYXBwX2tleRgBIAEoCToiktsEHmRiLmF1",
            "dG9iYWhuLk9wZW5BcHBJbmZvUmVxdWVzdCJbChtUcnlSZXBhaXJPckRlbGV0",
            "ZUFwcFJlcXVlc3QSDwoHYXBwX2tleRgBIAEoCTorktsEJ2RiLmF1dG9iYWhu",
            "LlRyeVJlcGFpck9yRGVsZXRlQXBwUmVxdWVzdCLpAQocVHJ5UmVwYWlyT3JE",
            "ZWxldGVBcHBSZXNwb25zZRJUCgZyZXN1bHQYASABKA4yRC5kYi5hdXRvYmFo",
            "bi5UcnlSZXBhaXJPckRlbGV0ZUFwcFJlc3BvbnNlLlRyeVJlcGFpck9yRGVs",
            "ZXRlQXBwUmVzdWx0IkUKGlRyeVJlcGFpck9yRGVsZXRlQXBwUmVzdWx0EgsK",
            "B1NVQ0NFU1MQABIaChZBUFBMSUNBVElPTl9JU19SVU5OSU5HEAE6LJLbBChk",
            "Yi5hdXRvYmFobi5UcnlSZXBhaXJPckRlbGV0ZUFwcFJlc3BvbnNlIn8KIkRl",
            "ZmF1bHRDdXN0b21Mb2NhdGlvblZhbHVlUmVzcG9uc2USJQodZGVmYXVsdF9j",
            "dXN0b21fbG9jYXRpb25fdmFsdWUYASABKAk6MpLbBC5kYi5hdXRvYmFobi5E",
            "ZWZhdWx0Q3VzdG9tTG9jYXRpb25WYWx1ZVJlc3BvbnNlMvUKChRBcHBNYW5h",
            "Z2VtZW50U2VydmljZRJHCgpHZXRBcHBMaXN0EhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5Gh8uZGIuYXV0b2JhaG4uR2V0QXBwTGlzdFJlc3BvbnNlMAESTwoK",
            "R2V0QXBwSW5mbxIeLmRiLmF1dG9iYWhuLkdldEFwcEluZm9SZXF1ZXN0GiEu",
            "ZGIuYXV0b2JhaG4uQXBwT3BlcmF0aW9uUmVzcG9uc2USXQoRQ2hhbmdlQXBw",
            "TG9jYXRpb24SJS5kYi5hdXRvYmFobi5DaGFuZ2VBcHBMb2NhdGlvblJlcXVl",
            "c3QaIS5kYi5hdXRvYmFobi5BcHBPcGVyYXRpb25SZXNwb25zZRJdChFBZGRD",
            "dXN0b21Mb2NhdGlvbhIlLmRiLmF1dG9iYWhuLkFkZEN1c3RvbUxvY2F0aW9u",
            "UmVxdWVzdBohLmRiLmF1dG9iYWhuLkFwcE9wZXJhdGlvblJlc3BvbnNlEmMK",
            "FE1vZGlmeUN1c3RvbUxvY2F0aW9uEiguZGIuYXV0b2JhaG4uTW9kaWZ5Q3Vz",
            "dG9tTG9jYXRpb25SZXF1ZXN0GiEuZGIuYXV0b2JhaG4uQXBwT3BlcmF0aW9u",
            "UmVzcG9uc2USYwoURGVsZXRlQ3VzdG9tTG9jYXRpb24SKC5kYi5hdXRvYmFo",
            "bi5EZWxldGVDdXN0b21Mb2NhdGlvblJlcXVlc3QaIS5kYi5hdXRvYmFobi5B",
            "cHBPcGVyYXRpb25SZXNwb25zZRJfChJTZXRMYXVuY2hPblN0YXJ0dXASJi5k",
            "Yi5hdXRvYmFobi5TZXRMYXVuY2hPblN0YXJ0dXBSZXF1ZXN0GiEuZGIuYXV0",
            "b2JhaG4uQXBwT3BlcmF0aW9uUmVzcG9uc2USVQoNU2V0SXNJbk15QXBwcxIh",
            "LmRiLmF1dG9iYWhuLlNldElzSW5NeUFwcHNSZXF1ZXN0GiEuZGIuYXV0b2Jh",
            "aG4uQXBwT3BlcmF0aW9uUmVzcG9uc2USUQoLU2V0RmF2b3JpdGUSHy5kYi5h",
            "dXRvYmFobi5TZXRGYXZvcml0ZVJlcXVlc3QaIS5kYi5hdXRvYmFobi5BcHBP",
            "cGVyYXRpb25SZXNwb25zZRJCCglSZXBhaXJBcHASHS5kYi5hdXRvYmFobi5S",
            "ZXBhaXJBcHBSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EkIKCURl",
            "bGV0ZUFwcBIdLmRiLmF1dG9iYWhuLkRlbGV0ZUFwcFJlcXVlc3QaFi5nb29n",
            "bGUucHJvdG9idWYuRW1wdHkSRgoLT3BlbkFwcEluZm8SHy5kYi5hdXRvYmFo",
            "bi5PcGVuQXBwSW5mb1JlcXVlc3QaFi5nb29nbGUucHJvdG9idWYuRW1wdHkS",
            "YwoMVHJ5UmVwYWlyQXBwEiguZGIuYXV0b2JhaG4uVHJ5UmVwYWlyT3JEZWxl",
            "dGVBcHBSZXF1ZXN0GikuZGIuYXV0b2JhaG4uVHJ5UmVwYWlyT3JEZWxldGVB",
            "cHBSZXNwb25zZRJjCgxUcnlEZWxldGVBcHASKC5kYi5hdXRvYmFobi5UcnlS",
            "ZXBhaXJPckRlbGV0ZUFwcFJlcXVlc3QaKS5kYi5hdXRvYmFobi5UcnlSZXBh",
            "aXJPckRlbGV0ZUFwcFJlc3BvbnNlEnAKHUdldERlZmF1bHRDdXN0b21Mb2Nh",
            "dGlvblZhbHVlEh4uZGIuYXV0b2JhaG4uR2V0QXBwSW5mb1JlcXVlc3QaLy5k",
            "Yi5hdXRvYmFobi5EZWZhdWx0Q3VzdG9tTG9jYXRpb25WYWx1ZVJlc3BvbnNl",
            "GiSS2wQgZGIuYXV0b2JhaG4uQXBwTWFuYWdlbWVudFNlcnZpY2VCGKoCFUdl",
            "bmVyYXRlZC5EYi5BdXRvYmFobmIGcHJvdG8z"));
      // The first array lists the imported files in order: the empty, wrappers and timestamp
      // well-known types, then two project files. That order is expected to match the imports
      // recorded in the bytes. The outer null means the file has no top-level enums. Each inner
      // entry pairs a message, by position, with its class, its parser and its property names in
      // field order. It then gives the oneof names (IsFavorite on AppInfo, Operation on
      // SetFavoriteRequest) and any nested enums, of which only TryRepairOrDeleteAppResponse has
      // one. Reordering either list would pair classes with the wrong messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Generated.BrariVan.WorkspaceServiceReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.GetAppListResponse), global::Generated.BrariVan.GetAppListResponse.Parser, new[]{ "Apps" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppInfo), global::Generated.BrariVan.AppInfo.Parser, new[]{ "Name", "DisplayName", "AppKey", "Description", "Icon32FilePath", "AppVersion", "DefaultLocationName", "Locations", "LaunchOnStartup", "SupportAutoLaunch", "SupportNoneLocation", "SupportCustomLocations", "SupportSecondaryLogin", "SupportRepair", "DefaultWorkspace", "LastLoginTime", "IsIconHidden", "Attributes", "PackageLocations", "Keywords", "AppRestrictions", "Rank", "ScreenshotUrl", "Icon24FilePath", "Icon64FilePath", "IsInMyApps", "Position", "PluginAppKeys" }, new[]{ "IsFavorite" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppRestrictions), global::Generated.BrariVan.AppRestrictions.Parser, new[]{ "DesktopSupported", "BrowserSupported", "MobileSupported", "RestrictedToClients", "RestrictedToDesktopSystems", "RestrictedToMobileSystems", "RestrictedToMobileScreens" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.PackageLocation), global::Generated.BrariVan.PackageLocation.Parser, new[]{ "DownloadUrl", "PluginsMetadata" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.PluginMetadata), global::Generated.BrariVan.PluginMetadata.Parser, new[]{ "Id", "Type", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Workspace), global::Generated.BrariVan.Workspace.Parser, new[]{ "Id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppAttribute), global::Generated.BrariVan.AppAttribute.Parser, new[]{ "Id", "Type", "Value", "Order" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppAttributeType), global::Generated.BrariVan.AppAttributeType.Parser, new[]{ "Id", "Name" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppLocation), global::Generated.BrariVan.AppLocation.Parser, new[]{ "Name", "Url", "IsEditable", "CustomLocationUrl" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppOperationResponse), global::Generated.BrariVan.AppOperationResponse.Parser, new[]{ "UpdatedAppInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.GetAppInfoRequest), global::Generated.BrariVan.GetAppInfoRequest.Parser, new[]{ "AppKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.ChangeAppLocationRequest), global::Generated.BrariVan.ChangeAppLocationRequest.Parser, new[]{ "AppKey", "NewDefaultLocationName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AddCustomLocationRequest), global::Generated.BrariVan.AddCustomLocationRequest.Parser, new[]{ "AppKey", "LocationName", "LocationUrl", "SwitchToThisLocation" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.ModifyCustomLocationRequest), global::Generated.BrariVan.ModifyCustomLocationRequest.Parser, new[]{ "AppKey", "OldLocationName", "NewLocationName", "LocationUrl", "SwitchToThisLocation" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.DeleteCustomLocationRequest), global::Generated.BrariVan.DeleteCustomLocationRequest.Parser, new[]{ "AppKey", "LocationName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.SetLaunchOnStartupRequest), global::Generated.BrariVan.SetLaunchOnStartupRequest.Parser, new[]{ "AppKey", "AppLaunchesOnStartup" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.SetIsInMyAppsRequest), global::Generated.BrariVan.SetIsInMyAppsRequest.Parser, new[]{ "AppKey", "IsInMyApps" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.SetFavoriteRequest), global::Generated.BrariVan.SetFavoriteRequest.Parser, new[]{ "RemoveFromFavorite", "SetFavoritePosition", "AppKey" }, new[]{ "Operation" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.RepairAppRequest), global::Generated.BrariVan.RepairAppRequest.Parser, new[]{ "AppKey", "CloseAppBeforeRepair" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.DeleteAppRequest), global::Generated.BrariVan.DeleteAppRequest.Parser, new[]{ "AppKey", "CloseAppBeforeDelete" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.OpenAppInfoRequest), global::Generated.BrariVan.OpenAppInfoRequest.Parser, new[]{ "AppKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.TryRepairOrDeleteAppRequest), global::Generated.BrariVan.TryRepairOrDeleteAppRequest.Parser, new[]{ "AppKey" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.TryRepairOrDeleteAppResponse), global::Generated.BrariVan.TryRepairOrDeleteAppResponse.Parser, new[]{ "Result" }, null, new[]{ typeof(global::Generated.BrariVan.TryRepairOrDeleteAppResponse.Types.TryRepairOrDeleteAppResult) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.DefaultCustomLocationValueResponse), global::Generated.BrariVan.DefaultCustomLocationValueResponse.Parser, new[]{ "DefaultCustomLocationValue" }, null, null, null)
          }));
    }

    #endregion
  }
}

#endregion Designer generated code
