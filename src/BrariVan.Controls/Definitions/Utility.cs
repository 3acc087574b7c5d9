/*
 * Declares twenty resource keys for gradient brushes in two sets, shine and shade. Each set has
 * five strengths from Strong to Subtle, and each strength also has a reversed variant. Every key
 * pairs typeof(Utility) with a string id, so resources are matched on both.
 */
using System.Windows;
using JetBrains.Annotations;

namespace BrariVan.Controls.Definitions
{
        /// <summary>
        /// Unlike the stroke definitions, only brush keys appear here; there are no colour keys for
        /// these gradients.
        /// </summary>
        [PublicAPI]
        public static class Utility
        {
                /// <summary>
                /// The five plain shine keys come first, ordered Strong, Medium, Base, Light,
                /// Subtle. Each id matches the field name without its Key suffix.
                /// </summary>
                public static readonly ResourceKey GradientShineStrongBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineStrongBrush");

                public static readonly ResourceKey GradientShineMediumBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineMediumBrush");

                public static readonly ResourceKey GradientShineBaseBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineBaseBrush");

                public static readonly ResourceKey GradientShineLightBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineLightBrush");

                public static readonly ResourceKey GradientShineSubtleBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineSubtleBrush");

                /// <summary>
                /// Reversed keys repeat the five strengths with Reversed inserted before Brush in
                /// the id. They are distinct keys, so each one needs its own resource.
                /// </summary>
                public static readonly ResourceKey GradientShineStrongReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineStrongReversedBrush");

                public static readonly ResourceKey GradientShineMediumReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineMediumReversedBrush");

                public static readonly ResourceKey GradientShineBaseReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineBaseReversedBrush");

                public static readonly ResourceKey GradientShineLightReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineLightReversedBrush");

                public static readonly ResourceKey GradientShineSubtleReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShineSubtleReversedBrush");

                /// <summary>
                /// The shade set mirrors the shine set exactly, with the plain strengths first.
                /// </summary>
                public static readonly ResourceKey GradientShadeStrongBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeStrongBrush");

                public static readonly ResourceKey GradientShadeMediumBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeMediumBrush");

                public static readonly ResourceKey GradientShadeBaseBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeBaseBrush");

                public static readonly ResourceKey GradientShadeLightBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeLightBrush");

                public static readonly ResourceKey GradientShadeSubtleBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeSubtleBrush");

                /// <summary>
                /// The reversed shade keys close the set and follow the reversed shine naming.
                /// </summary>
                public static readonly ResourceKey GradientShadeStrongReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeStrongReversedBrush");

                public static readonly ResourceKey GradientShadeMediumReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeMediumReversedBrush");

                public static readonly ResourceKey GradientShadeBaseReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeBaseReversedBrush");

                public static readonly ResourceKey GradientShadeLightReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeLightReversedBrush");

                /// <summary>
                /// Because the owning type is part of the key, a resource keyed with typeof(Stroke)
                /// and the same id would not satisfy a lookup through these fields.
                /// </summary>
                public static readonly ResourceKey GradientShadeSubtleReversedBrushKey = new ComponentResourceKey(typeof(Utility),
                        "GradientShadeSubtleReversedBrush");

        }
}
