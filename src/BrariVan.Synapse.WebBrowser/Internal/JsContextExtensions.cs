/*
 * Loads a script embedded in this assembly's resources and runs it in a JS context. Errors thrown
 * while running the script are logged and swallowed, so awaiting the call completes normally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Common.Logging;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal static class JsContextExtensions
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(JsContextExtensions));

        public static async Task ExecuteEmbeddedScript(this IJsContext jsContext, string embeddedScriptName)
        {
            Log.InfoFormat("Execute embedded script '{0}'", embeddedScriptName);
            var assembly = Assembly.GetExecutingAssembly();
            const string scriptNamespaceRoot = "BrariVan.Synapse.WebBrowser.Resources.";

            // The resource name is the fixed prefix plus the given name, so "init.js" resolves to
            // "BrariVan.Synapse.WebBrowser.Resources.init.js".
            using (var stream = assembly.GetManifestResourceStream(scriptNamespaceRoot + embeddedScriptName))
            {
                using (var reader = new StreamReader(stream))
                {
                    var script = reader.ReadToEnd();

                    try
                    {
                        // ConfigureAwait(false) lets the continuation run without the caller's
                        // synchronization context.
                        await jsContext.ExecuteScript(script)
                                       .ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(x => x("An error occurred  while executing script {0}", scriptNamespaceRoot + embeddedScriptName), ex);
                    }
                }
            }
        }
    }
}
