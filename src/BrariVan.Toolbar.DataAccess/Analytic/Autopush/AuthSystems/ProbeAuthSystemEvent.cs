/*
 * Builds an event recording whether an authentication system was available, storing its name and a
 * boolean flag. The descriptor is an expression-bodied property, so every read returns a new
 * instance, and those instances compare equal by type and version.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.AuthSystems
{
    public class ProbeAuthSystemEvent : BaseAutopushEvent
    {
        public override AutopushEventDescriptor EventDescriptor 
            => new AutopushEventDescriptor("tb_probe_auth_sys",
                "1.0");

        public static ProbeAuthSystemEvent Create(string authSystem, bool isAvailable)
        {
            return new ProbeAuthSystemEvent
            {
                Data =
                {
                    ["auth_system"] = authSystem,
                    ["is_available"] = isAvailable
                }
            };
        }
    }
}
