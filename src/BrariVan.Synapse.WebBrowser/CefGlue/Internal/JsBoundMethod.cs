/*
 * Wraps one reflected method and the object it runs on so script can call it. Invoke converts each
 * V8 argument to the matching parameter's type, calls the method by reflection, and converts the
 * result back to a V8 value. Dispose, whether called directly or by the finalizer, drops both
 * references.
 */
using System;
using System.Reflection;

using Common.Logging;

using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Internal {
	internal class JsBoundMethod : IDisposable {
		private static readonly ILog Log = LogManager.GetLogger<JsBoundMethod>();
		private object _instance;

		public JsBoundMethod(object instance, MethodInfo methodInfo) {
			_instance = instance;
			MethodInfo = methodInfo;
		}

		public MethodInfo MethodInfo { get; private set; }

		public CefV8Value Invoke(params CefV8Value[] arguments) {
			// A null instance means Dispose has already run, so the call returns JS null instead
			// of invoking anything.
			if (_instance== null) {
				Log.WarnFormat("Invoke called after dispose");
				return CefV8Value.CreateNull();
			}

			var parameterTypes = MethodInfo.GetParameters();

			var nativeArguments = new object[arguments.Length];
			var parametersStr = new string[arguments.Length];
			for (int i = 0; i < arguments.Length; i++) {
				// Each argument is converted to the type of the parameter at the same position.
				var nativeArgument = nativeArguments[i] = arguments[i].ToNativeValue(parameterTypes[i].ParameterType);
				parametersStr[i] = nativeArgument != null ? nativeArgument.ToString() : "null";
				// String arguments are quoted in the log text so they stand apart from other
				// values.
				if (arguments[i].IsString) {
					parametersStr[i] = $"'{parametersStr[i]}'";
				}
			}

			Log.Trace(f => f("Invoking: {0}. Parameters: {1}", MethodInfo.Name, string.Join(", ", parametersStr)));
			var nativeResult = MethodInfo.Invoke(_instance, nativeArguments);
			Log.Trace(f => f("Invoked: {0}. Parameters: {1}", MethodInfo.Name, string.Join(", ", parametersStr)));

			return nativeResult.ToV8Value();
		}

		public void Dispose() {
			_instance = null;
			MethodInfo = null;
			GC.SuppressFinalize(this);
		}

		~JsBoundMethod() {
			Dispose();
		}
	}
}
