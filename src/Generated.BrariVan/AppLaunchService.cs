// The Plexus service descriptor of AppLaunchService: its id, methods and per-method Impl/Proxy interfaces, as in
// 074's EntitlementService.Plexus.cs, from the service definition that 079's AppLaunchServiceReflection.cs carries.
using System.Threading.Tasks;
using Plexus.Channels;
using Plexus.Interop;

namespace Generated.BrariVan
{
    #region Runtime initialization code
    /// <summary>
    /// Everything a caller needs to reach this service: the service id, one id string per method, a
    /// Descriptor pairing them into typed definitions, and an Impl and a Proxy interface for each
    /// method.
    /// </summary>
    public static class AppLaunchService
    {
        public const string Id = "brarivan.AppLaunchService";
        /// <summary>
        /// These strings, together with Id, are what the methods are defined under, so changing one
        /// changes the name both sides must agree on.
        /// </summary>
        public const string LaunchAppMethodId = "LaunchApp";
        public const string GetAvailableAppsMethodId = "GetAvailableApps";
        public sealed class Descriptor
        {
            public UnaryMethod<LaunchAppRequest, LaunchAppResponse> LaunchAppMethod { get; private set; }
            public UnaryMethod<Google.Protobuf.WellKnownTypes.Empty, GetAvailableAppsResponse> GetAvailableAppsMethod { get; private set; }
            public Descriptor()
            {
                LaunchAppMethod = Method.Unary<LaunchAppRequest, LaunchAppResponse>(Id, LaunchAppMethodId);
                GetAvailableAppsMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, GetAvailableAppsResponse>(Id, GetAvailableAppsMethodId);
            }
            /// <summary>
            /// Passes the alias along with the service id to every method definition; the
            /// parameterless constructor leaves it out.
            /// </summary>
            public Descriptor(string alias)
            {
                LaunchAppMethod = Method.Unary<LaunchAppRequest, LaunchAppResponse>(Id, alias, LaunchAppMethodId);
                GetAvailableAppsMethod = Method.Unary<Google.Protobuf.WellKnownTypes.Empty, GetAvailableAppsResponse>(Id, alias, GetAvailableAppsMethodId);
            }
        }
        /// <summary>
        /// The serving side implements this, returning the response asynchronously with the call's
        /// MethodCallContext; the matching Proxy is what a client calls.
        /// </summary>
        public interface ILaunchAppImpl
        {
            Task<LaunchAppResponse> LaunchApp(LaunchAppRequest request, MethodCallContext context);
        }
        public interface ILaunchAppProxy
        {
            IUnaryMethodCall<LaunchAppResponse> LaunchApp(LaunchAppRequest request);
        }
        public interface IGetAvailableAppsImpl
        {
            Task<GetAvailableAppsResponse> GetAvailableApps(Google.Protobuf.WellKnownTypes.Empty request, MethodCallContext context);
        }
        public interface IGetAvailableAppsProxy
        {
            IUnaryMethodCall<GetAvailableAppsResponse> GetAvailableApps(Google.Protobuf.WellKnownTypes.Empty request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        /// <summary>
        /// Built once when the class is initialized, with no alias; CreateDescriptor returns a
        /// fresh one on each call.
        /// </summary>
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    #endregion
}

