/*
 * Turns a native per-connection option list into readable text for logging. EnumerateOptions walks
 * the unmanaged array that pOptions points at and copies out one struct per element. Format joins
 * each option's type with its value, and the value is read according to the option type: a flags
 * enum, an invariant-culture number, or an ANSI string behind a pointer. The array and any strings
 * it points to must stay allocated while the text is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using BrariVan.Toolbar.Foundation.InternetExplorer.Proxy.Internet;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Proxy
{
    public static class FormattingExtesions
    {
        private static T Restore<T>(nint address)
        {
            return (T)Marshal.PtrToStructure(address, typeof(T));
        }

        /// <summary>
        /// Marshaled size of one option struct, cached for use as the stride between array
        /// elements.
        /// </summary>
        private static readonly int PerConnectionOptionStructSize = Marshal.SizeOf(typeof(PerConnectionOptionStruct));
        public static IEnumerable<PerConnectionOptionStruct> EnumerateOptions(this PerConnectionOptionList optionList)
        {
            // The enumeration is lazy: element i is copied from pOptions plus i times the stride
            // only when it is enumerated, so each enumeration reads the memory again.
            return Enumerable.Range(0, optionList.OptionCount)
                .Select(index => new {index, shift = PerConnectionOptionStructSize * index})
                .Select(e => new {e, address = optionList.pOptions + e.shift})
                .Select(_ => Restore<PerConnectionOptionStruct>(_.address));
        }


        public static string Format(this PerConnectionOptionList optionList)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("Option list with {0} options: {{ ", optionList.OptionCount);

            foreach (var option in EnumerateOptions(optionList))
            {
                sb.Append(option.Format()).Append(", ");
            }

            // Every option is followed by ", ", so two options give "Option list with 2 options: {
            // {..}, {..}, }".
            sb.Append("}");
            return sb.ToString();
        }

        private static string Format(this PerConnectionOptionStruct option)
        {
            return String.Format("{{\"{0}\": \"{1}\"}}", option.optionType, option.FormatValue());
        }

        private static string FormatStringValue(this PerConnectionOptionValueUnion val)
        {
            return Marshal.PtrToStringAnsi(val.pointerValue);
        }

        private static string FormatValue(this PerConnectionOptionStruct option)
        {
            // Option types outside the listed cases go to the default message and the union is not
            // read.
            switch ((PerConnectionOption) option.optionType)
            {
                case PerConnectionOption.Flags:
                    return ((PerConnectionOptionFlags) option.Value.flagValue).ToString();
                case PerConnectionOption.AutodiscoveryFlags:
                    return option.Value.flagValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case PerConnectionOption.FlagsUI:
                    return option.Value.flagValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case PerConnectionOption.ProxyServer:
                case PerConnectionOption.ProxyBypass:
                case PerConnectionOption.AutoconfigUrl:
                case PerConnectionOption.AutoconfigSecondaryUrl:
                case PerConnectionOption.AutoconfigLastDetectUrl:
                    return option.Value.FormatStringValue();
                case PerConnectionOption.AutoconfigReloadDelayMins:
                    return option.Value.flagValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case PerConnectionOption.AutoconfigLastDetectTime:
                    return option.Value.flagValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                default:
                    return "Value can not be readed";
            }
        }
    }
}
