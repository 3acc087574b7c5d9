/*
 * Exposes a .NET object's public methods to script as functions on a V8 object, all of which share
 * one handler. The constructor maps each method name to a JsBoundMethod. Initialize adds the
 * functions to the V8 object. Execute picks the method by the name CEF passes in. Dispose removes
 * the functions again. ObjectFactoryV8Handler builds a new object with its factory each time its
 * function is called. It wraps that object in a fresh V8 object bound the same way and returns it
 * to script.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using Common.Logging;

using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Internal {
	internal class JsBoundObjectHandler : CefV8Handler, IDisposable {
		private static readonly ILog Log = LogManager.GetLogger<JsBoundObjectHandler>();
		private readonly Dictionary<string, JsBoundMethod> _methodInfoMap;
		private object _boundObject;
		private CefV8Value _boundTo;

		public JsBoundObjectHandler(string name, object boundObject, CefV8Value boundTo) {
			_boundObject = boundObject;
			_boundTo = boundTo;
			Name = name;

			// Type.GetMethods returns every public method, inherited ones from Object included, so
			// those names are bound too.
			var methodInfoList = _boundObject.GetType().GetMethods();
			// Overloaded public methods share one name, so only the first overload of each name
			// is bound.
			_methodInfoMap = methodInfoList.GroupBy(x => x.Name).ToDictionary(g => g.Key, g => new JsBoundMethod(_boundObject, g.First()));
		}

		public string Name { get; private set; }

		public void Initialize() {
			Log.Trace(x => x("Initializing object {0}", Name));
			// Map keys equal method names, so exactly one function per distinct name is set, each
			// routed back through this handler.
			foreach (var methodInfo in _methodInfoMap.Values.Select(x => x.MethodInfo)) {
				var name = methodInfo.Name;
				_boundTo.SetFunctionValue(name, this);
			}
		}

		protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception) {
			exception = null;
			try {
				if (!_methodInfoMap.TryGetValue(name, out JsBoundMethod jsBoundMethod)) {
					throw new ArgumentException($"Cannot find a method {name}", nameof(name));
				}

				returnValue = jsBoundMethod.Invoke(arguments);
				return true;
			} catch (Exception e) {
				Log.Error(x => x("An error occurred while executing '{0}'", name), e);
				exception = e.ToString();
				returnValue = CefV8Value.CreateNull();
				return true;
			}
		}

		public void Dispose() {
			// A null target marks an earlier Dispose, so repeat calls do nothing.
			if (_boundTo == null) {
				return;
			}

			Log.Trace(x => x("Disposing object '{0}'", Name));
			foreach (var jsBoundMethod in _methodInfoMap.Values) {
				var name = jsBoundMethod.MethodInfo.Name;
				_boundTo.DeleteValue(name);
				jsBoundMethod.Dispose();
			}

			Name = null;
			_methodInfoMap.Clear();
			_boundTo = null;
			_boundObject = null;
		}
	}

	internal sealed class ObjectFactoryV8Handler : CefV8Handler {
		private readonly string _factoryFunctionName;
		private readonly Func<object> _factory;

		public ObjectFactoryV8Handler(string factoryFunctionName, Func<object> factory) {
			_factoryFunctionName = factoryFunctionName;
			_factory = factory;
		}

		protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception) {
			try {
				// Any other name returns false with undefined, telling CEF this handler did not
				// handle the call.
				if (string.Equals(name, _factoryFunctionName, StringComparison.InvariantCulture)) {
					var newObject = _factory();
					var newCefObject = CefV8Value.CreateObject(null, null);

					// The new handler takes the factory function's name as its Name.
					var objectHandler = new JsBoundObjectHandler(name, newObject, newCefObject);
					objectHandler.Initialize();

					exception = null;
					returnValue = newCefObject;
					return true;
				}

				exception = null;
				returnValue = CefV8Value.CreateUndefined();
				return false;
			} catch (Exception e) {
				exception = e.Message;
				returnValue = CefV8Value.CreateUndefined();
				return true;
			}
		}
	}
}
