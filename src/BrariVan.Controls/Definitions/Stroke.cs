/*
 * Defines the resource keys under which the stroke colours and brushes are published. There are
 * contrast, basic and accent families in five strengths each, plus three status entries, and every
 * entry has a colour key and a brush key. Each key is a ComponentResourceKey pairing
 * typeof(Stroke) with a string id, so XAML and code reach the same resource through these fields
 * rather than repeated strings.
 */
using System.Windows;
using JetBrains.Annotations;

namespace BrariVan.Controls.Definitions
{
        /// <summary>
        /// Holds only static readonly fields, 36 keys in all, created when the class is first used.
        /// </summary>
        [PublicAPI]
        public static class Stroke
        {
                /// <summary>
                /// A ComponentResourceKey equals another only when both type and id match. A
                /// resource defined under the same id with another type, or with different letter
                /// case, is a separate entry that this key will not find.
                /// </summary>
                public static readonly ResourceKey ContrastStrongColorKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastStrongColor");

                /// <summary>
                /// Colour and brush keys come in pairs with the same stem; the brush id differs
                /// from the colour id only in its last word.
                /// </summary>
                public static readonly ResourceKey ContrastStrongBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastStrongBrush");

                public static readonly ResourceKey ContrastMediumColorKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastMediumColor");

                public static readonly ResourceKey ContrastMediumBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastMediumBrush");

                public static readonly ResourceKey ContrastBaseColorKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastBaseColor");

                public static readonly ResourceKey ContrastBaseBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastBaseBrush");

                public static readonly ResourceKey ContrastLightColorKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastLightColor");

                public static readonly ResourceKey ContrastLightBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastLightBrush");

                public static readonly ResourceKey ContrastSubtleColorKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastSubtleColor");

                public static readonly ResourceKey ContrastSubtleBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "ContrastSubtleBrush");

                /// <summary>
                /// The basic family repeats the contrast family's five strengths (Strong, Medium,
                /// Base, Light, Subtle) with the same colour and brush pairing.
                /// </summary>
                public static readonly ResourceKey BasicStrongColorKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicStrongColor");

                public static readonly ResourceKey BasicStrongBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicStrongBrush");

                public static readonly ResourceKey BasicMediumColorKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicMediumColor");

                public static readonly ResourceKey BasicMediumBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicMediumBrush");

                public static readonly ResourceKey BasicBaseColorKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicBaseColor");

                public static readonly ResourceKey BasicBaseBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicBaseBrush");

                public static readonly ResourceKey BasicLightColorKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicLightColor");

                public static readonly ResourceKey BasicLightBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicLightBrush");

                public static readonly ResourceKey BasicSubtleColorKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicSubtleColor");

                public static readonly ResourceKey BasicSubtleBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "BasicSubtleBrush");

                /// <summary>
                /// Accent keys follow the same five-strength pattern. Renaming a field leaves the
                /// key unchanged; only editing the id string changes it.
                /// </summary>
                public static readonly ResourceKey AccentStrongColorKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentStrongColor");

                public static readonly ResourceKey AccentStrongBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentStrongBrush");

                public static readonly ResourceKey AccentMediumColorKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentMediumColor");

                public static readonly ResourceKey AccentMediumBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentMediumBrush");

                public static readonly ResourceKey AccentBaseColorKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentBaseColor");

                public static readonly ResourceKey AccentBaseBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentBaseBrush");

                public static readonly ResourceKey AccentLightColorKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentLightColor");

                public static readonly ResourceKey AccentLightBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentLightBrush");

                public static readonly ResourceKey AccentSubtleColorKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentSubtleColor");

                public static readonly ResourceKey AccentSubtleBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "AccentSubtleBrush");

                /// <summary>
                /// Status entries have no strengths: success, error and warning each get one colour
                /// key and one brush key.
                /// </summary>
                public static readonly ResourceKey StatusSuccessColorKey = new ComponentResourceKey(typeof(Stroke),
                        "StatusSuccessColor");

                public static readonly ResourceKey StatusSuccessBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "StatusSuccessBrush");

                public static readonly ResourceKey StatusErrorColorKey = new ComponentResourceKey(typeof(Stroke),
                        "StatusErrorColor");

                public static readonly ResourceKey StatusErrorBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "StatusErrorBrush");

                public static readonly ResourceKey StatusWarningColorKey = new ComponentResourceKey(typeof(Stroke),
                        "StatusWarningColor");

                /// <summary>
                /// Changing any id string breaks every dictionary entry and lookup that still uses
                /// the old id.
                /// </summary>
                public static readonly ResourceKey StatusWarningBrushKey = new ComponentResourceKey(typeof(Stroke),
                        "StatusWarningBrush");
        }
}
