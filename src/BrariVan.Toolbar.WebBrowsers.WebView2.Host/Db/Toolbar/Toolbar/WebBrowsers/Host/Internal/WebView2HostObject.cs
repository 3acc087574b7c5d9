/*
 * Exposes bound .NET objects to WebView2 script through a COM-visible host object. CreateObject
 * looks up a registered factory and builds an instance. It wraps the instance in a
 * WebView2BoundObject stored under a fresh GUID key in the shared dictionary, then returns a
 * script for an object literal built from the host name, that id and the method names.
 * InvokeObject later finds the bound object by id, parses the JSON argument array and forwards the
 * call. Both dictionaries are supplied by the owner, and this class only adds entries to them,
 * never removes any.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using Common.Logging;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host;
using BrariVan.Toolbar.WebBrowsers.WebView2.Host.Internal;
using Newtonsoft.Json.Linq;

namespace Db.Toolbar.Toolbar.WebBrowsers.Host.Internal
{
    /// <summary>
    /// AutoDual generates a class interface that exposes the public methods to COM late binding,
    /// which is how script reaches InvokeObject and CreateObject.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    public sealed class WebView2HostObject
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (WebView2HostObject));

        private readonly string _hostObjectName;
        private readonly ConcurrentDictionary<string, WebView2BoundObject> _boundObjects;
        private readonly ConcurrentDictionary<string, Func<object>> _objectFactories;
        /// <summary>
        /// This count is incremented with Interlocked so concurrent CreateObject calls do not lose
        /// counts, and it only grows.
        /// </summary>
        private int _createdObjectCount;

        public WebView2HostObject(
            string hostObjectName, 
            ConcurrentDictionary<string, WebView2BoundObject> boundObjects, 
            ConcurrentDictionary<string, Func<object>> objectFactories)
        {
            _hostObjectName = hostObjectName;
            _boundObjects = boundObjects;
            _objectFactories = objectFactories;
        }

        public int CreatedObjectCount
        {
            get { return _createdObjectCount; }
        }

        public object InvokeObject(string objectId, string methodName, string argumentsJson)
        {
            Log.InfoFormat("[SynapseDiag] Native InvokeObject: objectId='{0}', method='{1}', argsLen={2}",
                objectId, methodName, argumentsJson?.Length ?? 0);

            try
            {
                WebView2BoundObject boundObject;
                // Ids are the GUID strings produced by CreateObject. A miss throws, and the catch
                // below logs and rethrows it.
                if (!_boundObjects.TryGetValue(objectId, out boundObject))
                {
                    Log.WarnFormat("[SynapseDiag] Native InvokeObject MISS: objectId='{0}', method='{1}' not found. Live bound objects={2}",
                        objectId, methodName, _boundObjects.Count);
                    throw new InvalidOperationException("Cannot find bound object " + objectId);
                }

                // Null or empty JSON means no arguments. Any other text must be a JSON array, or
                // JArray.Parse throws.
                JArray arguments = String.IsNullOrEmpty(argumentsJson) ? new JArray() : JArray.Parse(argumentsJson);

                var result = boundObject.Invoke(methodName, arguments);

                Log.InfoFormat("[SynapseDiag] Native InvokeObject completed: method='{0}', hasResult={1}",
                    methodName, result != null);

                return result;
            }
            catch (Exception ex)
            {
                // Every failure is logged with the object id and method name, then rethrown with
                // "throw;" so the original stack trace is kept. This includes a missing object,
                // bad JSON, an unknown method and exceptions from the target method.
                Log.Error(f => f("An error occurred while invoking '{0}.{1}'", objectId, methodName), ex);
                throw;
            }
        }

        public string CreateObject(string factoryId)
        {
            Log.InfoFormat("[SynapseDiag] Native CreateObject: factoryId='{0}'", factoryId);

            Func<object> factory;
            if (!_objectFactories.TryGetValue(factoryId, out factory))
            {
                // This check sits outside any try block, so an unknown factory id throws without
                // the error log used by InvokeObject.
                throw new InvalidOperationException("Cannot find object factory " + factoryId);
            }

            object boundObjectInstance = factory();
            // Format "N" gives 32 hex digits with no hyphens.
            string boundObjectId = Guid.NewGuid().ToString("N");

            var boundObject= new WebView2BoundObject(boundObjectId, boundObjectInstance);
            // Indexer assignment would overwrite an existing entry, but each id is a newly
            // generated GUID.
            _boundObjects[boundObjectId] = boundObject;

            Interlocked.Increment(ref _createdObjectCount);

            Log.InfoFormat("[SynapseDiag] Native CreateObject created objectId='{0}' for factoryId='{1}'. Live bound objects now={2}",
                boundObjectId, factoryId, _boundObjects.Count);

            return WebView2ScriptFactory.CreateObjectLiteralScript(_hostObjectName, boundObjectId, boundObject.MethodNames);
        }
    }
}
