/*
 * Immutable key describing what to format: the text plus a GlyphTypefaceContext that supplies font
 * size, family, style, weight and stretch. The factory uses it as its cache key, and each
 * formatter exposes its own so the cache can match a stored formatter against a request.
 */
using BrariVan.Common;
using System;
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls.TrivialText.Formatters
{
    public sealed class TrivialTextFormatterContext : IEquatable<TrivialTextFormatterContext>
    {
        private readonly string text;
        private readonly GlyphTypefaceContext typefaceContext;

        public TrivialTextFormatterContext(string text, GlyphTypefaceContext typefaceContext)
        {
            Guard.ArgumentIsNotNull(text, "text");
            Guard.ArgumentIsNotNull(typefaceContext, "typefaceContext");

            this.text = text;
            this.typefaceContext = typefaceContext;
        }

        public string Text
        {
            get { return text; }
        }

        public GlyphTypefaceContext TypefaceContext
        {
            get { return typefaceContext;}
        }

        public double FontSize
        {
            get { return typefaceContext.FontSize; }
        }

        public FontFamily FontFamily
        {
            get { return typefaceContext.FontFamily; }
        }

        public FontStyle FontStyle
        {
            get { return typefaceContext.FontStyle; }
        }

        public FontWeight FontWeight
        {
            get { return typefaceContext.FontWeight; }
        }

        public FontStretch FontStretch
        {
            get { return typefaceContext.FontStretch; }
        }

        public bool Equals(TrivialTextFormatterContext other)
        {
            // Equal only when the text is ordinally equal and the typeface contexts are equal;
            // null is never equal.
            return other != null && text == other.text && typefaceContext.Equals(other.TypefaceContext);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TrivialTextFormatterContext);
        }

        public override int GetHashCode()
        {
            // The hash uses the text alone, so equal contexts always hash alike, and the same text
            // in different fonts lands in the same factory bucket.
            return text.GetHashCode();
        }
    }
}
