/*
 * Binds the GetPermissions request and response messages to a unary call keyed by the service id
 * and method id constants. A Descriptor holds that method definition, built with or without an
 * alias. The impl interface is the handler side: it takes a call context and returns a task. The
 * proxy interface starts a call and returns its call object. DefaultDescriptor is built once,
 * without an alias, when the class is first used.
 */
using System.Threading.Tasks;
using Plexus.Interop;

namespace Generated.BrariVan
{
    #region Runtime initialization code
    public static class EntitlementService
    {
        public const string Id = "brarivan.EntitlementService";
        public const string GetPermissionsMethodId = "GetPermissions";
        public sealed class Descriptor
        {
            public UnaryMethod<GetPermissionsRequest, GetPermissionsResponse> GetPermissionsMethod { get; private set; }
            public Descriptor()
            {
                // Without an alias, the method is keyed only by the service id and method id
                // above.
                GetPermissionsMethod = Method.Unary<GetPermissionsRequest, GetPermissionsResponse>(Id, GetPermissionsMethodId);
            }
            public Descriptor(string alias)
            {
                GetPermissionsMethod = Method.Unary<GetPermissionsRequest, GetPermissionsResponse>(Id, alias, GetPermissionsMethodId);
            }
        }
        public interface IGetPermissionsImpl
        {
            Task<GetPermissionsResponse> GetPermissions(GetPermissionsRequest request, MethodCallContext context);
        }
        public interface IGetPermissionsProxy
        {
            IUnaryMethodCall<GetPermissionsResponse> GetPermissions(GetPermissionsRequest request);
        }
        public static Descriptor CreateDescriptor()
        {
            return new Descriptor();
        }
        public static Descriptor CreateDescriptor(string alias)
        {
            return new Descriptor(alias);
        }
        public static readonly Descriptor DefaultDescriptor = CreateDescriptor();
    }
    #endregion
}
