/*
 * Builds JavaScript source strings that define page-side stubs for host objects. Each generated
 * script is an immediately invoked function wrapped in try/catch, which sends a failure to
 * console.error together with the page location. Names and ids pass through
 * JsonConvert.SerializeObject and so become quoted JavaScript string literals. Every stub calls
 * through chrome.webview.hostObjects.sync, the synchronous WebView2 proxy, so the page waits for
 * the host to answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Internal
{
    internal static class WebView2ScriptFactory
    {
        /// <summary>
        /// With objectName "a.b" and method "Run", the script first walks window.a.b, creating any
        /// missing level. It then sets __abObj["Run"] to a function that forwards its arguments to
        /// InvokeObject together with objectId and "Run". methodNames is enumerated exactly once.
        /// </summary>
        public static string CreateObjectRegistrationScript(string objectName, string hostObjectName, string objectId, IEnumerable<string> methodNames)
        {
            var sb = new StringBuilder();
            sb.Append("(function () { try { ");

            // Ensure namespace object exists
            sb.Append(CreateEnsureObjectStatements(objectName, out var targetVar));

            foreach (var methodName in methodNames)
            {
                sb.Append(CreateMethodAssignment(targetVar, hostObjectName, objectId, methodName));
                sb.Append(' ');
            }
            sb.AppendFormat("}} catch (e) {{ try {{ console.error('Failed to register object {0}: ' + (e && e.message) + ' @ ' + location.href); }} catch (e2) {{}} }} }})();", objectName);
            return sb.ToString();
        }

        /// <summary>
        /// Splits the name at its last dot. For example, "ab.tools.create" gives namespace
        /// "ab.tools" and function "create", while a name without a dot gives an empty namespace,
        /// which puts the function directly on window. The stub evaluates the descriptor string
        /// from CreateObject as an expression. A descriptor shaped like CreateObjectLiteralScript's
        /// output would therefore yield an object of method stubs.
        /// </summary>
        public static string CreateObjectFactoryRegistrationScript(string factoryName, string hostObjectName, string factoryId)
        {
            var splitName = factoryName.Split('.');
            var namespaceName = string.Join(".", splitName.Take(splitName.Length - 1).ToArray());
            var functionName = splitName.Last();

            var sb = new StringBuilder();
            sb.Append("(function () { try { ");
            // Ensure namespace object exists
            sb.Append(CreateEnsureObjectStatements(namespaceName, out var targetVar));
            sb.AppendFormat(
                "{0}[{1}] = function () {{ var descriptor = chrome.webview.hostObjects.sync[{2}].CreateObject({3}); return (new Function('return ' + descriptor))(); }};",
                targetVar,
                JsonConvert.SerializeObject(functionName),
                JsonConvert.SerializeObject(hostObjectName),
                JsonConvert.SerializeObject(factoryId));
            sb.AppendFormat(" }} catch (e) {{ try {{ console.error('Failed to register factory {0}: ' + (e && e.message) + ' @ ' + location.href); }} catch (e2) {{}} }} }})();", factoryName);
            return sb.ToString();
        }

        /// <summary>
        /// Joins one stub per method into an object literal. For example, ["A","B"] gives { "A":
        /// function..., "B": function... }, and no methods gives an empty literal.
        /// </summary>
        public static string CreateObjectLiteralScript(string hostObjectName, string objectId, IEnumerable<string> methodNames)
        {
            var methodScripts = methodNames.Select(x => CreateMethodScript(hostObjectName, objectId, x));
            return $"{{ { string.Join(",", methodScripts) } }}";
        }

        /// <summary>
        /// Produces the same call as CreateMethodAssignment, but as a property of an object literal
        /// rather than as an assignment statement.
        /// </summary>
        private static string CreateMethodScript(string hostObjectName, string objectId, string methodName)
        {
            return string.Format(
                "{0}: function () {{ return chrome.webview.hostObjects.sync[{1}].InvokeObject({2}, {3}, JSON.stringify(Array.prototype.slice.call(arguments))); }}" ,
                JsonConvert.SerializeObject(methodName),
                JsonConvert.SerializeObject(hostObjectName),
                JsonConvert.SerializeObject(objectId),
                JsonConvert.SerializeObject(methodName));
        }

        /// <summary>
        /// Array.prototype.slice turns arguments into a real array, so the host receives every
        /// call's arguments as one JSON string.
        /// </summary>
        private static string CreateMethodAssignment(string targetVar, string hostObjectName, string objectId, string methodName)
        {
            return string.Format(
                "{0}[{1}] = function () {{ return chrome.webview.hostObjects.sync[{2}].InvokeObject({3}, {4}, JSON.stringify(Array.prototype.slice.call(arguments))); }};",
                targetVar,
                JsonConvert.SerializeObject(methodName),
                JsonConvert.SerializeObject(hostObjectName),
                JsonConvert.SerializeObject(objectId),
                JsonConvert.SerializeObject(methodName));
        }
        /// <summary>
        /// Each dotted segment steps __abObj one level deeper and reuses the existing value at that
        /// level. A falsy value there, such as 0 or "", is replaced by a new {}. An empty path
        /// leaves the target as window.
        /// </summary>
        private static string CreateEnsureObjectStatements(string path, out string targetVar)
        {
            targetVar = "__abObj"; // stable name used by CreateMethodAssignment
            var sb = new StringBuilder();
            // start inside the IIFE
            sb.Append("var ").Append(targetVar).Append(" = window; ");
            if (string.IsNullOrEmpty(path)) { return sb.ToString(); }

            foreach (var part in path.Split('.'))
            {
                var keyLiteral = JsonConvert.SerializeObject(part);
                sb.AppendFormat("{0} = {0}[{1}] = {0}[{1}] || {{}}; ", targetVar, keyLiteral);
            }
            return sb.ToString();
        }
    }
}
