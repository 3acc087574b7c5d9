/*
 * Turns every color and brush in the control palette into a shared resource key, so code and
 * markup name an entry by a static field instead of retyping its string. Each field is a
 * ComponentResourceKey made from the Fill type and a string id that matches the field name without
 * its trailing Key. Two such keys are equal when both the type and the id match, so a lookup with
 * a field finds whatever a dictionary stored under the same pair. The keys are grouped into text,
 * brand, generic, contrast, basic, accent and status sets, and each Color key has a Brush key with
 * the same stem.
 */
namespace BrariVan.Controls.Definitions
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.TextFormatting;

    /// <summary>
    /// Because the class is static, its fields are set once, in the order written, before first
    /// use. No initializer reads another field, so lines can be reordered or inserted without
    /// changing any key. Because the class is internal, only code that can see this assembly's
    /// internal members can reach the fields. Passing typeof(Fill) to every key ties them all to
    /// this assembly: when a lookup falls through to theme resources, WPF uses the assembly of that
    /// type to choose which theme dictionary to search.
    /// </summary>
    internal static class Fill
    {
        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Palette Color Set: Text
        /// </summary>
        public static readonly ResourceKey TextBaseColorKey = new ComponentResourceKey(typeof(Fill), "TextBaseColor");
        /// <summary>
        /// The XML summary above belongs only to TextBaseColorKey. This field and the rest of the
        /// text group have no documentation of their own, so an editor shows nothing when hovering
        /// over them. A key carries no type, so asking for a Color key where a Brush is expected
        /// still returns the stored object, and the mismatch only appears when it is used.
        /// </summary>
        public static readonly ResourceKey TextBaseBrushKey = new ComponentResourceKey(typeof(Fill), "TextBaseBrush");
        /// <summary>
        /// Base, Light and Subtle form one ladder for ordinary text. The key holds no color math:
        /// how much lighter or subtler an entry looks depends entirely on what the dictionary
        /// stores under that id.
        /// </summary>
        public static readonly ResourceKey TextLightColorKey = new ComponentResourceKey(typeof(Fill), "TextLightColor");
        public static readonly ResourceKey TextLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextLightBrush");
        public static readonly ResourceKey TextSubtleColorKey = new ComponentResourceKey(typeof(Fill), "TextSubtleColor");
        public static readonly ResourceKey TextSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "TextSubtleBrush");
        /// <summary>
        /// The Inverse entries repeat the Base, Light and Subtle ladder under separate ids. They
        /// are not computed from the entries above, so changing TextBaseColor in a dictionary
        /// leaves TextInverseColor as it was.
        /// </summary>
        public static readonly ResourceKey TextInverseColorKey = new ComponentResourceKey(typeof(Fill), "TextInverseColor");
        public static readonly ResourceKey TextInverseBrushKey = new ComponentResourceKey(typeof(Fill), "TextInverseBrush");
        public static readonly ResourceKey TextInverseLightColorKey = new ComponentResourceKey(typeof(Fill), "TextInverseLightColor");
        public static readonly ResourceKey TextInverseLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextInverseLightBrush");
        public static readonly ResourceKey TextInverseSubtleColorKey = new ComponentResourceKey(typeof(Fill), "TextInverseSubtleColor");
        public static readonly ResourceKey TextInverseSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "TextInverseSubtleBrush");
        /// <summary>
        /// Ids are compared as ordinary strings, so case matters: a dictionary entry keyed with
        /// "textactionlinkbrush" would not match this field. Renaming the string breaks every
        /// dictionary entry defined with the old id, while renaming the field breaks every markup
        /// or code reference to it.
        /// </summary>
        public static readonly ResourceKey TextActionLinkColorKey = new ComponentResourceKey(typeof(Fill), "TextActionLinkColor");
        public static readonly ResourceKey TextActionLinkBrushKey = new ComponentResourceKey(typeof(Fill), "TextActionLinkBrush");
        public static readonly ResourceKey TextActionLinkLightColorKey = new ComponentResourceKey(typeof(Fill), "TextActionLinkLightColor");
        public static readonly ResourceKey TextActionLinkLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextActionLinkLightBrush");
        /// <summary>
        /// The accent text pair and its Light variant are separate from the Accent appearance keys
        /// further down. TextAccentColor and AccentBaseColor are different ids, so each can hold a
        /// different value.
        /// </summary>
        public static readonly ResourceKey TextAccentColorKey = new ComponentResourceKey(typeof(Fill), "TextAccentColor");
        public static readonly ResourceKey TextAccentBrushKey = new ComponentResourceKey(typeof(Fill), "TextAccentBrush");
        public static readonly ResourceKey TextAccentLightColorKey = new ComponentResourceKey(typeof(Fill), "TextAccentLightColor");
        public static readonly ResourceKey TextAccentLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextAccentLightBrush");
        /// <summary>
        /// Negative, Positive and Warning appear here without a Light suffix and again further down
        /// with it. That makes six separate pairs, and editing one entry in a dictionary has no
        /// effect on its Light counterpart.
        /// </summary>
        public static readonly ResourceKey TextNegativeColorKey = new ComponentResourceKey(typeof(Fill), "TextNegativeColor");
        public static readonly ResourceKey TextNegativeBrushKey = new ComponentResourceKey(typeof(Fill), "TextNegativeBrush");
        public static readonly ResourceKey TextPositiveColorKey = new ComponentResourceKey(typeof(Fill), "TextPositiveColor");
        public static readonly ResourceKey TextPositiveBrushKey = new ComponentResourceKey(typeof(Fill), "TextPositiveBrush");
        public static readonly ResourceKey TextWarningColorKey = new ComponentResourceKey(typeof(Fill), "TextWarningColor");
        public static readonly ResourceKey TextWarningBrushKey = new ComponentResourceKey(typeof(Fill), "TextWarningBrush");
        /// <summary>
        /// The Light versions of Negative, Positive and Warning are listed after all three base
        /// versions rather than next to them. Field order has no effect on lookup, so this layout
        /// only affects reading.
        /// </summary>
        public static readonly ResourceKey TextNegativeLightColorKey = new ComponentResourceKey(typeof(Fill), "TextNegativeLightColor");
        public static readonly ResourceKey TextNegativeLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextNegativeLightBrush");
        public static readonly ResourceKey TextPositiveLightColorKey = new ComponentResourceKey(typeof(Fill), "TextPositiveLightColor");
        public static readonly ResourceKey TextPositiveLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextPositiveLightBrush");
        public static readonly ResourceKey TextWarningLightColorKey = new ComponentResourceKey(typeof(Fill), "TextWarningLightColor");
        public static readonly ResourceKey TextWarningLightBrushKey = new ComponentResourceKey(typeof(Fill), "TextWarningLightBrush");

        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Palette Color Set: Brand
        /// </summary>
        public static readonly ResourceKey BrandStrongColorKey = new ComponentResourceKey(typeof(Fill), "BrandStrongColor");
        /// <summary>
        /// Brand does not follow the five-level pattern of the appearance sets. It has only Strong,
        /// Base and Light, each with a color, a brush and a gradient brush. Only Base also has the
        /// Plain and PlainReversed gradients.
        /// </summary>
        public static readonly ResourceKey BrandStrongBrushKey = new ComponentResourceKey(typeof(Fill), "BrandStrongBrush");
        /// <summary>
        /// The Gradient prefix is part of the id string, so "GradientBrandStrongBrush" and
        /// "BrandStrongBrush" are unrelated keys. Swapping one for the other picks a different
        /// resource, with no link to the brush it replaces.
        /// </summary>
        public static readonly ResourceKey GradientBrandStrongBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBrandStrongBrush");
        public static readonly ResourceKey BrandBaseColorKey = new ComponentResourceKey(typeof(Fill), "BrandBaseColor");
        public static readonly ResourceKey BrandBaseBrushKey = new ComponentResourceKey(typeof(Fill), "BrandBaseBrush");
        /// <summary>
        /// Plain and PlainReversed are separate ids. A consumer that wants the reversed direction
        /// must ask for the reversed key, because nothing here derives one gradient from the other.
        /// </summary>
        public static readonly ResourceKey GradientBrandBasePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBrandBasePlainBrush");
        public static readonly ResourceKey GradientBrandBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBrandBasePlainReversedBrush");
        /// <summary>
        /// This plain Gradient key is a third, separate entry beside the two Plain variants. Brand
        /// Strong and Brand Light each have only this form.
        /// </summary>
        public static readonly ResourceKey GradientBrandBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBrandBaseBrush");
        public static readonly ResourceKey BrandLightColorKey = new ComponentResourceKey(typeof(Fill), "BrandLightColor");
        public static readonly ResourceKey BrandLightBrushKey = new ComponentResourceKey(typeof(Fill), "BrandLightBrush");
        public static readonly ResourceKey GradientBrandLightBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBrandLightBrush");

        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Palette Color Set: Generic
        ///     Common-use colors for all appearances and overlay message.
        /// </summary>
        public static readonly ResourceKey GenericBlankColorKey = new ComponentResourceKey(typeof(Fill), "GenericBlankColor");
        /// <summary>
        /// Generic entries are meant for use across all appearances. GenericBlank is not an alias
        /// of BasicBlank further down, because the ids differ and each resolves on its own.
        /// </summary>
        public static readonly ResourceKey GenericBlankBrushKey = new ComponentResourceKey(typeof(Fill), "GenericBlankBrush");
        public static readonly ResourceKey GenericInverseColorKey = new ComponentResourceKey(typeof(Fill), "GenericInverseColor");
        public static readonly ResourceKey GenericInverseBrushKey = new ComponentResourceKey(typeof(Fill), "GenericInverseBrush");
        /// <summary>
        /// The glyph pair and its inverse have their own ids, separate from the text keys. A glyph
        /// can therefore be recolored without touching text that uses TextBaseBrush or
        /// TextInverseBrush.
        /// </summary>
        public static readonly ResourceKey GenericGlyphBaseColorKey = new ComponentResourceKey(typeof(Fill), "GenericGlyphBaseColor");
        public static readonly ResourceKey GenericGlyphBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GenericGlyphBaseBrush");
        public static readonly ResourceKey GenericGlyphInverseColorKey = new ComponentResourceKey(typeof(Fill), "GenericGlyphInverseColor");
        public static readonly ResourceKey GenericGlyphInverseBrushKey = new ComponentResourceKey(typeof(Fill), "GenericGlyphInverseBrush");
        /// <summary>
        /// The Shine ladder runs from Subtle through Light, Base and Medium to Strong, with a color
        /// and a brush at each step. The Shade ladder below uses the same five steps. These fields
        /// run from Subtle upward, while the appearance sets further down run from Strong downward;
        /// only the ids matter, not that order.
        /// </summary>
        public static readonly ResourceKey GenericShineSubtleColorKey = new ComponentResourceKey(typeof(Fill), "GenericShineSubtleColor");
        public static readonly ResourceKey GenericShineSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShineSubtleBrush");
        public static readonly ResourceKey GenericShineLightColorKey = new ComponentResourceKey(typeof(Fill), "GenericShineLightColor");
        public static readonly ResourceKey GenericShineLightBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShineLightBrush");
        public static readonly ResourceKey GenericShineBaseColorKey = new ComponentResourceKey(typeof(Fill), "GenericShineBaseColor");
        public static readonly ResourceKey GenericShineBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShineBaseBrush");
        public static readonly ResourceKey GenericShineMediumColorKey = new ComponentResourceKey(typeof(Fill), "GenericShineMediumColor");
        public static readonly ResourceKey GenericShineMediumBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShineMediumBrush");
        public static readonly ResourceKey GenericShineStrongColorKey = new ComponentResourceKey(typeof(Fill), "GenericShineStrongColor");
        public static readonly ResourceKey GenericShineStrongBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShineStrongBrush");
        /// <summary>
        /// Shade reuses the Shine step names with a different stem. A shine step and a shade step
        /// of the same name, such as GenericShineBase and GenericShadeBase, are unrelated keys.
        /// </summary>
        public static readonly ResourceKey GenericShadeSubtleColorKey = new ComponentResourceKey(typeof(Fill), "GenericShadeSubtleColor");
        public static readonly ResourceKey GenericShadeSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShadeSubtleBrush");
        public static readonly ResourceKey GenericShadeLightColorKey = new ComponentResourceKey(typeof(Fill), "GenericShadeLightColor");
        public static readonly ResourceKey GenericShadeLightBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShadeLightBrush");
        public static readonly ResourceKey GenericShadeBaseColorKey = new ComponentResourceKey(typeof(Fill), "GenericShadeBaseColor");
        public static readonly ResourceKey GenericShadeBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShadeBaseBrush");
        public static readonly ResourceKey GenericShadeMediumColorKey = new ComponentResourceKey(typeof(Fill), "GenericShadeMediumColor");
        public static readonly ResourceKey GenericShadeMediumBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShadeMediumBrush");
        public static readonly ResourceKey GenericShadeStrongColorKey = new ComponentResourceKey(typeof(Fill), "GenericShadeStrongColor");
        public static readonly ResourceKey GenericShadeStrongBrushKey = new ComponentResourceKey(typeof(Fill), "GenericShadeStrongBrush");
        /// <summary>
        /// The overlay message entry gets the two Plain gradients in addition to its color and
        /// brush pair. The overlay container entry further down has only the pair.
        /// </summary>
        public static readonly ResourceKey GenericOverlayMessageColorKey = new ComponentResourceKey(typeof(Fill), "GenericOverlayMessageColor");
        public static readonly ResourceKey GenericOverlayMessageBrushKey = new ComponentResourceKey(typeof(Fill), "GenericOverlayMessageBrush");
        /// <summary>
        /// As with Brand Base, the reversed overlay gradient is its own key. For example, a
        /// dictionary must define both "GradientGenericOverlayMessagePlainBrush" and
        /// "GradientGenericOverlayMessagePlainReversedBrush" for both lookups to succeed.
        /// </summary>
        public static readonly ResourceKey GradientGenericOverlayMessagePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientGenericOverlayMessagePlainBrush");
        public static readonly ResourceKey GradientGenericOverlayMessagePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientGenericOverlayMessagePlainReversedBrush");
        public static readonly ResourceKey GenericOverlayContainerColorKey = new ComponentResourceKey(typeof(Fill), "GenericOverlayContainerColor");
        /// <summary>
        /// This brush key closes the Generic set. The XML summary that follows again attaches only
        /// to the first Contrast field.
        /// </summary>
        public static readonly ResourceKey GenericOverlayContainerBrushKey = new ComponentResourceKey(typeof(Fill), "GenericOverlayContainerBrush");

        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Palette Color Set: Appearances
        ///     Common colors for: 1) ContrastStrong; 2) ContrastMedium, 3) ContrastBase, 4) ContrastLight, and 5) ContrastSubtle.
        /// </summary>
        public static readonly ResourceKey ContrastStrongColorKey = new ComponentResourceKey(typeof(Fill), "ContrastStrongColor");
        /// <summary>
        /// Each Contrast level, Strong, Medium, Base, Light and Subtle, has five keys in a fixed
        /// order: Color, Brush, GradientPlain, GradientPlainReversed and Gradient. A key made
        /// anywhere as new ComponentResourceKey(typeof(Fill), "ContrastStrongBrush") equals this
        /// field, so markup that builds the key itself reaches the same resource.
        /// </summary>
        public static readonly ResourceKey ContrastStrongBrushKey = new ComponentResourceKey(typeof(Fill), "ContrastStrongBrush");
        /// <summary>
        /// The Plain and PlainReversed gradients for a level are keyed on their own. A consumer
        /// that swaps a solid brush for a gradient must pick the gradient key explicitly, because
        /// there is no fallback from one to the other.
        /// </summary>
        public static readonly ResourceKey GradientContrastStrongPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastStrongPlainBrush");
        public static readonly ResourceKey GradientContrastStrongPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastStrongPlainReversedBrush");
        public static readonly ResourceKey GradientContrastStrongBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastStrongBrush");
        public static readonly ResourceKey ContrastMediumColorKey = new ComponentResourceKey(typeof(Fill), "ContrastMediumColor");
        public static readonly ResourceKey ContrastMediumBrushKey = new ComponentResourceKey(typeof(Fill), "ContrastMediumBrush");
        public static readonly ResourceKey GradientContrastMediumPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastMediumPlainBrush");
        public static readonly ResourceKey GradientContrastMediumPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastMediumPlainReversedBrush");
        public static readonly ResourceKey GradientContrastMediumBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastMediumBrush");
        public static readonly ResourceKey ContrastBaseColorKey = new ComponentResourceKey(typeof(Fill), "ContrastBaseColor");
        public static readonly ResourceKey ContrastBaseBrushKey = new ComponentResourceKey(typeof(Fill), "ContrastBaseBrush");
        public static readonly ResourceKey GradientContrastBasePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastBasePlainBrush");
        public static readonly ResourceKey GradientContrastBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastBasePlainReversedBrush");
        /// <summary>
        /// With the Base level, the Contrast set now has three full groups of five keys. Light and
        /// Subtle below follow the same shape.
        /// </summary>
        public static readonly ResourceKey GradientContrastBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastBaseBrush");
        public static readonly ResourceKey ContrastLightColorKey = new ComponentResourceKey(typeof(Fill), "ContrastLightColor");
        public static readonly ResourceKey ContrastLightBrushKey = new ComponentResourceKey(typeof(Fill), "ContrastLightBrush");
        public static readonly ResourceKey GradientContrastLightPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastLightPlainBrush");
        public static readonly ResourceKey GradientContrastLightPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastLightPlainReversedBrush");
        public static readonly ResourceKey GradientContrastLightBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastLightBrush");
        public static readonly ResourceKey ContrastSubtleColorKey = new ComponentResourceKey(typeof(Fill), "ContrastSubtleColor");
        public static readonly ResourceKey ContrastSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "ContrastSubtleBrush");
        public static readonly ResourceKey GradientContrastSubtlePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastSubtlePlainBrush");
        public static readonly ResourceKey GradientContrastSubtlePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastSubtlePlainReversedBrush");
        public static readonly ResourceKey GradientContrastSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "GradientContrastSubtleBrush");
        /// <summary>
        /// The Basic levels come right after the Contrast set and use the same five-key shape with
        /// a different stem. The doc comment above names only the Contrast levels, because it
        /// documents ContrastStrongColorKey and nothing after it.
        /// </summary>
        public static readonly ResourceKey BasicStrongColorKey = new ComponentResourceKey(typeof(Fill), "BasicStrongColor");
        public static readonly ResourceKey BasicStrongBrushKey = new ComponentResourceKey(typeof(Fill), "BasicStrongBrush");
        public static readonly ResourceKey GradientBasicStrongPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicStrongPlainBrush");
        public static readonly ResourceKey GradientBasicStrongPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicStrongPlainReversedBrush");
        public static readonly ResourceKey GradientBasicStrongBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicStrongBrush");
        public static readonly ResourceKey BasicMediumColorKey = new ComponentResourceKey(typeof(Fill), "BasicMediumColor");
        public static readonly ResourceKey BasicMediumBrushKey = new ComponentResourceKey(typeof(Fill), "BasicMediumBrush");
        public static readonly ResourceKey GradientBasicMediumPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicMediumPlainBrush");
        public static readonly ResourceKey GradientBasicMediumPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicMediumPlainReversedBrush");
        public static readonly ResourceKey GradientBasicMediumBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicMediumBrush");
        /// <summary>
        /// BasicBase and ContrastBase have different ids, so the two resolve separately even if a
        /// dictionary gives them the same value.
        /// </summary>
        public static readonly ResourceKey BasicBaseColorKey = new ComponentResourceKey(typeof(Fill), "BasicBaseColor");
        public static readonly ResourceKey BasicBaseBrushKey = new ComponentResourceKey(typeof(Fill), "BasicBaseBrush");
        public static readonly ResourceKey GradientBasicBasePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicBasePlainBrush");
        public static readonly ResourceKey GradientBasicBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicBasePlainReversedBrush");
        public static readonly ResourceKey GradientBasicBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicBaseBrush");
        public static readonly ResourceKey BasicLightColorKey = new ComponentResourceKey(typeof(Fill), "BasicLightColor");
        public static readonly ResourceKey BasicLightBrushKey = new ComponentResourceKey(typeof(Fill), "BasicLightBrush");
        public static readonly ResourceKey GradientBasicLightPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicLightPlainBrush");
        public static readonly ResourceKey GradientBasicLightPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicLightPlainReversedBrush");
        public static readonly ResourceKey GradientBasicLightBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicLightBrush");
        public static readonly ResourceKey BasicSubtleColorKey = new ComponentResourceKey(typeof(Fill), "BasicSubtleColor");
        public static readonly ResourceKey BasicSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "BasicSubtleBrush");
        public static readonly ResourceKey GradientBasicSubtlePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicSubtlePlainBrush");
        public static readonly ResourceKey GradientBasicSubtlePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicSubtlePlainReversedBrush");
        public static readonly ResourceKey GradientBasicSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicSubtleBrush");
        /// <summary>
        /// Blank is a sixth Basic level made of a color, a brush and the two Plain gradients. Its
        /// ids differ from GenericBlank, so the two can be set independently.
        /// </summary>
        public static readonly ResourceKey BasicBlankColorKey = new ComponentResourceKey(typeof(Fill), "BasicBlankColor");
        public static readonly ResourceKey BasicBlankBrushKey = new ComponentResourceKey(typeof(Fill), "BasicBlankBrush");
        /// <summary>
        /// These Plain gradient keys end the Basic set. The next XML summary documents only the
        /// first Accent field.
        /// </summary>
        public static readonly ResourceKey GradientBasicBlankPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicBlankPlainBrush");
        public static readonly ResourceKey GradientBasicBlankPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientBasicBlankPlainReversedBrush");

        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Palette Color Set: Appearances
        ///     Common colors for: 1) AccentStrong; 2) AccentMedium, 3) AccentBase, 4) AccentLight, and 5) AccentSubtle.
        /// </summary>
        public static readonly ResourceKey AccentStrongColorKey = new ComponentResourceKey(typeof(Fill), "AccentStrongColor");
        /// <summary>
        /// The Accent set repeats the Contrast shape exactly: Strong, Medium, Base, Light and
        /// Subtle, each with Color, Brush, GradientPlain, GradientPlainReversed and Gradient.
        /// </summary>
        public static readonly ResourceKey AccentStrongBrushKey = new ComponentResourceKey(typeof(Fill), "AccentStrongBrush");
        public static readonly ResourceKey GradientAccentStrongPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentStrongPlainBrush");
        public static readonly ResourceKey GradientAccentStrongPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentStrongPlainReversedBrush");
        public static readonly ResourceKey GradientAccentStrongBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentStrongBrush");
        public static readonly ResourceKey AccentMediumColorKey = new ComponentResourceKey(typeof(Fill), "AccentMediumColor");
        public static readonly ResourceKey AccentMediumBrushKey = new ComponentResourceKey(typeof(Fill), "AccentMediumBrush");
        public static readonly ResourceKey GradientAccentMediumPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentMediumPlainBrush");
        public static readonly ResourceKey GradientAccentMediumPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentMediumPlainReversedBrush");
        public static readonly ResourceKey GradientAccentMediumBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentMediumBrush");
        /// <summary>
        /// AccentBase is distinct from TextAccent and from BrandBase. A dictionary can give the
        /// accent appearance a value without changing accented text or brand fills.
        /// </summary>
        public static readonly ResourceKey AccentBaseColorKey = new ComponentResourceKey(typeof(Fill), "AccentBaseColor");
        public static readonly ResourceKey AccentBaseBrushKey = new ComponentResourceKey(typeof(Fill), "AccentBaseBrush");
        public static readonly ResourceKey GradientAccentBasePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentBasePlainBrush");
        public static readonly ResourceKey GradientAccentBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentBasePlainReversedBrush");
        public static readonly ResourceKey GradientAccentBaseBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentBaseBrush");
        public static readonly ResourceKey AccentLightColorKey = new ComponentResourceKey(typeof(Fill), "AccentLightColor");
        public static readonly ResourceKey AccentLightBrushKey = new ComponentResourceKey(typeof(Fill), "AccentLightBrush");
        public static readonly ResourceKey GradientAccentLightPlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentLightPlainBrush");
        public static readonly ResourceKey GradientAccentLightPlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentLightPlainReversedBrush");
        public static readonly ResourceKey GradientAccentLightBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentLightBrush");
        public static readonly ResourceKey AccentSubtleColorKey = new ComponentResourceKey(typeof(Fill), "AccentSubtleColor");
        public static readonly ResourceKey AccentSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "AccentSubtleBrush");
        public static readonly ResourceKey GradientAccentSubtlePlainBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentSubtlePlainBrush");
        public static readonly ResourceKey GradientAccentSubtlePlainReversedBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentSubtlePlainReversedBrush");
        /// <summary>
        /// This last Gradient key ends the Accent set. As with the other sets, it resolves only if
        /// the dictionary defines an entry under exactly "GradientAccentSubtleBrush" paired with
        /// the Fill type.
        /// </summary>
        public static readonly ResourceKey GradientAccentSubtleBrushKey = new ComponentResourceKey(typeof(Fill), "GradientAccentSubtleBrush");

        /// <summary> 
        /// A key to access the static resource:
        /// Summary:
        ///     Palette Color Set: Status
        ///     Common colors for status indicators (success, error, warning).
        /// </summary>
        public static readonly ResourceKey StatusSuccessColorKey = new ComponentResourceKey(typeof(Fill), "StatusSuccessColor");
        /// <summary>
        /// The Status keys cover success, error and warning, each with a color and a brush. They
        /// are separate from TextPositive, TextNegative and TextWarning, so a status indicator and
        /// status-colored text can hold different values.
        /// </summary>
        public static readonly ResourceKey StatusSuccessBrushKey = new ComponentResourceKey(typeof(Fill), "StatusSuccessBrush");
        public static readonly ResourceKey StatusErrorColorKey = new ComponentResourceKey(typeof(Fill), "StatusErrorColor");
        public static readonly ResourceKey StatusErrorBrushKey = new ComponentResourceKey(typeof(Fill), "StatusErrorBrush");
        public static readonly ResourceKey StatusWarningColorKey = new ComponentResourceKey(typeof(Fill), "StatusWarningColor");
        /// <summary>
        /// StatusWarningBrushKey is the last key in the class. A new palette entry follows the same
        /// pattern: a static readonly ComponentResourceKey built from typeof(Fill) and an id not
        /// used elsewhere, since a repeated id would make two fields equal and resolve the same
        /// resource.
        /// </summary>
        public static readonly ResourceKey StatusWarningBrushKey = new ComponentResourceKey(typeof(Fill), "StatusWarningBrush");
    }
}
