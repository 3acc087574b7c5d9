#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {

  /// <summary>Holder for reflection information generated from db/autobahn/workspace_service.proto</summary>
  public static class WorkspaceServiceReflection {
    #region Descriptor
    /// <summary>
    /// Only the static constructor assigns this field, and it does so once. Any reader that gets
    /// past type initialization therefore sees a fully linked descriptor rather than null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The first read of this property makes the runtime run the static constructor. That
    /// constructor reads the Descriptor of each dependency, so those reflection classes are set up
    /// before this one. If construction throws, this access and every later one in the same
    /// application domain fails with a TypeInitializationException.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // The getter needs no lock or lazy check, because the runtime runs a static constructor only
      // once and blocks other threads until it finishes.
      get { return descriptor; }
    }

    /// <summary>
    /// Three things are built in argument order and passed to one factory call: the decoded schema
    /// bytes, the array of dependency descriptors, and the CLR type map. The descriptor is complete
    /// only when that call returns, so nothing here hands out a partly built object.
    /// </summary>
    static WorkspaceServiceReflection() {
      // The decoded bytes are a serialized FileDescriptorProto. The dependency array is matched
      // against the imports declared in it, so entries must keep the order of those imports. The
      // first GeneratedClrTypeInfo array lists five enum types, in the order the schema declares
      // its enums. It is followed by twenty-two message entries, matched by position to the
      // schema's top-level messages. Each entry's names array gives C# property names in field
      // order; for example, WindowInfo maps fifteen fields, WindowId through IsTopmost.
      // AddWindowsResponse passes null because it has no fields. The second array names oneofs:
      // Window, Pinned, Content and Layout. The two trailing nulls mean no nested enums and no
      // nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(
        global::System.Convert.FromBase64String(
            string.Concat(
          "CiNkYi9hdXRvYmFobi93b3Jrc3BhY2Vfc2VydmljZS5wcm90bxILZGIuYXV0",
          "b2JhaG4aG2dvb2dsZS9wcm90b2J1Zi9lbXB0eS5wcm90bxofZ29vZ2xlL3By",
          "b3RvYnVmL3RpbWVzdGFtcC5wcm90bxojZGIvYXV0b2JhaG4vYmFzZV93aW5k",
          "b3dfdHlwZXMucHJvdG8aF2ludGVyb3AvdW5pcXVlX2lkLnByb3RvGhVpbnRl",
          "cm9wL29wdGlvbnMucHJvdG8inAEKFE9wZW5Xb3Jrc3BhY2VSZXF1ZXN0EhwK",
          "FHNlcmlhbGl6ZWRfd29ya3NwYWNlGAEgASgJEh8KF3NlcmlhbGl6ZWRfYXJl",
          "YV9tYXBwaW5nGAIgASgJEh8KF3NlcmlhbGl6ZWRfYXJlYV9sYXlvdXRzGAMg",
          "ASgJOiSS2wQgZGIuYXV0b2JhaG4uT3BlbldvcmtzcGFjZVJlcXVlc3QiOQoL",
          "V29ya3NwYWNlSWQSDQoFdmFsdWUYASABKAk6G5LbBBdkYi5hdXRvYmFobi5X",
          "b3Jrc3BhY2VJZCKRAQoXV29ya3NwYWNlU3RhdHVzUmVzcG9uc2USLAoGc3Rh",
          "dHVzGAEgASgOMhwuZGIuYXV0b2JhaG4uV29ya3NwYWNlU3RhdHVzEh8KF3dv",
          "cmtzcGFjZV93aW5kb3dfc3RhdGVzGAIgASgJOieS2wQjZGIuYXV0b2JhaG4u",
          "V29ya3NwYWNlU3RhdHVzUmVzcG9uc2UiowEKFURlc2t0b3BMYXlvdXRSZXNw",
          "b25zZRIZChFzZXJpYWxpemVkX2xheW91dBgBIAEoCRIfChdzZXJpYWxpemVk",
          "X2FyZWFfbWFwcGluZxgCIAEoCRInCh9zZXJpYWxpemVkX2FyZWFfdG9fdGFn",
          "c19tYXBwaW5nGAMgASgJOiWS2wQhZGIuYXV0b2JhaG4uRGVza3RvcExheW91",
          "dFJlc3BvbnNlInEKGENoYW5nZVBpbm5lZE9yZGVyUmVxdWVzdBIRCgl3aW5k",
          "b3dfaWQYASABKAkSGAoQbmV3X3Bpbm5lZF9pbmRleBgCIAEoBTooktsEJGRi",
          "LmF1dG9iYWhuLkNoYW5nZVBpbm5lZE9yZGVyUmVxdWVzdCJjChFBZGRXaW5k",
          "b3dzUmVxdWVzdBIrCgd3aW5kb3dzGAEgAygLMhouZGIuYXV0b2JhaG4uQWRk",
          "V2luZG93SXRlbTohktsEHWRiLmF1dG9iYWhuLkFkZFdpbmRvd3NSZXF1ZXN0",
          "IpUBCg1BZGRXaW5kb3dJdGVtEjcKEW9wZW5fd2luZG93X3N0YXRlGAEgASgO",
          "MhwuZGIuYXV0b2JhaG4uV2luZG93U3RhdGVUeXBlEiwKC3dpbmRvd19pbmZv",
          "GAIgASgLMhcuZGIuYXV0b2JhaG4uV2luZG93SW5mbzodktsEGWRiLmF1dG9i",
          "YWhuLkFkZFdpbmRvd0l0ZW0iOAoSQWRkV2luZG93c1Jlc3BvbnNlOiKS2wQe",
          "ZGIuYXV0b2JhaG4uQWRkV2luZG93c1Jlc3BvbnNlIv4BChZQZXJXaW5kb3dM",
          "YXlvdXRSZXF1ZXN0EjkKE3dpbmRvd19zdGF0ZV9maWx0ZXIYASABKA4yHC5k",
          "Yi5hdXRvYmFobi5XaW5kb3dTdGF0ZVR5cGUSRgoZaW5uZXJfbGF5b3V0X3Jl",
          "cXVlc3RfdHlwZRgCIAEoDjIjLmRiLmF1dG9iYWhuLkluY2x1ZGVJbm5lckxh",
          "eW91dFR5cGUSOQoaaW5jbHVkZV93aW5kb3dzX2lkc19maWx0ZXIYAyADKAsy",
          "FS5kYi5hdXRvYmFobi5XaW5kb3dJZDomktsEImRiLmF1dG9iYWhuLlBlcldp",
          "bmRvd0xheW91dFJlcXVlc3QicAoXUGVyV2luZG93TGF5b3V0UmVzcG9uc2US",
          "LAoHd2luZG93cxgBIAMoCzIbLmRiLmF1dG9iYWhuLlN0b3JhYmxlV2luZG93",
          "OieS2wQjZGIuYXV0b2JhaG4uUGVyV2luZG93TGF5b3V0UmVzcG9uc2UikgEK",
          "DlN0b3JhYmxlV2luZG93EjAKB3J1bm5pbmcYASABKAsyHy5kYi5hdXRvYmFo",
          "bi5PcHRpb25hbFdpbmRvd0luZm8SLgoFc2F2ZWQYAiABKAsyHy5kYi5hdXRv",
          "YmFobi5PcHRpb25hbFdpbmRvd0luZm86HpLbBBpkYi5hdXRvYmFobi5TdG9y",
          "YWJsZVdpbmRvdyJrChJPcHRpb25hbFdpbmRvd0luZm8SJwoEaW5mbxgBIAEo",
          "CzIXLmRiLmF1dG9iYWhuLldpbmRvd0luZm9IADoiktsEHmRiLmF1dG9iYWhu",
          "Lk9wdGlvbmFsV2luZG93SW5mb0IICgZ3aW5kb3cixwQKCldpbmRvd0luZm8S",
          "KAoJd2luZG93X2lkGAEgASgLMhUuZGIuYXV0b2JhaG4uV2luZG93SWQSHwoE",
          "c2l6ZRgCIAEoCzIRLmRiLmF1dG9iYWhuLlNpemUSRQoPd2luZG93X3Bvc2l0",
          "aW9uGAMgASgLMiwuZGIuYXV0b2JhaG4uT3B0aW9uYWxTY3JlZW5SZWN0YW5n",
          "bGVQb3NpdGlvbhISCgppc19jaGFuZ2VkGAQgASgIEi4KDHdpbmRvd19zdGF0",
          "ZRgFIAEoDjIYLmRiLmF1dG9iYWhuLldpbmRvd1N0YXRlEhEKCWlzX2FjdGl2",
          "ZRgGIAEoCBIfCgRhcmVhGAcgASgLMhEuZGIuYXV0b2JhaG4uQXJlYRINCgV0",
          "aXRsZRgIIAEoCRIaChJpc190aXRsZV9vdmVycmlkZW4YCSABKAgSEwoLaXNf",
          "dW5sb2FkZWQYCiABKAgSMwoLdW5sb2FkZWRfb24YCyABKAsyHi5kYi5hdXRv",
          "YmFobi5PcHRpb25hbFRpbWVzdGFtcBIxCglvcGVuZWRfb24YDCABKAsyHi5k",
          "Yi5hdXRvYmFobi5PcHRpb25hbFRpbWVzdGFtcBIjCgZwaW5uZWQYDSABKAsy",
          "Ey5kYi5hdXRvYmFobi5QaW5uZWQSMgoKdXBkYXRlZF9vbhgOIAEoCzIeLmRi",
          "LmF1dG9iYWhuLk9wdGlvbmFsVGltZXN0YW1wEhIKCmlzX3RvcG1vc3QYDyAB",
          "KAg6GpLbBBZkYi5hdXRvYmFobi5XaW5kb3dJbmZvIjsKBlBpbm5lZBIPCgVv",
          "cmRlchgBIAEoBUgAOhaS2wQSZGIuYXV0b2JhaG4uUGlubmVkQggKBnBpbm5l",
          "ZCK0AQoEQXJlYRIxCg1kb2NrYWJsZV9hcmVhGAEgASgLMhguZGIuYXV0b2Jh",
          "aG4uRG9ja2luZ0FyZWFIABIqCgl0YWJzX2FyZWEYAiABKAsyFS5kYi5hdXRv",
          "YmFobi5UYWJzQXJlYUgAEiwKEXByb3BvcnRpb25hbF9zaXplGAMgASgLMhEu",
          "ZGIuYXV0b2JhaG4uU2l6ZToUktsEEGRiLmF1dG9iYWhuLkFyZWFCCQoHY29u",
          "dGVudCKCAQoLRG9ja2luZ0FyZWESNAoSc3BsaXRzX29yaWVudGF0aW9uGAEg",
          "ASgOMhguZGIuYXV0b2JhaG4uT3JpZW50YXRpb24SIAoFYXJlYXMYAiADKAsy",
          "ES5kYi5hdXRvYmFobi5BcmVhOhuS2wQXZGIuYXV0b2JhaG4uRG9ja2luZ0Fy",
          "ZWEiRAoIVGFic0FyZWESHgoEdGFicxgBIAMoCzIQLmRiLmF1dG9iYWhuLlRh",
          "YjoYktsEFGRiLmF1dG9iYWhuLlRhYnNBcmVhItsCCgNUYWISJAoHYXJlYV9p",
          "ZBgBIAEoCzITLmRiLmF1dG9iYWhuLkFyZWFJZBIUCgxiYXNlXzY0X2ljb24Y",
          "AiABKAkSDQoFdGl0bGUYAyABKAkSGgoSaXNfdGl0bGVfb3ZlcnJpZGVuGAQg",
          "ASgIEhEKCWlzX2FjdGl2ZRgFIAEoCBITCgtpc19zZWxlY3RlZBgGIAEoCBIR",
          "Cgdjb250ZW50GAogASgJSAASEwoJaGFzaF9jb2RlGAsgASgMSAASRgoTcGxl",
          "eHVzX2ludGVyb3BfaW5mbxgMIAEoCzIpLmRiLmF1dG9iYWhuLkFwcEluc3Rh",
          "bmNlUGxleHVzSW50ZXJvcEluZm8SEwoLY29udGV4dF9pZHMYDSADKAkSEAoI",
          "YXBwX3RhZ3MYDiADKAkSDwoHYXBwX2tleRgPIAEoCToTktsED2RiLmF1dG9i",
          "YWhuLlRhYkIICgZsYXlvdXQiiQEKHEFwcEluc3RhbmNlUGxleHVzSW50ZXJv",
          "cEluZm8SKgoPYXBwX2luc3RhbmNlX2lkGAEgASgLMhEuaW50ZXJvcC5Vbmlx",
          "dWVJZBIPCgdhcHBfaWRzGAIgAygJOiyS2wQoZGIuYXV0b2JhaG4uQXBwSW5z",
          "dGFuY2VQbGV4dXNJbnRlcm9wSW5mbyJKCglXaW5kb3dJZHMSIgoDaWRzGAEg",
          "AygLMhUuZGIuYXV0b2JhaG4uV2luZG93SWQ6GZLbBBVkYi5hdXRvYmFobi5X",
          "aW5kb3dJZHMigAEKC1dpbmRvd0V2ZW50EiIKA2lkcxgBIAMoCzIVLmRiLmF1",
          "dG9iYWhuLldpbmRvd0lkEjAKCmV2ZW50X3R5cGUYAiABKA4yHC5kYi5hdXRv",
          "YmFobi5XaW5kb3dFdmVudFR5cGU6G5LbBBdkYi5hdXRvYmFobi5XaW5kb3dF",
          "dmVudCJxChJDbG9zZVdpbmRvd1JlcXVlc3QSKAoJd2luZG93X2lkGAEgASgL",
          "MhUuZGIuYXV0b2JhaG4uV2luZG93SWQSDQoFZm9yY2UYAiABKAg6IpLbBB5k",
          "Yi5hdXRvYmFobi5DbG9zZVdpbmRvd1JlcXVlc3QqPgoPV29ya3NwYWNlU3Rh",
          "dHVzEg0KCU5PVF9GT1VORBAAEg4KCklTX1JVTk5JTkcQARIMCghVTkxPQURF",
          "RBACKloKD1dpbmRvd1N0YXRlVHlwZRITCg9SdW5uaW5nQW5kU2F2ZWQQABIP",
          "CgtPbmx5UnVubmluZxABEg0KCU9ubHlTYXZlZBACEhIKDlJ1bm5pbmdPclNh",
          "dmVkEAMqPQoWSW5jbHVkZUlubmVyTGF5b3V0VHlwZRIICgROb25lEAASCwoH",
          "Q29udGVudBABEgwKCEhhc2hDb2RlEAIqKwoLT3JpZW50YXRpb24SDgoKSG9y",
          "aXpvbnRhbBAAEgwKCFZlcnRpY2FsEAEqaAoPV2luZG93RXZlbnRUeXBlEgkK",
          "BVNBVkVEEAASCgoGT1BFTkVEEAESCgoGQ0xPU0VEEAISFgoSQURERURfVE9f",
          "RkFWT1JJVEVTEAMSGgoWUkVNT1ZFRF9GUk9NX0ZBVk9SSVRFUxAEMqELChBX",
          "b3Jrc3BhY2VTZXJ2aWNlEkoKDU9wZW5Xb3Jrc3BhY2USIS5kYi5hdXRvYmFo",
          "bi5PcGVuV29ya3NwYWNlUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
          "eRJUChJHZXRXb3Jrc3BhY2VTdGF0dXMSGC5kYi5hdXRvYmFobi5Xb3Jrc3Bh",
          "Y2VJZBokLmRiLmF1dG9iYWhuLldvcmtzcGFjZVN0YXR1c1Jlc3BvbnNlElwK",
          "GEdldFdvcmtzcGFjZVN0YXR1c1N0cmVhbRIYLmRiLmF1dG9iYWhuLldvcmtz",
          "cGFjZUlkGiQuZGIuYXV0b2JhaG4uV29ya3NwYWNlU3RhdHVzUmVzcG9uc2Uw",
          "ARJWChZHZXREZXNrdG9wTGF5b3V0U3RyZWFtEhYuZ29vZ2xlLnByb3RvYnVm",
          "LkVtcHR5GiIuZGIuYXV0b2JhaG4uRGVza3RvcExheW91dFJlc3BvbnNlMAES",
          "TQoKQWRkV2luZG93cxIeLmRiLmF1dG9iYWhuLkFkZFdpbmRvd3NSZXF1ZXN0",
          "Gh8uZGIuYXV0b2JhaG4uQWRkV2luZG93c1Jlc3BvbnNlEl8KEkdldFBlcldp",
          "bmRvd0xheW91dBIjLmRiLmF1dG9iYWhuLlBlcldpbmRvd0xheW91dFJlcXVl",
          "c3QaJC5kYi5hdXRvYmFobi5QZXJXaW5kb3dMYXlvdXRSZXNwb25zZRJnChhH",
          "ZXRQZXJXaW5kb3dMYXlvdXRTdHJlYW0SIy5kYi5hdXRvYmFobi5QZXJXaW5k",
          "b3dMYXlvdXRSZXF1ZXN0GiQuZGIuYXV0b2JhaG4uUGVyV2luZG93TGF5b3V0",
          "UmVzcG9uc2UwARJLChVHZXRXaW5kb3dFdmVudHNTdHJlYW0SFi5nb29nbGUu",
          "cHJvdG9idWYuRW1wdHkaGC5kYi5hdXRvYmFobi5XaW5kb3dFdmVudDABEkkK",
          "FUJyaW5nV29ya3NwYWNlVG9Gcm9udBIYLmRiLmF1dG9iYWhuLldvcmtzcGFj",
          "ZUlkGhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Ej8KDkFjdGl2YXRlV2luZG93",
          "EhUuZGIuYXV0b2JhaG4uV2luZG93SWQaFi5nb29nbGUucHJvdG9idWYuRW1w",
          "dHkSQQoNU2F2ZVdvcmtzcGFjZRIYLmRiLmF1dG9iYWhuLldvcmtzcGFjZUlk",
          "GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EjoKCVBpbldpbmRvdxIVLmRiLmF1",
          "dG9iYWhuLldpbmRvd0lkGhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EjwKC1Vu",
          "cGluV2luZG93EhUuZGIuYXV0b2JhaG4uV2luZG93SWQaFi5nb29nbGUucHJv",
          "dG9idWYuRW1wdHkSWAoXQ2hhbmdlV2luZG93UGlubmVkT3JkZXISJS5kYi5h",
          "dXRvYmFobi5DaGFuZ2VQaW5uZWRPcmRlclJlcXVlc3QaFi5nb29nbGUucHJv",
          "dG9idWYuRW1wdHkSPQoMRGVsZXRlV2luZG93EhUuZGIuYXV0b2JhaG4uV2lu",
          "ZG93SWQaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSRAoSRm9yY2VEZWxldGVX",
          "aW5kb3dzEhYuZGIuYXV0b2JhaG4uV2luZG93SWRzGhYuZ29vZ2xlLnByb3Rv",
          "YnVmLkVtcHR5Ej0KC1NhdmVXaW5kb3dzEhYuZGIuYXV0b2JhaG4uV2luZG93",
          "SWRzGhYuZGIuYXV0b2JhaG4uV2luZG93SWRzEkYKC0Nsb3NlV2luZG93Eh8u",
          "ZGIuYXV0b2JhaG4uQ2xvc2VXaW5kb3dSZXF1ZXN0GhYuZ29vZ2xlLnByb3Rv",
          "YnVmLkVtcHR5GiCS2wQcZGIuYXV0b2JhaG4uV29ya3NwYWNlU2VydmljZUIY",
          "qgIVR2VuZXJhdGVkLkRiLkF1dG9iYWhuYgZwcm90bzM=")),
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Generated.BrariVan.BaseWindowTypesReflection.Descriptor, global::Generated.Interop.UniqueIdReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Generated.BrariVan.WorkspaceStatus), typeof(global::Generated.BrariVan.WindowStateType), typeof(global::Generated.BrariVan.IncludeInnerLayoutType), typeof(global::Generated.BrariVan.Orientation), typeof(global::Generated.BrariVan.WindowEventType), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.OpenWorkspaceRequest), global::Generated.BrariVan.OpenWorkspaceRequest.Parser, new[]{ "SerializedWorkspace", "SerializedAreaMapping", "SerializedAreaLayouts" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WorkspaceId), global::Generated.BrariVan.WorkspaceId.Parser, new[]{ "Value" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WorkspaceStatusResponse), global::Generated.BrariVan.WorkspaceStatusResponse.Parser, new[]{ "Status", "WorkspaceWindowStates" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.DesktopLayoutResponse), global::Generated.BrariVan.DesktopLayoutResponse.Parser, new[]{ "SerializedLayout", "SerializedAreaMapping", "SerializedAreaToTagsMapping" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.ChangePinnedOrderRequest), global::Generated.BrariVan.ChangePinnedOrderRequest.Parser, new[]{ "WindowId", "NewPinnedIndex" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AddWindowsRequest), global::Generated.BrariVan.AddWindowsRequest.Parser, new[]{ "Windows" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AddWindowItem), global::Generated.BrariVan.AddWindowItem.Parser, new[]{ "OpenWindowState", "WindowInfo" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AddWindowsResponse), global::Generated.BrariVan.AddWindowsResponse.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.PerWindowLayoutRequest), global::Generated.BrariVan.PerWindowLayoutRequest.Parser, new[]{ "WindowStateFilter", "InnerLayoutRequestType", "IncludeWindowsIdsFilter" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.PerWindowLayoutResponse), global::Generated.BrariVan.PerWindowLayoutResponse.Parser, new[]{ "Windows" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.StorableWindow), global::Generated.BrariVan.StorableWindow.Parser, new[]{ "Running", "Saved" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.OptionalWindowInfo), global::Generated.BrariVan.OptionalWindowInfo.Parser, new[]{ "Info" }, new[]{ "Window" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WindowInfo), global::Generated.BrariVan.WindowInfo.Parser, new[]{ "WindowId", "Size", "WindowPosition", "IsChanged", "WindowState", "IsActive", "Area", "Title", "IsTitleOverriden", "IsUnloaded", "UnloadedOn", "OpenedOn", "Pinned", "UpdatedOn", "IsTopmost" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pinned), global::Generated.BrariVan.Pinned.Parser, new[]{ "Order" }, new[]{ "Pinned" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Area), global::Generated.BrariVan.Area.Parser, new[]{ "DockableArea", "TabsArea", "ProportionalSize" }, new[]{ "Content" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.DockingArea), global::Generated.BrariVan.DockingArea.Parser, new[]{ "SplitsOrientation", "Areas" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.TabsArea), global::Generated.BrariVan.TabsArea.Parser, new[]{ "Tabs" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Tab), global::Generated.BrariVan.Tab.Parser, new[]{ "AreaId", "Base64Icon", "Title", "IsTitleOverriden", "IsActive", "IsSelected", "Content", "HashCode", "PlexusInteropInfo", "ContextIds", "AppTags", "AppKey" }, new[]{ "Layout" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.AppInstancePlexusInteropInfo), global::Generated.BrariVan.AppInstancePlexusInteropInfo.Parser, new[]{ "AppInstanceId", "AppIds" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WindowIds), global::Generated.BrariVan.WindowIds.Parser, new[]{ "Ids" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WindowEvent), global::Generated.BrariVan.WindowEvent.Parser, new[]{ "Ids", "EventType" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.CloseWindowRequest), global::Generated.BrariVan.CloseWindowRequest.Parser, new[]{ "WindowId", "Force" }, null, null, null)
          }));
    }
    #endregion
  }
}
#endregion Designer generated code
