#pragma warning disable 1591
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace Generated.Interop {

  /// <summary>
  /// Holder for reflection information of interop/options.proto, which every generated service file
  /// imports for its message and service id options. This holder carries the file's name and
  /// package only, which is what the importing descriptors
  /// resolve against (the id options stay as unknown option fields in their descriptors).
  /// </summary>
  public static partial class OptionsReflection {

    /// <summary>File descriptor for interop/options.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static OptionsReflection() {
      // FileDescriptorProto { name: "interop/options.proto", package: "interop", syntax: "proto3" }
      byte[] descriptorData = global::System.Convert.FromBase64String("ChVpbnRlcm9wL29wdGlvbnMucHJvdG8SB2ludGVyb3BiBnByb3RvMw==");
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null));
    }
  }
}

#endregion Designer generated code
