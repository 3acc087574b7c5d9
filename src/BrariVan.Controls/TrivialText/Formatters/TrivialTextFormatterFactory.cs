/*
 * Creates text formatters and caches them. Strings of up to 32 characters are cached in a fixed
 * table of 2083 buckets of 8 slots, picked by the context hash; longer strings get a new formatter
 * on every call. CreateTextFormatter picks the kind: an empty formatter for empty text,
 * SurrogateCharsTextFormatter when the font lacks a glyph typeface or a glyph, and
 * TrivialTextFormatter otherwise. It also holds the ellipsis settings that TrivialTextFormatter
 * reads when it truncates, and memoizes Typeface objects per GlyphTypefaceContext.
 */
using BrariVan.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace BrariVan.Controls.TrivialText.Formatters
{
    public sealed class TrivialTextFormatterFactory : ITrivialTextFormatterFactory
    {
        /// <summary>
        /// Default uses one U+2026 horizontal ellipsis character.
        /// </summary>
        public static readonly TrivialTextFormatterFactory Default = new TrivialTextFormatterFactory('\u2026', 1);

        private const int TextFormattersCacheSize = 2083;
        private const int TextFormattersBulkSize = 8;
        private const int MaxCacheStringLength = 32;

        private readonly char ellipsisChar;
        private readonly int ellipsisCharCount;
        private readonly string ellipsisText;
        private readonly ITrivialTextFormatter[][] formatters = new ITrivialTextFormatter[TextFormattersCacheSize][];
        private readonly Dictionary<GlyphTypefaceContext, Typeface> typefaces = new Dictionary<GlyphTypefaceContext, Typeface>();

        public TrivialTextFormatterFactory(char ellipsisChar, int ellipsisCharCount)
        {
            // A count of zero is allowed and makes EllipsisText empty.
            Guard.ArgumentSatisfies(ellipsisCharCount >= 0, "ellipsisCharCount");

            this.ellipsisChar = ellipsisChar;
            this.ellipsisCharCount = ellipsisCharCount;

            ellipsisText = new string(ellipsisChar, ellipsisCharCount);
        }

        public char EllipsisChar
        {
            get { return ellipsisChar; }
        }

        public int EllipsisCharCount
        {
            get { return ellipsisCharCount; }
        }

        public string EllipsisText
        {
            get { return ellipsisText; }
        }

        public Typeface CreateTypeface(GlyphTypefaceContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            Typeface typeface;
            if (typefaces.TryGetValue(context, out typeface))
            {
                return typeface;
            }

            typeface = new Typeface(context.FontFamily, context.FontStyle, context.FontWeight, context.FontStretch);
            typefaces[context] = typeface;
            return typeface;
          }

        public GlyphTypeface CreateGlyphTypeface(GlyphTypefaceContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            GlyphTypeface glyphTypeface;
            // Fails the guard, with the font family in the message, when the font gives no glyph
            // typeface.
            Guard.IsTrue(CreateTypeface(context).TryGetGlyphTypeface(out glyphTypeface), () => string.Format("Invalid typeface {0}.", context.FontFamily));

            return glyphTypeface;
        }

        public ITrivialTextFormatter Create(TrivialTextFormatterContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            if (context.Text.Length > MaxCacheStringLength)
            {
                return CreateTextFormatter(context);
            }

            return GetTextFormatterFromCache(context);
        }

        private ITrivialTextFormatter GetTextFormatterFromCache(TrivialTextFormatterContext context)
        {
            // Math.Abs is needed because the hash can be negative: a hash of -5000 gives -5000 %
            // 2083 = -834, so bucket 834.
            int index = Math.Abs(context.GetHashCode() % TextFormattersCacheSize);

            ITrivialTextFormatter[] bulk = formatters[index];
            if (bulk == null)
            {
                bulk = new ITrivialTextFormatter[TextFormattersBulkSize];
                formatters[index] = bulk;
            }

            return GetTextFormatterFromBulk(context, bulk);
        }

        private ITrivialTextFormatter GetTextFormatterFromBulk(TrivialTextFormatterContext context, ITrivialTextFormatter[] bulk)
        {
            int i = 0;
            // Slots fill from the front, so the first empty slot ends the search.
            for (; i < bulk.Length; i++)
            {
                var formatter = bulk[i];
                if (formatter == null)
                {
                    break;
                }

                if (context.Equals(formatter.Context))
                {
                    return formatter;
                }
            }

            // All 8 slots are full with no match, so the whole bucket is cleared and the new
            // formatter goes in slot 0.
            if (i == TextFormattersBulkSize)
            {
                i = 0;
                Array.Clear(bulk, 0, TextFormattersBulkSize);
            }

            var newFormatter = CreateTextFormatter(context);
            bulk[i] = newFormatter;

            return newFormatter;
        }

        private ITrivialTextFormatter CreateTextFormatter(TrivialTextFormatterContext context)
        {
            if (String.IsNullOrEmpty(context.Text))
            {
                return new EmptyTrivialTextFormatter(this, context);
            }

            GlyphTypeface glyphTypeface;
            var typeface = CreateTypeface(context.TypefaceContext);
            // Fonts without a glyph typeface, or text or an ellipsis with characters the font
            // cannot map, fall back to SurrogateCharsTextFormatter.
            if (!typeface.TryGetGlyphTypeface(out glyphTypeface))
            {
                return new SurrogateCharsTextFormatter(context, typeface);
            }

            if (!context.Text.All(c => glyphTypeface.CharacterToGlyphMap.ContainsKey(c)) || !glyphTypeface.CharacterToGlyphMap.ContainsKey(ellipsisChar))
            {
                return new SurrogateCharsTextFormatter(context, typeface);
            }

            return new TrivialTextFormatter(this, context, glyphTypeface);
        }
    }
}
