/*
 * Declares the Plexus.Interop contracts for a tagging service named by Id. It holds seven
 * method-name constants, a Descriptor that pairs each name with its request and response message
 * types, one proxy interface per method for callers and one Impl interface per method for
 * handlers. A Descriptor is built either from Id alone or from Id plus an alias. DefaultDescriptor
 * holds one alias-free instance, created when the class is first used. Six methods are unary and
 * complete with one reply. TaggingEventStream is server streaming, so its handler writes
 * TaggingEvent messages into a channel instead of returning a value.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using scg = global::System.Collections.Generic;
namespace Generated.BrariVan {
  // service interface
  public static class AppTaggingService {
    /// <summary>
    /// Service name passed as the first argument to every Plexus.Interop.Method factory call in
    /// both Descriptor constructors, so changing it changes the identity of all seven methods at
    /// once.
    /// </summary>
    public const string Id = "brarivan.AppTaggingService";
    /// <summary>
    /// Each method name is paired with Id in both Descriptor constructors, so renaming one here
    /// renames it for callers and handlers alike.
    /// </summary>
    public const string GetAppTagsMethodId = "GetAppTags";
    public const string ChangeAppTagMethodId = "ChangeAppTag";
    public const string GetCurrentAppTagsMethodId = "GetCurrentAppTags";
    public const string ChangeCurrentAppTagMethodId = "ChangeCurrentAppTag";
    public const string GetAllAppsWithTagMethodId = "GetAllAppsWithTag";
    public const string GetAllAppTagsMethodId = "GetAllAppTags";
    public const string TaggingEventStreamMethodId = "TaggingEventStream";

    /// <summary>
    /// Returns a new Descriptor on every call; DefaultDescriptor is the only instance the class
    /// keeps.
    /// </summary>
    public static Descriptor CreateDescriptor() {
      return new Descriptor();
    }

    /// <summary>
    /// Passes the alias through to the alias constructor, which inserts it into every method
    /// factory call.
    /// </summary>
    public static Descriptor CreateDescriptor(string @alias) {
      return new Descriptor(@alias);
    }

    /// <summary>
    /// Initialized once, when the class is first touched, through the parameterless constructor, so
    /// it carries no alias.
    /// </summary>
    public static readonly Descriptor DefaultDescriptor = CreateDescriptor();

    /// <summary>
    /// Holds one typed method handle per service method. The setters are private, so the handles
    /// cannot change once a constructor finishes.
    /// </summary>
    public sealed class Descriptor {
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.AppInstanceIdentifier, global::Generated.BrariVan.AppTagsInfo> GetAppTagsMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.ChangeAppTagRequest, global::Generated.BrariVan.ChangeAppTagResponse> ChangeAppTagMethod { get; private set; }
      /// <summary>
      /// Takes the well-known Empty message as its request, so callers send no data.
      /// </summary>
      public Plexus.Interop.UnaryMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AppTagsInfo> GetCurrentAppTagsMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.ChangeAppTagOperation, global::Generated.BrariVan.ChangeAppTagResponse> ChangeCurrentAppTagMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Generated.BrariVan.SingleTag, global::Generated.BrariVan.AppsWithTagsList> GetAllAppsWithTagMethod { get; private set; }
      public Plexus.Interop.UnaryMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AppsWithTagsList> GetAllAppTagsMethod { get; private set; }
      /// <summary>
      /// The only server-streaming handle in this service: one Empty request can be answered by
      /// many TaggingEvent messages.
      /// </summary>
      public Plexus.Interop.ServerStreamingMethod<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.TaggingEvent> TaggingEventStreamMethod { get; private set; }

      /// <summary>
      /// Builds all seven handles from Id and the matching method-name constant. Each request and
      /// response type pair must match the proxy and Impl interfaces below, or the two sides will
      /// disagree on message types.
      /// </summary>
      public Descriptor() {
        GetAppTagsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.AppInstanceIdentifier, global::Generated.BrariVan.AppTagsInfo>(Id, GetAppTagsMethodId);
        ChangeAppTagMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.ChangeAppTagRequest, global::Generated.BrariVan.ChangeAppTagResponse>(Id, ChangeAppTagMethodId);
        GetCurrentAppTagsMethod = Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AppTagsInfo>(Id, GetCurrentAppTagsMethodId);
        ChangeCurrentAppTagMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.ChangeAppTagOperation, global::Generated.BrariVan.ChangeAppTagResponse>(Id, ChangeCurrentAppTagMethodId);
        GetAllAppsWithTagMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.SingleTag, global::Generated.BrariVan.AppsWithTagsList>(Id, GetAllAppsWithTagMethodId);
        GetAllAppTagsMethod = Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AppsWithTagsList>(Id, GetAllAppTagsMethodId);
        TaggingEventStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.TaggingEvent>(Id, TaggingEventStreamMethodId);
      }

      /// <summary>
      /// Builds the same seven handles as the parameterless constructor, with the alias inserted
      /// between Id and the method name in every factory call.
      /// </summary>
      public Descriptor(string @alias) {
        GetAppTagsMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.AppInstanceIdentifier, global::Generated.BrariVan.AppTagsInfo>(Id, @alias, GetAppTagsMethodId);
        ChangeAppTagMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.ChangeAppTagRequest, global::Generated.BrariVan.ChangeAppTagResponse>(Id, @alias, ChangeAppTagMethodId);
        GetCurrentAppTagsMethod = Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AppTagsInfo>(Id, @alias, GetCurrentAppTagsMethodId);
        ChangeCurrentAppTagMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.ChangeAppTagOperation, global::Generated.BrariVan.ChangeAppTagResponse>(Id, @alias, ChangeCurrentAppTagMethodId);
        GetAllAppsWithTagMethod = Plexus.Interop.Method.Unary<global::Generated.BrariVan.SingleTag, global::Generated.BrariVan.AppsWithTagsList>(Id, @alias, GetAllAppsWithTagMethodId);
        GetAllAppTagsMethod = Plexus.Interop.Method.Unary<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.AppsWithTagsList>(Id, @alias, GetAllAppTagsMethodId);
        TaggingEventStreamMethod = Plexus.Interop.Method.ServerStreaming<global::Google.Protobuf.WellKnownTypes.Empty, global::Generated.BrariVan.TaggingEvent>(Id, @alias, TaggingEventStreamMethodId);
      }
    }

    /// <summary>
    /// Caller-side contract that returns a call object for one AppInstanceIdentifier request, not
    /// the AppTagsInfo reply itself.
    /// </summary>
    public interface IGetAppTagsProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.AppTagsInfo> GetAppTags(global::Generated.BrariVan.AppInstanceIdentifier request);
    }

    public interface IChangeAppTagProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.ChangeAppTagResponse> ChangeAppTag(global::Generated.BrariVan.ChangeAppTagRequest request);
    }

    public interface IGetCurrentAppTagsProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.AppTagsInfo> GetCurrentAppTags(global::Google.Protobuf.WellKnownTypes.Empty request);
    }

    public interface IChangeCurrentAppTagProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.ChangeAppTagResponse> ChangeCurrentAppTag(global::Generated.BrariVan.ChangeAppTagOperation request);
    }

    public interface IGetAllAppsWithTagProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.AppsWithTagsList> GetAllAppsWithTag(global::Generated.BrariVan.SingleTag request);
    }

    public interface IGetAllAppTagsProxy {
      Plexus.Interop.IUnaryMethodCall<global::Generated.BrariVan.AppsWithTagsList> GetAllAppTags(global::Google.Protobuf.WellKnownTypes.Empty request);
    }

    /// <summary>
    /// Unlike the other proxies, this returns a server-streaming call object that yields
    /// TaggingEvent messages.
    /// </summary>
    public interface ITaggingEventStreamProxy {
      Plexus.Interop.IServerStreamingMethodCall<global::Generated.BrariVan.TaggingEvent> TaggingEventStream(global::Google.Protobuf.WellKnownTypes.Empty request);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface IGetAppTagsImpl {
      /// <summary>
      /// The handler receives the request and a MethodCallContext, and completes the task with
      /// exactly one AppTagsInfo reply.
      /// </summary>
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.AppTagsInfo> GetAppTags(global::Generated.BrariVan.AppInstanceIdentifier request, Plexus.Interop.MethodCallContext context);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface IChangeAppTagImpl {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.ChangeAppTagResponse> ChangeAppTag(global::Generated.BrariVan.ChangeAppTagRequest request, Plexus.Interop.MethodCallContext context);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface IGetCurrentAppTagsImpl {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.AppTagsInfo> GetCurrentAppTags(global::Google.Protobuf.WellKnownTypes.Empty request, Plexus.Interop.MethodCallContext context);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface IChangeCurrentAppTagImpl {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.ChangeAppTagResponse> ChangeCurrentAppTag(global::Generated.BrariVan.ChangeAppTagOperation request, Plexus.Interop.MethodCallContext context);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface IGetAllAppsWithTagImpl {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.AppsWithTagsList> GetAllAppsWithTag(global::Generated.BrariVan.SingleTag request, Plexus.Interop.MethodCallContext context);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface IGetAllAppTagsImpl {
      global::System.Threading.Tasks.Task<global::Generated.BrariVan.AppsWithTagsList> GetAllAppTags(global::Google.Protobuf.WellKnownTypes.Empty request, Plexus.Interop.MethodCallContext context);
    }

    /** <summary>Base interface for server side implementation of brarivan.AppTaggingService service.</summary> */
    public interface ITaggingEventStreamImpl {
      /// <summary>
      /// Returns a plain Task with no result. Responses are delivered only by writing TaggingEvent
      /// messages into responseStream.
      /// </summary>
      global::System.Threading.Tasks.Task TaggingEventStream(global::Google.Protobuf.WellKnownTypes.Empty request, Plexus.Channels.IWritableChannel<global::Generated.BrariVan.TaggingEvent> responseStream, Plexus.Interop.MethodCallContext context);
    }
  }
}
#endregion
