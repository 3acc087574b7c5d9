/*
 * Builds a crash event by adding five string entries to the Data dictionary that the base
 * constructor has already seeded: process name, app key, exit code, version and crash details. The
 * descriptor is fixed per instance as tb_app_crash version 1.0.
 */
namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.Apps
{
    public class AppCrashEvent : BaseAutopushEvent
    {
        public static AppCrashEvent Create(string processName, string appKey, string exitCode, string appVersion, string crashContext)
        {
            return new AppCrashEvent
                   {
                       Data =
                           {
                               ["ca_proc_name"] = processName,
                               ["ca_key"] = appKey,
                               ["ca_exit_code"] = exitCode,
                               ["ca_version"] = appVersion,
                               ["crash_details"] = crashContext
                           }
                   };
        }

        public override AutopushEventDescriptor EventDescriptor { get; } = new AutopushEventDescriptor("tb_app_crash", "1.0");
    }
}
