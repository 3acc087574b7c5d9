/*
 * Declares the Plexus.Interop contracts for an auth service with a single server-streaming method.
 * It holds a Descriptor with that method's typed handle, a caller proxy interface and a handler
 * interface. The handle is built from Id and the method-name constant, optionally with an alias,
 * and DefaultDescriptor holds one alias-free instance.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {
  // service interface
  public static class AuthService {
    public const string Id = "brarivan.AuthService";
    public const string GetAuthTokenStreamMethodId = "GetAuthTokenStream";

    public static Descriptor CreateDescriptor() {
      return new Descriptor();
    }

    public static Descriptor CreateDescriptor(string @alias) {
      return new Descriptor(@alias);
    }

    public static readonly Descriptor DefaultDescriptor = CreateDescriptor();

    public sealed class Descriptor {
      /// <summary>
      /// The request is Empty, and each streamed reply is an AuthToken message.
      /// </summary>
      public Plexus.Interop.ServerStreamingMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AuthToken> GetAuthTokenStreamMethod { get; private set; }

      public Descriptor() {
        GetAuthTokenStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AuthToken>(Id, GetAuthTokenStreamMethodId);
      }

      public Descriptor(string @alias) {
        GetAuthTokenStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AuthToken>(Id, @alias, GetAuthTokenStreamMethodId);
      }
    }

    public interface IGetAuthTokenStreamProxy {
      Plexus.Interop.IServerStreamingMethodCall<global::Generated.BrariVan.AuthToken> GetAuthTokenStream(global::Google.Protobuf.WellKnownTypes.Empty request);
    }

    /** <summary>Base interface for server side implementation of brarivan.AuthService service.</summary> */
    public interface IGetAuthTokenStreamImpl {
      /// <summary>
      /// The handler writes AuthToken messages into responseStream; the returned Task carries no
      /// value.
      /// </summary>
      global::System.Threading.Tasks.Task GetAuthTokenStream(global::Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<global::Generated.BrariVan.AuthToken> responseStream, Plexus.Interop.MethodCallContext context);
    }
  }
}
#endregion
