// Stand-in for Xilium.CefGlue (CEF binding): V8 values, handlers and contexts. Values are plain in-memory
// objects; there is no JavaScript engine, so a context evaluates nothing.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    public enum CefV8PropertyAttribute
    {
        None = 0,
        ReadOnly = 1,
        DontEnum = 2,
        DontDelete = 4,
    }

    public struct CefBaseTime
    {
        public CefBaseTime(long val)
        {
            Ticks = val;
        }

        public long Ticks { get; }
    }

    public sealed class CefV8Exception
    {
        internal CefV8Exception(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public abstract class CefV8Handler
    {
        protected abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);
    }

    public sealed class CefV8Value
    {
        private enum Kind { Undefined, Null, Bool, Int, UInt, Double, String, Date, Object, Function }

        private readonly Kind _kind;
        private readonly object _value;
        private readonly Dictionary<string, CefV8Value> _properties = new Dictionary<string, CefV8Value>();

        private CefV8Value(Kind kind, object value)
        {
            _kind = kind;
            _value = value;
        }

        public static CefV8Value CreateUndefined() { return new CefV8Value(Kind.Undefined, null); }
        public static CefV8Value CreateNull() { return new CefV8Value(Kind.Null, null); }
        public static CefV8Value CreateBool(bool value) { return new CefV8Value(Kind.Bool, value); }
        public static CefV8Value CreateInt(int value) { return new CefV8Value(Kind.Int, value); }
        public static CefV8Value CreateUInt(uint value) { return new CefV8Value(Kind.UInt, value); }
        public static CefV8Value CreateDouble(double value) { return new CefV8Value(Kind.Double, value); }
        public static CefV8Value CreateString(string value) { return new CefV8Value(Kind.String, value); }
        public static CefV8Value CreateDate(CefBaseTime value) { return new CefV8Value(Kind.Date, value); }
        public static CefV8Value CreateObject(object accessor, object interceptor) { return new CefV8Value(Kind.Object, null); }
        public static CefV8Value CreateFunction(string name, CefV8Handler handler) { return new CefV8Value(Kind.Function, handler); }

        public bool IsUndefined => _kind == Kind.Undefined;
        public bool IsNull => _kind == Kind.Null;
        public bool IsBool => _kind == Kind.Bool;
        public bool IsInt => _kind == Kind.Int;
        public bool IsUInt => _kind == Kind.UInt;
        public bool IsDouble => _kind == Kind.Double;
        public bool IsString => _kind == Kind.String;
        public bool IsDate => _kind == Kind.Date;

        public bool GetBoolValue() { return _value is bool v && v; }
        public int GetIntValue() { return _value is int v ? v : 0; }
        public uint GetUIntValue() { return _value is uint v ? v : 0; }
        public double GetDoubleValue() { return _value is double v ? v : 0; }
        public string GetStringValue() { return _value as string; }
        public CefBaseTime GetDateValue() { return _value is CefBaseTime v ? v : default(CefBaseTime); }

        public bool HasValue(string key) { return _properties.ContainsKey(key); }

        public CefV8Value GetValue(string key)
        {
            return _properties.TryGetValue(key, out var value) ? value : CreateUndefined();
        }

        /// <summary>
        /// The attribute is ignored, so ReadOnly and DontDelete are not enforced here, and
        /// DeleteValue removes any key; V8 keeps to them.
        /// </summary>
        public bool SetValue(string key, CefV8Value value, CefV8PropertyAttribute attribute)
        {
            if (_kind != Kind.Object && _kind != Kind.Function)
            {
                return false;
            }

            _properties[key] = value;
            return true;
        }

        public bool DeleteValue(string key) { return _properties.Remove(key); }
    }

    public sealed class CefV8Context
    {
        private readonly CefBrowser _browser;
        private readonly CefFrame _frame;
        private readonly CefV8Value _global = CefV8Value.CreateObject(null, null);

        private CefV8Context(CefBrowser browser, CefFrame frame)
        {
            _browser = browser;
            _frame = frame;
        }

        public CefBrowser GetBrowser() { return _browser; }
        public CefFrame GetFrame() { return _frame; }
        public CefV8Value GetGlobal() { return _global; }
        /// <summary>
        /// Enter and Exit always return true and change nothing here; in CEF they make this the
        /// current context and must come in pairs.
        /// </summary>
        public bool Enter() { return true; }
        public bool Exit() { return true; }

        /// <summary>
        /// Here the call always fails, with a null result and a fixed exception; in CEF the code
        /// runs in the frame's V8 context, and its value or thrown error comes back.
        /// </summary>
        public bool TryEval(string code, string scriptUrl, int line, out CefV8Value returnValue, out CefV8Exception exception)
        {
            returnValue = null;
            exception = new CefV8Exception("No JavaScript engine: CEF is not loaded.");
            return false;
        }
    }
}
