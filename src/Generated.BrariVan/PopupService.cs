/*
 * Describes a remote service with one unary call, OpenLink, which takes an OpenLinkRequest and
 * returns Empty. Descriptor builds the method handle from the service Id and method name,
 * optionally with an alias, and DefaultDescriptor is one such instance built when the type
 * initializes. The two interfaces give the calling side's signature, which returns an
 * IUnaryMethodCall, and the handling side's signature, which returns a Task and also receives a
 * MethodCallContext.
 */
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Plexus.Interop;
using Plexus;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;

namespace Generated.BrariVan {
  public static class PopupService {
    #region Methods descriptor
    /// <summary>
    /// Id and OpenLinkMethodId together name the call, so changing either string changes what the
    /// method handle refers to.
    /// </summary>
    public const string Id = "brarivan.PopupService";
    public const string OpenLinkMethodId = "OpenLink";
    public sealed class Descriptor {
      public UnaryMethod<global::Generated.BrariVan.OpenLinkRequest, global::Google.Protobuf.WellKnownTypes.Empty> OpenLinkMethod { get; private set; }

      public Descriptor() {
        OpenLinkMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.OpenLinkRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, OpenLinkMethodId);
      }

      public Descriptor(string alias) {
        // The alias is passed to Method.Unary between the service Id and the method id; the
        // parameterless constructor leaves it out.
        OpenLinkMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.OpenLinkRequest, global::Google.Protobuf.WellKnownTypes.Empty>(Id, alias, OpenLinkMethodId);
      }
    }

    public static Descriptor CreateDescriptor() {
      return new Descriptor();
    }

    public static Descriptor CreateDescriptor(string alias) {
      return new Descriptor(alias);
    }

    /// <summary>
    /// Built once, on first use of PopupService. Use CreateDescriptor(alias) when a handle with an
    /// alias is needed.
    /// </summary>
    public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    #endregion

    #region Service interface and proxy

    public interface IOpenLinkProxy {
      // Proxy method stubs
      IUnaryMethodCall<global::Google.Protobuf.WellKnownTypes.Empty> OpenLink(global::Generated.BrariVan.OpenLinkRequest request);
    }

    public interface IOpenLinkImpl {
      Task<global::Google.Protobuf.WellKnownTypes.Empty> OpenLink(global::Generated.BrariVan.OpenLinkRequest request, MethodCallContext context);
    }
    #endregion
  }
}
