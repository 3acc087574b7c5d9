/*
 * Wraps one reflected public method on a target instance so that script calls can invoke it with
 * JSON arguments. Invoke converts each JArray element to the matching parameter type, calls the
 * method, and returns null for void methods. After Dispose drops the instance, later calls log a
 * warning and return null.
 */
using System;
using System.Reflection;
using Common.Logging;
using Newtonsoft.Json.Linq;

namespace Db.Toolbar.Toolbar.WebBrowsers.Host.Internal
{
    internal sealed class WebView2BoundMethod : IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WebView2BoundMethod));

        private object _instance;

        public WebView2BoundMethod(object instance, MethodInfo methodInfo)
        {
            _instance = instance;
            MethodInfo = methodInfo;
        }

        public MethodInfo MethodInfo { get; private set; }

        public object Invoke(JArray arguments)
        {
            if (_instance == null)
            {
                Log.WarnFormat("Invoke called after dispose");
                return null;
            }

            var parameters = MethodInfo.GetParameters();
            var invocationArguments = new object[parameters.Length];
            // Arguments are matched by position. A JArray shorter than the parameter list makes
            // the indexer throw, and extra elements are ignored.
            for (var index = 0; index < parameters.Length; index++)
            {
                invocationArguments[index] = arguments[index].ToObject(parameters[index].ParameterType);
            }

            Log.Trace(f => f("Invoking: {0}", MethodInfo.Name));

            try
            {
                var result = MethodInfo.Invoke(_instance, invocationArguments);

                Log.Trace(f => f("Invoked: {0}", MethodInfo.Name));

                return MethodInfo.ReturnType == typeof (void) ? null : result;
            }
            catch (TargetInvocationException ex)
            {
                // Reflection's TargetInvocationException wrapper is removed, so callers see the
                // exception the method itself threw.
                throw ex.InnerException ?? ex;
            }
        }

        public void Dispose()
        {
            _instance = null;
            MethodInfo = null;
        }
    }
}
