/*
 * Builds the protobuf reflection descriptor that the message classes in this namespace look up by
 * position. The static constructor decodes a base64 text into bytes. It passes those bytes, the
 * descriptors of three imported files and a table of CLR types to
 * FileDescriptor.FromGeneratedCode, then stores the result in a private field that the Descriptor
 * property returns. RibbonServiceInitializationResult and WindowHandle read
 * Descriptor.MessageTypes[0] and [1], so the order of the type table must match the order of
 * message types inside the decoded bytes.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace Generated.BrariVan {

  /// <summary>Holder for reflection information generated from db/autobahn/app_launch_ribbon_service.proto</summary>
  public static partial class AppLaunchRibbonServiceReflection {

    #region Descriptor
    /// <summary>File descriptor for db/autobahn/app_launch_ribbon_service.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter is first reached, so callers
      // get a descriptor that is already built.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor and not changed afterwards.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor at most once, even when several threads touch the class at
    /// the same time; if it throws, every later use of the class fails with a
    /// TypeInitializationException.
    /// </summary>
    static AppLaunchRibbonServiceReflection() {
      // The pieces are joined before decoding because together they form one base64 text;
      // FromBase64String throws if the joined text is not valid base64.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CitkYi9hdXRvYmFobi9hcHBfbGF1bmNoX3JpYmJvbl9zZXJ2aWNlLnByb3Rv",
            "EgtkYi5hdXRvYmFobhobZ29vZ2xlL3Byb3RvYnVmL2VtcHR5LnByb3RvGiNk",
            "Yi9hdXRvYmFobi9iYXNlX3dpbmRvd190eXBlcy5wcm90bxoVaW50ZXJvcC9v",
            "cHRpb25zLnByb3RvImoKIVJpYmJvblNlcnZpY2VJbml0aWFsaXphdGlvblJl",
            "c3VsdBISCgpwcm9jZXNzX2lkGAEgASgMOjGS2wQtZGIuYXV0b2JhaG4uUmli",
            "Ym9uU2VydmljZUluaXRpYWxpemF0aW9uUmVzdWx0IlcKDFdpbmRvd0hhbmRs",
            "ZRIVCg13aW5kb3dfaGFuZGxlGAEgASgMEhIKCnByb2Nlc3NfaWQYAiABKAw6",
            "HJLbBBhkYi5hdXRvYmFobi5XaW5kb3dIYW5kbGUiqQEKHE5ld1dpbmRvd0xh",
            "dW5jaENvbnRleHRGb3JUYWISRgoZbmV3X3dpbmRvd19sYXVuY2hfY29udGV4",
            "dBgBIAEoCzIjLmRiLmF1dG9iYWhuLk5ld1dpbmRvd0xhdW5jaENvbnRleHQS",
            "EwoLc2libGluZ190YWIYAiABKAk6LJLbBChkYi5hdXRvYmFobi5OZXdXaW5k",
            "b3dMYXVuY2hDb250ZXh0Rm9yVGFiIvoBChZOZXdXaW5kb3dMYXVuY2hDb250",
            "ZXh0EkcKGWluaXRpYXRvcl93aW5kb3dfcG9zaXRpb24YASABKAsyJC5kYi5h",
            "dXRvYmFobi5TY3JlZW5SZWN0YW5nbGVQb3NpdGlvbhJIChppbml0aWF0b3Jf",
            "Y29udHJvbF9wb3NpdGlvbhgCIAEoCzIkLmRiLmF1dG9iYWhuLlNjcmVlblJl",
            "Y3RhbmdsZVBvc2l0aW9uEiUKHWluaXRpYXRvcl93aW5kb3dfd29ya3NwYWNl",
            "X2lkGAMgASgJOiaS2wQiZGIuYXV0b2JhaG4uTmV3V2luZG93TGF1bmNoQ29u",
            "dGV4dDL8BAoWQXBwTGF1bmNoUmliYm9uU2VydmljZRJFChNXYWl0VGlsbElu",
            "aXRpYWxpemVkEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5ElgKGVNob3dOZXdXaW5kb3dMYXVuY2hSaWJib24SIy5k",
            "Yi5hdXRvYmFobi5OZXdXaW5kb3dMYXVuY2hDb250ZXh0GhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5EmQKH1Nob3dOZXdXaW5kb3dMYXVuY2hSaWJib25Gb3JU",
            "YWISKS5kYi5hdXRvYmFobi5OZXdXaW5kb3dMYXVuY2hDb250ZXh0Rm9yVGFi",
            "GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5EmEKF0luaXRpYWxpemVSaWJib25T",
            "ZXJ2aWNlEhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Gi4uZGIuYXV0b2JhaG4u",
            "UmliYm9uU2VydmljZUluaXRpYWxpemF0aW9uUmVzdWx0EmEKH1Nob3dOZXdX",
            "aW5kb3dMYXVuY2hSaWJib25IYW5kbGUSIy5kYi5hdXRvYmFobi5OZXdXaW5k",
            "b3dMYXVuY2hDb250ZXh0GhkuZGIuYXV0b2JhaG4uV2luZG93SGFuZGxlEm0K",
            "JVNob3dOZXdXaW5kb3dMYXVuY2hSaWJib25Gb3JUYWJIYW5kbGUSKS5kYi5h",
            "dXRvYmFobi5OZXdXaW5kb3dMYXVuY2hDb250ZXh0Rm9yVGFiGhkuZGIuYXV0",
            "b2JhaG4uV2luZG93SGFuZGxlGiaS2wQiZGIuYXV0b2JhaG4uQXBwTGF1bmNo",
            "UmliYm9uU2VydmljZUIYqgIVR2VuZXJhdGVkLkRiLkF1dG9iYWhuYgZwcm90",
            "bzM="));
      // Each inner GeneratedClrTypeInfo pairs a message class with its parser and its property
      // names, which reflection matches to the descriptor's fields by position. The trailing nulls
      // register no oneofs, nested enums or nested types, and the leading null registers no
      // file-level enums. The property is named WindowHandle_ with an underscore because C#
      // forbids a member named like its enclosing type.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Generated.BrariVan.BaseWindowTypesReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.RibbonServiceInitializationResult), global::Generated.BrariVan.RibbonServiceInitializationResult.Parser, new[]{ "ProcessId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.WindowHandle), global::Generated.BrariVan.WindowHandle.Parser, new[]{ "WindowHandle_", "ProcessId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.NewWindowLaunchContextForTab), global::Generated.BrariVan.NewWindowLaunchContextForTab.Parser, new[]{ "NewWindowLaunchContext", "SiblingTab" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.NewWindowLaunchContext), global::Generated.BrariVan.NewWindowLaunchContext.Parser, new[]{ "InitiatorWindowPosition", "InitiatorControlPosition", "InitiatorWindowWorkspaceId" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
