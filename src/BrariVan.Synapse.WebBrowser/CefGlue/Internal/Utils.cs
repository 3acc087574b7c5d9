/*
 * Extension helpers for attaching a handler-backed function to a V8 object and for shortening long
 * strings.
 */
using Xilium.CefGlue;

namespace BrariVan.Synapse.WebBrowser.CefGlue.Internal {
	internal static class Utils {
		public static void SetFunctionValue(this CefV8Value obj, string name, CefV8Handler handler) {
			var functionValue = CefV8Value.CreateFunction(name, handler);
			obj.SetValue(name, functionValue, CefV8PropertyAttribute.None);
		}

		public static string TruncateLongString(this string str, int maxLength) {
			if (str == null) {
				return null;
			}

			// For example "abcdef" with maxLength 3 gives "abc...", so results can exceed
			// maxLength by three characters.
			if (str.Length > maxLength) {
				return str.Substring(0, maxLength) + "...";
			}

			return str;
		}
	}
}
