/*
 * Measures and draws a string as one line of WPF formatted text for the trivial-text control. The
 * constructor builds the FormattedText once, in black and at the context's font size, and records
 * its size as DesiredSize. Each Render call sets the brush and the width limit on that same
 * object, but only when they differ from the last call, and then draws it at the origin. The
 * cached settings object is the only state that changes after construction.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Extensions;
namespace BrariVan.Controls.TrivialText.Formatters
{
    internal sealed class SurrogateCharsTextFormatter : ITrivialTextFormatter
    {
        private readonly TrivialTextFormatterContext context;
        private readonly FormattedText               formattedText;

        /// <summary>
        /// Stays null until the first Render, so the first comparison always fails and the settings
        /// are applied then.
        /// </summary>
        private FormattedTextSettings                formattedTextSettings;

        public SurrogateCharsTextFormatter([NotNull] TrivialTextFormatterContext context, [NotNull] Typeface typeface)
        {
            Guard.ArgumentIsNotNull(context, nameof(context));
            Guard.ArgumentIsNotNull(typeface, nameof(typeface));

            this.context = context;

            this.formattedText = new FormattedText(context.Text,
                                                   CultureInfo.CurrentUICulture,
                                                   FlowDirection.LeftToRight,
                                                   typeface,
                                                   context.FontSize,
                                                   Brushes.Black)
            {
                MaxLineCount = 1
            };

            // Measured before any width limit or brush is set, and never updated by later Render
            // calls.
            this.DesiredSize = new Size(this.formattedText.Width, this.formattedText.Height);
        }

        public Size DesiredSize
        {
            get;
            private set;
        }

        public TrivialTextFormatterContext Context => this.context;

        public void Render([NotNull] DrawingContext drawingContext,
                           [NotNull] Brush          foreground,
                           double                   availableWidth)
        {
            Guard.ArgumentIsNotNull(foreground, nameof(foreground));
            Guard.ArgumentIsNotNull(drawingContext, nameof(drawingContext));

            var formattedTextSettings = new FormattedTextSettings(foreground, availableWidth);

            // Reapplies only when the width changes beyond IsCloseTo's tolerance or a different
            // brush instance is passed. A new but identical brush still triggers a reapply.
            if (!formattedTextSettings.Equals(this.formattedTextSettings))
            {
                formattedTextSettings.Apply(this.formattedText);
                this.formattedTextSettings = formattedTextSettings;
            }

            drawingContext.DrawText(this.formattedText, new Point(0, 0));
        }

        public void Render([NotNull] DrawingContext drawingContext,
                           [NotNull] Brush          foreground)
        {
            Guard.ArgumentIsNotNull(foreground, nameof(foreground));
            Guard.ArgumentIsNotNull(drawingContext, nameof(drawingContext));

            // Passes a width of 0, which is then applied to the text like any other width.
            this.Render(drawingContext, foreground, 0d);
        }

        private sealed class FormattedTextSettings : System.IEquatable<FormattedTextSettings>
        {
            private readonly Brush foreground;
            private readonly double maxTextWidth;

            public FormattedTextSettings(Brush  foreground,
                                         double maxTextWidth)
            {
                this.foreground   = foreground;
                this.maxTextWidth = maxTextWidth;
            }

            public void Apply(FormattedText formattedText)
            {
                formattedText.MaxTextWidth = this.maxTextWidth;
                formattedText.SetForegroundBrush(this.foreground);
            }

            /// <summary>
            /// Brushes are compared by reference, not by colour, so this check never reads the
            /// brush's contents.
            /// </summary>
            public bool Equals(FormattedTextSettings other)
            {
                return other != null
                    && other.maxTextWidth.IsCloseTo(this.maxTextWidth)
                    && ReferenceEquals(this.foreground, other.foreground);
            }

            public override bool Equals(object obj)
            {
                return this.Equals(obj as FormattedTextSettings);
            }

            public override int GetHashCode()
            {
                // Hashes only the brush. This agrees with Equals, because settings that compare
                // equal always share the same brush instance.
                return this.foreground.GetHashCode();
            }
        }
    }
}
