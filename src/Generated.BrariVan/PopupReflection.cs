/*
 * Registers the file descriptor that declares OpenLinkRequest and the service that uses it. The
 * static constructor decodes the embedded base64 descriptor once and resolves the three
 * descriptors it depends on. It then ties OpenLinkRequest to its parser and to the C# properties
 * Url, Title and Size.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code
namespace Generated.BrariVan {
  /// <summary>Holder for reflection information generated from db/autobahn/popup.proto</summary>
  public static class PopupReflection {
    #region Descriptor
    /// <summary>File descriptor for db/autobahn/popup.proto</summary>
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;

    static PopupReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdkYi9hdXRvYmFobi9wb3B1cC5wcm90bxILZGIuYXV0b2JhaG4aG2dvb2ds",
            "ZS9wcm90b2J1Zi9lbXB0eS5wcm90bxojZGIvYXV0b2JhaG4vYmFzZV93aW5k",
            "b3dfdHlwZXMucHJvdG8aFWludGVyb3Avb3B0aW9ucy5wcm90byJvCg9PcGVu",
            "TGlua1JlcXVlc3QSCwoDdXJsGAEgASgJEg0KBXRpdGxlGAIgASgJEh8KBHNp",
            "emUYAyABKAsyES5kYi5hdXRvYmFobi5TaXplOh+S2wQbZGIuYXV0b2JhaG4u",
            "T3BlbkxpbmtSZXF1ZXN0Mm4KDFBvcHVwU2VydmljZRJACghPcGVuTGluaxIc",
            "LmRiLmF1dG9iYWhuLk9wZW5MaW5rUmVxdWVzdBoWLmdvb2dsZS5wcm90b2J1",
            "Zi5FbXB0eRocktsEGGRiLmF1dG9iYWhuLlBvcHVwU2VydmljZUIYqgIVR2Vu",
            "ZXJhdGVkLkRiLkF1dG9iYWhuYgZwcm90bzM="));
      // Reading each dependency's Descriptor builds that file's descriptor first, so all three
      // must be available before this one. Only OpenLinkRequest is registered here. Its name array
      // must list its properties in the same order as its fields in the descriptor.
      descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
          new Google.Protobuf.Reflection.FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Generated.BrariVan.BaseWindowTypesReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new Google.Protobuf.Reflection.GeneratedClrTypeInfo(null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.OpenLinkRequest), global::Generated.BrariVan.OpenLinkRequest.Parser, new[]{ "Url", "Title", "Size" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
