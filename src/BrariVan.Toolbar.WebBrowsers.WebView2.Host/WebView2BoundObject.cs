/*
 * Reflects over an object's public instance methods and keeps one WebView2BoundMethod per method
 * name, so a call arriving by name with a JArray of arguments can be routed to it. MethodNames
 * supplies the names used to build the script-side object literal. Dispose releases every wrapper
 * and the target, after which Invoke returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Db.Toolbar.Toolbar.WebBrowsers.Host.Internal;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
    public sealed class WebView2BoundObject : IDisposable
    {
        private static readonly global:: Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger(typeof(WebView2BoundObject));

        private readonly Dictionary<string, WebView2BoundMethod> _methodInfoMap;
        private object _boundObject;

        public WebView2BoundObject(string name, object boundObject)
        {
            _boundObject = boundObject;
            Name = name;
            // IsSpecialName drops property accessors and event add/remove methods, but inherited
            // methods such as ToString, Equals, GetHashCode and GetType remain. Overloads are
            // grouped by name, and only the first one returned by reflection is kept. That order
            // is not guaranteed, so an overloaded name resolves to a single overload.
            _methodInfoMap = boundObject.GetType()
                .GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
                .Where(x=>!x .IsSpecialName )
                .GroupBy(x => x.Name)
                .ToDictionary(x => x.Key, x => new WebView2BoundMethod(boundObject, x.First()));
        }

        public string Name { get; private set; }

        public IEnumerable<string> MethodNames
        {
            get { return _methodInfoMap.Keys; }
        }

        public object Invoke(string methodName, JArray arguments)
        {
            if (_boundObject == null)
            {
                Log.WarnFormat("Invoke called after dispose");
                return null;
            }

            WebView2BoundMethod method;
            if (!_methodInfoMap.TryGetValue(methodName, out method))
            {
                // Lookup uses the default case-sensitive string comparer, so "run" does not match
                // a method named "Run".
                throw new ArgumentException(string.Format("Cannot find a method {0}", methodName), "methodName");
            }

            return method.Invoke(arguments);
        }

        public void Dispose()
        {
            foreach (var boundMethod in _methodInfoMap.Values)
            {
                boundMethod.Dispose();
            }

            // After Clear, MethodNames yields nothing.
            _methodInfoMap.Clear();
            _boundObject = null;
            Name = null;
        }
    }
}
