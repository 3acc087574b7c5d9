/*
 * Builds the protobuf FileDescriptor for the message and enum types listed below and exposes it
 * through Descriptor. The static constructor runs once, decodes an embedded Base64 blob into
 * serialized descriptor bytes, and passes them to FileDescriptor.FromGeneratedCode. It also passes
 * the descriptors of three dependency files and a mapping from descriptor types to CLR types.
 * Reading those dependency descriptors triggers their own reflection classes' static
 * initialization first.
 */
namespace Generated.BrariVan {

  /// <summary>Holder for reflection information generated from db/autobahn/app_launch_service.proto</summary>
  public static class AppLaunchServiceReflection {

    #region Descriptor
    /// <summary>File descriptor for db/autobahn/app_launch_service.proto</summary>
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      // The static constructor finishes before this getter runs, so callers see the built
      // descriptor. If construction threw, each access raises TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor and never reassigned afterward.
    /// </summary>
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this initializer at most once per process, with thread-safe type
    /// initialization, on first use of the class.
    /// </summary>
    static AppLaunchServiceReflection() {
      // string.Concat joins the chunks in order before decoding. Reordering or editing any chunk
      // corrupts the bytes, and invalid Base64 makes FromBase64String throw FormatException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiRkYi9hdXRvYmFobi9hcHBfbGF1bmNoX3NlcnZpY2UucHJvdG8SC2RiLmF1",
            "dG9iYWhuGhtnb29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8aF2ludGVyb3Av",
            "dW5pcXVlX2lkLnByb3RvGhVpbnRlcm9wL29wdGlvbnMucHJvdG8iYAoYR2V0",
            "QXZhaWxhYmxlQXBwc1Jlc3BvbnNlEhoKEmF2YWlsYWJsZV9hcHBfa2V5cxgB",
            "IAMoCTooktsEJGRiLmF1dG9iYWhuLkdldEF2YWlsYWJsZUFwcHNSZXNwb25z",
            "ZSL/AgoQTGF1bmNoQXBwUmVxdWVzdBIPCgdhcHBfa2V5GAEgASgJEhkKEWFw",
            "cF9sb2NhdGlvbl9uYW1lGAIgASgJEhYKDmFwcF9wYXJhbWV0ZXJzGAMgASgJ",
            "EjMKD2FwcF9sYXVuY2hfbW9kZRgEIAEoDjIaLmRiLmF1dG9iYWhuLkFwcExh",
            "dW5jaE1vZGUSXQoZYXBwX2Vudmlyb25tZW50X3ZhcmlhYmxlcxgFIAMoCzI6",
            "LmRiLmF1dG9iYWhuLkxhdW5jaEFwcFJlcXVlc3QuQXBwRW52aXJvbm1lbnRW",
            "YXJpYWJsZXNFbnRyeRISCgppc190b3Btb3N0GAYgASgIEg0KBXdpZHRoGAcg",
            "ASgFEg4KBmhlaWdodBgIIAEoBRo+ChxBcHBFbnZpcm9ubWVudFZhcmlhYmxl",
            "c0VudHJ5EgsKA2tleRgBIAEoCRINCgV2YWx1ZRgCIAEoCToCOAE6IJLbBBxk",
            "Yi5hdXRvYmFobi5MYXVuY2hBcHBSZXF1ZXN0IuECChFMYXVuY2hBcHBSZXNw",
            "b25zZRIXCg9hcHBfaW5zdGFuY2VfaWQYASABKAkSJAocaXNfbmV3X2FwcF9p",
            "bnN0YW5jZV9sYXVuY2hlZBgCIAEoCBJvCiJhcHBfaW5zdGFuY2VfZW52aXJv",
            "bm1lbnRfdmFyaWFibGVzGAMgAygLMkMuZGIuYXV0b2JhaG4uTGF1bmNoQXBw",
            "UmVzcG9uc2UuQXBwSW5zdGFuY2VFbnZpcm9ubWVudFZhcmlhYmxlc0VudHJ5",
            "EjEKFnBsZXh1c19hcHBfaW5zdGFuY2VfaWQYBCABKAsyES5pbnRlcm9wLlVu",
            "aXF1ZUlkGkYKJEFwcEluc3RhbmNlRW52aXJvbm1lbnRWYXJpYWJsZXNFbnRy",
            "eRILCgNrZXkYASABKAkSDQoFdmFsdWUYAiABKAk6AjgBOiGS2wQdZGIuYXV0",
            "b2JhaG4uTGF1bmNoQXBwUmVzcG9uc2UqRQoNQXBwTGF1bmNoTW9kZRILCgdE",
            "RUZBVUxUEAASEwoPU0lOR0xFX0lOU1RBTkNFEAESEgoOTVVMVElfSU5TVEFO",
            "Q0UQAjLTAQoQQXBwTGF1bmNoU2VydmljZRJKCglMYXVuY2hBcHASHS5kYi5h",
            "dXRvYmFobi5MYXVuY2hBcHBSZXF1ZXN0Gh4uZGIuYXV0b2JhaG4uTGF1bmNo",
            "QXBwUmVzcG9uc2USUQoQR2V0QXZhaWxhYmxlQXBwcxIWLmdvb2dsZS5wcm90",
            "b2J1Zi5FbXB0eRolLmRiLmF1dG9iYWhuLkdldEF2YWlsYWJsZUFwcHNSZXNw",
            "b25zZRogktsEHGRiLmF1dG9iYWhuLkFwcExhdW5jaFNlcnZpY2VCGKoCFUdl",
            "bmVyYXRlZC5EYi5BdXRvYmFobmIGcHJvdG8z"));
      // The enum array maps AppLaunchMode, and each message entry maps a CLR type and parser to
      // its field properties, listed in field order. Each trailing one-element array of null marks
      // one nested type with no generated CLR class.
      descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
          new Google.Protobuf.Reflection.FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Generated.Interop.UniqueIdReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new Google.Protobuf.Reflection.GeneratedClrTypeInfo(new[] {typeof(global::Generated.BrariVan.AppLaunchMode), }, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.GetAvailableAppsResponse), global::Generated.BrariVan.GetAvailableAppsResponse.Parser, new[]{ "AvailableAppKeys" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.LaunchAppRequest), global::Generated.BrariVan.LaunchAppRequest.Parser, new[]{ "AppKey", "AppLocationName", "AppParameters", "AppLaunchMode", "AppEnvironmentVariables", "IsTopmost", "Width", "Height" }, null, null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] { null, }),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.LaunchAppResponse), global::Generated.BrariVan.LaunchAppResponse.Parser, new[]{ "AppInstanceId", "IsNewAppInstanceLaunched", "AppInstanceEnvironmentVariables", "PlexusAppInstanceId" }, null, null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion

  }
}
