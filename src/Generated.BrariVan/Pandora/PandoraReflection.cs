/*
 * Builds, once per process, the descriptor that describes every Pandora message and enum, and
 * links each descriptor to its .NET type and parser. The message classes read their own Descriptor
 * properties by indexing into this descriptor's message list, so the position of each entry in the
 * type-info list here is part of their contract. The descriptor is decoded from an embedded base64
 * string and then resolved against two dependency descriptors, so those must be usable when this
 * class is first touched.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan.Pandora {

  /// <summary>Holder for reflection information generated from db/autobahn/pandora/pandora.proto</summary>
  public static class PandoraReflection {
    #region Descriptor
    /// <summary>File descriptor for db/autobahn/pandora/pandora.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this triggers the static constructor first, so callers always see a fully built
      // descriptor.
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor and never changed after it runs.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, before the first access to any member of the class, so lazy
    /// building needs no lock here.
    /// </summary>
    static PandoraReflection() {
      // The decoded bytes are a serialized file description, and they are passed on unread; the
      // string itself must not be edited by hand.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiFkYi9hdXRvYmFobi9wYW5kb3JhL3BhbmRvcmEucHJvdG8SE2RiLmF1dG9i",
            "YWhuLnBhbmRvcmEaG2dvb2dsZS9wcm90b2J1Zi9lbXB0eS5wcm90bxoVaW50",
            "ZXJvcC9vcHRpb25zLnByb3RvIogDCg5QYW5kb3JhQ29tbWFuZBI7Cgdjb250",
            "ZXh0GAEgASgLMiouZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3JhQ29udGV4",
            "dENvbW1hbmQSRwoOYnJpbmdfdG9fZnJvbnQYAiABKAsyLy5kYi5hdXRvYmFo",
            "bi5wYW5kb3JhLlBhbmRvcmFCcmluZ1RvRnJvbnRDb21tYW5kEkIKC3VwZGF0",
            "ZV90ZXh0GAMgASgLMi0uZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3JhVXBk",
            "YXRlVGV4dENvbW1hbmQSQgoLZnVsbF9zY3JlZW4YBCABKAsyLS5kYi5hdXRv",
            "YmFobi5wYW5kb3JhLlBhbmRvcmFGdWxsU2NyZWVuQ29tbWFuZBJACgpuZXdf",
            "d2luZG93GAUgASgLMiwuZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3JhTmV3",
            "V2luZG93Q29tbWFuZDomktsEImRiLmF1dG9iYWhuLnBhbmRvcmEuUGFuZG9y",
            "YUNvbW1hbmQifAoYUGFuZG9yYUZ1bGxTY3JlZW5Db21tYW5kEhEKCXBsdWdp",
            "bl9pZBgBIAEoCRIbChNpc19wYW5kb3JhX3RvcF9tb3N0GAIgASgIOjCS2wQs",
            "ZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3JhRnVsbFNjcmVlbkNvbW1hbmQi",
            "WgoYUGFuZG9yYVVwZGF0ZVRleHRDb21tYW5kEgwKBHRleHQYASABKAk6MJLb",
            "BCxkYi5hdXRvYmFobi5wYW5kb3JhLlBhbmRvcmFVcGRhdGVUZXh0Q29tbWFu",
            "ZCJQChpQYW5kb3JhQnJpbmdUb0Zyb250Q29tbWFuZDoyktsELmRiLmF1dG9i",
            "YWhuLnBhbmRvcmEuUGFuZG9yYUJyaW5nVG9Gcm9udENvbW1hbmQilgIKFVBh",
            "bmRvcmFDb250ZXh0Q29tbWFuZBJMCg1hZGRfb3JfdXBkYXRlGAEgASgLMjUu",
            "ZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3JhQWRkT3JVcGRhdGVDb250ZXh0",
            "Q29tbWFuZBJACgZyZW1vdmUYAiABKAsyMC5kYi5hdXRvYmFobi5wYW5kb3Jh",
            "LlBhbmRvcmFSZW1vdmVDb250ZXh0Q29tbWFuZBI+CgVjbGVhchgDIAEoCzIv",
            "LmRiLmF1dG9iYWhuLnBhbmRvcmEuUGFuZG9yYUNsZWFyQ29udGV4dENvbW1h",
            "bmQ6LZLbBClkYi5hdXRvYmFobi5wYW5kb3JhLlBhbmRvcmFDb250ZXh0Q29t",
            "bWFuZCKVAQogUGFuZG9yYUFkZE9yVXBkYXRlQ29udGV4dENvbW1hbmQSNwoH",
            "Y29udGV4dBgBIAEoCzImLmRiLmF1dG9iYWhuLnBhbmRvcmEuUGFuZG9yYUNv",
            "bnRleHRTZXQ6OJLbBDRkYi5hdXRvYmFobi5wYW5kb3JhLlBhbmRvcmFBZGRP",
            "clVwZGF0ZUNvbnRleHRDb21tYW5kIl4KG1BhbmRvcmFSZW1vdmVDb250ZXh0",
            "Q29tbWFuZBIKCgJpZBgBIAEoCTozktsEL2RiLmF1dG9iYWhuLnBhbmRvcmEu",
            "UGFuZG9yYVJlbW92ZUNvbnRleHRDb21tYW5kIlAKGlBhbmRvcmFDbGVhckNv",
            "bnRleHRDb21tYW5kOjKS2wQuZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3Jh",
            "Q2xlYXJDb250ZXh0Q29tbWFuZCLMAgoRUGFuZG9yYUNvbnRleHRTZXQSCgoC",
            "aWQYASABKAkSRAoMZGlzcGxheV9kYXRhGAIgASgLMi4uZGIuYXV0b2JhaG4u",
            "cGFuZG9yYS5QYW5kb3JhQ29udGV4dERpc3BsYXlEYXRhEj4KCXdvcmtfYXJl",
            "YRgDIAEoCzIrLmRiLmF1dG9iYWhuLnBhbmRvcmEuUGFuZG9yYVdvcmtBcmVh",
            "Q29udGV4dBJGCg1wbHVnaW5fZmlsdGVyGAQgASgLMi8uZGIuYXV0b2JhaG4u",
            "cGFuZG9yYS5QYW5kb3JhQ29udGV4dFBsdWdpbkZpbHRlchIyCgVpdGVtcxgF",
            "IAMoCzIjLmRiLmF1dG9iYWhuLnBhbmRvcmEuUGFuZG9yYUNvbnRleHQ6KZLb",
            "BCVkYi5hdXRvYmFobi5wYW5kb3JhLlBhbmRvcmFDb250ZXh0U2V0Im0KGVBh",
            "bmRvcmFDb250ZXh0RGlzcGxheURhdGESDAoEdGV4dBgBIAEoCRIPCgdjYXB0",
            "aW9uGAIgASgJOjGS2wQtZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5kb3JhQ29u",
            "dGV4dERpc3BsYXlEYXRhIlsKFlBhbmRvcmFXb3JrQXJlYUNvbnRleHQSEQoJ",
            "cGx1Z2luX2lkGAEgASgJOi6S2wQqZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5k",
            "b3JhV29ya0FyZWFDb250ZXh0IowBChpQYW5kb3JhQ29udGV4dFBsdWdpbkZp",
            "bHRlchI6CgRtb2RlGAEgASgOMiwuZGIuYXV0b2JhaG4ucGFuZG9yYS5QYW5k",
            "b3JhUGx1Z2luRmlsdGVyTW9kZToyktsELmRiLmF1dG9iYWhuLnBhbmRvcmEu",
            "UGFuZG9yYUNvbnRleHRQbHVnaW5GaWx0ZXIiVAoOUGFuZG9yYUNvbnRleHQS",
            "DAoEdHlwZRgBIAEoCRIMCgRkYXRhGAIgASgJOiaS2wQiZGIuYXV0b2JhaG4u",
            "cGFuZG9yYS5QYW5kb3JhQ29udGV4dCJZChdQYW5kb3JhTmV3V2luZG93Q29t",
            "bWFuZBINCgVzbGF2ZRgBIAEoCDovktsEK2RiLmF1dG9iYWhuLnBhbmRvcmEu",
            "UGFuZG9yYU5ld1dpbmRvd0NvbW1hbmQqQQoXUGFuZG9yYVBsdWdpbkZpbHRl",
            "ck1vZGUSCAoETm9uZRAAEhwKGEZpbHRlckJ5U3VwcG9ydGVkQ29udGV4dBAB",
            "QiCqAh1HZW5lcmF0ZWQuRGIuQXV0b2JhaG4uUGFuZG9yYWIGcHJvdG8z"));
      // FromGeneratedCode pairs the decoded description with the dependency descriptors and the
      // CLR type list; referring to each dependency's Descriptor property also forces that
      // dependency to be built first.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Generated.Interop.OptionsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Generated.BrariVan.Pandora.PandoraPluginFilterMode), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraCommand), global::Generated.BrariVan.Pandora.PandoraCommand.Parser, new[]{ "Context", "BringToFront", "UpdateText", "FullScreen", "NewWindow" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraFullScreenCommand), global::Generated.BrariVan.Pandora.PandoraFullScreenCommand.Parser, new[]{ "PluginId", "IsPandoraTopMost" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraUpdateTextCommand), global::Generated.BrariVan.Pandora.PandoraUpdateTextCommand.Parser, new[]{ "Text" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraBringToFrontCommand), global::Generated.BrariVan.Pandora.PandoraBringToFrontCommand.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraContextCommand), global::Generated.BrariVan.Pandora.PandoraContextCommand.Parser, new[]{ "AddOrUpdate", "Remove", "Clear" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraAddOrUpdateContextCommand), global::Generated.BrariVan.Pandora.PandoraAddOrUpdateContextCommand.Parser, new[]{ "Context" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraRemoveContextCommand), global::Generated.BrariVan.Pandora.PandoraRemoveContextCommand.Parser, new[]{ "Id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraClearContextCommand), global::Generated.BrariVan.Pandora.PandoraClearContextCommand.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraContextSet), global::Generated.BrariVan.Pandora.PandoraContextSet.Parser, new[]{ "Id", "DisplayData", "WorkArea", "PluginFilter", "Items" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraContextDisplayData), global::Generated.BrariVan.Pandora.PandoraContextDisplayData.Parser, new[]{ "Text", "Caption" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraWorkAreaContext), global::Generated.BrariVan.Pandora.PandoraWorkAreaContext.Parser, new[]{ "PluginId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraContextPluginFilter), global::Generated.BrariVan.Pandora.PandoraContextPluginFilter.Parser, new[]{ "Mode" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraContext), global::Generated.BrariVan.Pandora.PandoraContext.Parser, new[]{ "Type", "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Generated.BrariVan.Pandora.PandoraNewWindowCommand), global::Generated.BrariVan.Pandora.PandoraNewWindowCommand.Parser, new[]{ "Slave" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
