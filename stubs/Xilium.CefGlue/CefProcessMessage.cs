// Stand-in for Xilium.CefGlue (CEF binding): a process message and its argument list, kept in memory.
using System.Collections.Generic;

namespace Xilium.CefGlue
{
    /// <summary>
    /// Stores the name and arguments in a managed list; setting past the list's end pads it with
    /// empty slots, and a negative index fails.
    /// </summary>
    public sealed class CefProcessMessage
    {
        private CefProcessMessage(string name)
        {
            Name = name;
            Arguments = new CefListValue();
        }

        public static CefProcessMessage Create(string name)
        {
            return new CefProcessMessage(name);
        }

        public string Name { get; }

        public CefListValue Arguments { get; }
    }

    /// <summary>
    /// Unlike CEF, this stub has no double, binary, dictionary or list types.
    /// </summary>
    public enum CefValueType
    {
        Invalid,
        Null,
        Bool,
        Int,
        String,
    }

    public sealed class CefListValue
    {
        private static readonly object Null = new object();

        private readonly List<object> _values = new List<object>();

        public bool SetString(int index, string value) { return Set(index, value); }

        public bool SetInt(int index, int value) { return Set(index, value); }

        public bool SetBool(int index, bool value) { return Set(index, value); }

        public bool SetNull(int index) { return Set(index, Null); }

        public CefValueType GetValueType(int index)
        {
            var value = Get(index);
            return value == Null ? CefValueType.Null
                : value is string ? CefValueType.String
                : value is int ? CefValueType.Int
                : value is bool ? CefValueType.Bool
                : CefValueType.Invalid;
        }

        // As in CEF, a slot that is missing or holds another type reads as the type's empty value.
        public string GetString(int index) { return Get(index) as string; }

        public int GetInt(int index) { return Get(index) is int value ? value : 0; }

        public bool GetBool(int index) { return Get(index) is bool value && value; }

        private bool Set(int index, object value)
        {
            if (index < 0)
            {
                return false;
            }

            while (_values.Count <= index)
            {
                _values.Add(null);
            }

            _values[index] = value;
            return true;
        }

        private object Get(int index)
        {
            return index >= 0 && index < _values.Count ? _values[index] : null;
        }
    }
}
