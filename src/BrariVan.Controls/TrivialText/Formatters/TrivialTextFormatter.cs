/*
 * Lays out single-line text as one GlyphRun and draws it, truncating with an ellipsis when the
 * space is too narrow. The constructor maps each character to a glyph and sums the scaled advance
 * widths into DesiredSize. Render draws the full run when it fits. Otherwise it builds a shorter
 * string ending in the factory's ellipsis, gets a formatter for it from the factory, and keeps
 * that formatter for reuse at the same width. The factory builds this class only after checking
 * that every character and the ellipsis character have glyphs.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using System;
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Controls.TrivialText.Formatters
{
    internal sealed class TrivialTextFormatter : ITrivialTextFormatter
    {
        private readonly ITrivialTextFormatterFactory factory;
        private readonly TrivialTextFormatterContext context;
        private readonly Size desiredSize;
        private readonly GlyphRun glyphRun;
        /// <summary>
        /// Most recent truncated formatter, reused while the requested width stays close to the
        /// width it was built for.
        /// </summary>
        private EllipsisTextFormatter lastEllipsisFormatter;

        internal TrivialTextFormatter(ITrivialTextFormatterFactory factory, TrivialTextFormatterContext context, GlyphTypeface typeface)
        {
            Guard.ArgumentIsNotNull(factory, "factory");
            Guard.ArgumentIsNotNull(context, "context");
            Guard.ArgumentIsNotNull(typeface, "typeface");

            this.factory = factory;
            this.context = context;

            var advance = 0d;
            string text = context.Text;
            var cmaps = new ushort[text.Length];
            var widths = new double[text.Length];
            // Each advance width is in em units and is scaled by the font size; 0.5 at FontSize 12
            // gives 6. The map indexer needs every character to be mapped, which the factory
            // checks before constructing this.
            for (int i = 0; i < text.Length; i++)
            {
                var cmap = typeface.CharacterToGlyphMap[text[i]];
                
                cmaps[i] = cmap;
                
                var width = typeface.AdvanceWidths[cmap] * context.FontSize;
                widths[i] = width;
                advance += width;
            }

            // Height is the line height scaled by font size, and the run's origin sits on the
            // baseline, so the glyphs, descenders included, are drawn fully within the size.
            desiredSize = new Size(advance, typeface.Height * context.FontSize);
            glyphRun = new GlyphRun(typeface, 0, false, context.FontSize, cmaps, new Point(0, typeface.Baseline * context.FontSize), widths, null, null, null, null, null, null);
        }

        public TrivialTextFormatterContext Context
        {
            get { return  context; }
        }

        public Size DesiredSize
        {
            get { return desiredSize; }
        }

        public void Render(DrawingContext drawingContext, Brush foreground, double availableWidth)
        {
            Guard.ArgumentIsNotNull(drawingContext, "drawingContext");
            Guard.ArgumentIsNotNull(foreground, "foreground");

            // Text fits when the space is wider than the text or equal within IsCloseTo tolerance.
            if (availableWidth > desiredSize.Width || availableWidth.IsCloseTo(desiredSize.Width))
            {
                Render(drawingContext, foreground);
                return;
            }

            if (lastEllipsisFormatter != null && lastEllipsisFormatter.AvailableWidth.IsCloseTo(availableWidth))
            {
                lastEllipsisFormatter.Formatter.Render(drawingContext, foreground);
                return;
            }

            // Any other width replaces the cached formatter, so only the last width is remembered.
            lastEllipsisFormatter = CreateEllipsisFormatter(availableWidth);
            lastEllipsisFormatter.Formatter.Render(drawingContext, foreground);
        }

        public void Render(DrawingContext drawingContext, Brush foreground)
        {
            Guard.ArgumentIsNotNull(foreground, "foreground");
            Guard.ArgumentIsNotNull(drawingContext, "drawingContext");

            drawingContext.DrawGlyphRun(foreground, glyphRun);
        }

        private EllipsisTextFormatter CreateEllipsisFormatter(double availableWidth)
        {
            var textWidth = desiredSize.Width;
            var ellipsisCharWidth = GetEllipsisCharWidth();
            var ellipsisWidth = ellipsisCharWidth * factory.EllipsisCharCount;

            // Glyphs are dropped from the end until the remaining text plus the ellipsis fits.
            // With widths 6, 6, 6, an ellipsis of 6 and 15 available, two glyphs go (18+6, then
            // 12+6, are too wide) and count stops at 0, keeping one character.
            var count = glyphRun.AdvanceWidths.Count - 1;
            while (textWidth + ellipsisWidth > availableWidth && count >= 0)
            {
                textWidth -= glyphRun.AdvanceWidths[count--];
            }

            string text;
            // Not even one character fits beside the ellipsis, so as many ellipsis characters as
            // fit are shown, up to EllipsisCharCount; this can be none, giving an empty string.
            if (count < 0)
            {
                int ellipsisCount = Math.Min((int)(availableWidth / ellipsisCharWidth), factory.EllipsisCharCount);
                text = new string(factory.EllipsisChar, ellipsisCount);
            }
            else
            {
                text = context.Text.Substring(0, count + 1) + factory.EllipsisText;
            }

            var ellipsisContext = new TrivialTextFormatterContext(text, context.TypefaceContext);
            // Built through the factory, so short truncated strings are cached like any other
            // text.
            return new EllipsisTextFormatter(factory.Create(ellipsisContext), availableWidth);
        }

        private double GetEllipsisCharWidth()
        {
            var cmap = glyphRun.GlyphTypeface.CharacterToGlyphMap[factory.EllipsisChar];
            return glyphRun.GlyphTypeface.AdvanceWidths[cmap] * context.FontSize;
        }

        /// <summary>
        /// Pairs a truncated formatter with the width it was built for, which the cache check
        /// compares against.
        /// </summary>
        private sealed class EllipsisTextFormatter
        {
            public EllipsisTextFormatter(ITrivialTextFormatter formatter, double availableWidth)
            {
                Guard.ArgumentIsNotNull(formatter, "formatter");

                AvailableWidth = availableWidth;
                Formatter = formatter;
            }

            public double AvailableWidth { get; private set; }

            public ITrivialTextFormatter Formatter { get; private set; }
        }
    }
}
