/*
 * Defines the WPF resource keys for a color palette under two owner types: Status holds success,
 * warning and error shades plus per-order-state colors, and Stroke holds contrast, basic, accent
 * and status stroke colors. Every key is a ComponentResourceKey built once, at type
 * initialization, from its owner type and a string id. WPF treats two such keys as equal only when
 * both the type and the id match, so a dictionary entry and a XAML or code lookup must use the
 * same owner type and the exact, case-sensitive string. The keys hold no values themselves: a
 * lookup finds something only if a loaded resource dictionary registers an entry under that key.
 */
namespace BrariVan.Controls.Definitions
{
    using System.Windows;

    /// <summary>
    /// Groups status keys by category and level. For Success, Warning and Error, the Strong, Medium
    /// and Base levels each carry five ids (Color, Brush, GradientPlain, GradientPlainReversed and
    /// Gradient), while Light and Subtle carry four, lacking the bare Gradient...Brush id. The
    /// Order entries carry only a Color id and a Brush id. Because typeof(Status) is part of every
    /// key, the same id string used under Stroke would still give a different key.
    /// </summary>
    internal static class Status
    {
        // Success-StrongColor
        public static readonly ResourceKey SuccessStrongColorKey = new ComponentResourceKey(typeof(Status), "SuccessStrongColor");
        /// <summary>
        /// Paired with SuccessStrongColorKey above. The Color id and the Brush id are separate
        /// keys, so an entry registered under one is never found through the other, and each needs
        /// its own dictionary entry.
        /// </summary>
        public static readonly ResourceKey SuccessStrongBrushKey = new ComponentResourceKey(typeof(Status), "SuccessStrongBrush");
        /// <summary>
        /// The Plain and PlainReversed ids differ only by the trailing word Reversed. As keys they
        /// are fully independent, so renaming one id never affects lookups of the other.
        /// </summary>
        public static readonly ResourceKey GradientSuccessStrongPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessStrongPlainBrush");
        public static readonly ResourceKey GradientSuccessStrongPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessStrongPlainReversedBrush");
        /// <summary>
        /// The bare Gradient...Brush id exists only for the Strong, Medium and Base levels of each
        /// category. A lookup for GradientSuccessLightBrush, for example, has no matching key in
        /// this class.
        /// </summary>
        public static readonly ResourceKey GradientSuccessStrongBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessStrongBrush");

        // Success-MediumColor
        public static readonly ResourceKey SuccessMediumColorKey = new ComponentResourceKey(typeof(Status), "SuccessMediumColor");
        /// <summary>
        /// The Medium group repeats the Strong layout with the level word swapped, giving ids such
        /// as SuccessMediumColor and GradientSuccessMediumPlainReversedBrush.
        /// </summary>
        public static readonly ResourceKey SuccessMediumBrushKey = new ComponentResourceKey(typeof(Status), "SuccessMediumBrush");
        public static readonly ResourceKey GradientSuccessMediumPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessMediumPlainBrush");
        public static readonly ResourceKey GradientSuccessMediumPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessMediumPlainReversedBrush");
        /// <summary>
        /// Medium still has the bare gradient id, so it has five keys, like Strong.
        /// </summary>
        public static readonly ResourceKey GradientSuccessMediumBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessMediumBrush");

        // Success-BaseColor
        public static readonly ResourceKey SuccessBaseColorKey = new ComponentResourceKey(typeof(Status), "SuccessBaseColor");
        /// <summary>
        /// Base is the lowest level that carries all five ids.
        /// </summary>
        public static readonly ResourceKey SuccessBaseBrushKey = new ComponentResourceKey(typeof(Status), "SuccessBaseBrush");
        public static readonly ResourceKey GradientSuccessBasePlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessBasePlainBrush");
        public static readonly ResourceKey GradientSuccessBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessBasePlainReversedBrush");
        /// <summary>
        /// GradientSuccessBaseBrush is the last bare gradient id for Success; the levels below it
        /// stop at PlainReversed.
        /// </summary>
        public static readonly ResourceKey GradientSuccessBaseBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessBaseBrush");

        // Success-LightColor
        public static readonly ResourceKey SuccessLightColorKey = new ComponentResourceKey(typeof(Status), "SuccessLightColor");
        /// <summary>
        /// From Light down, the group shrinks to four ids: Color, Brush, GradientPlain and
        /// GradientPlainReversed.
        /// </summary>
        public static readonly ResourceKey SuccessLightBrushKey = new ComponentResourceKey(typeof(Status), "SuccessLightBrush");
        public static readonly ResourceKey GradientSuccessLightPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessLightPlainBrush");
        public static readonly ResourceKey GradientSuccessLightPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessLightPlainReversedBrush");

        // Success-SubtleColor
        public static readonly ResourceKey SuccessSubtleColorKey = new ComponentResourceKey(typeof(Status), "SuccessSubtleColor");
        /// <summary>
        /// Subtle keeps the same four-id layout as Light.
        /// </summary>
        public static readonly ResourceKey SuccessSubtleBrushKey = new ComponentResourceKey(typeof(Status), "SuccessSubtleBrush");
        public static readonly ResourceKey GradientSuccessSubtlePlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessSubtlePlainBrush");
        public static readonly ResourceKey GradientSuccessSubtlePlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientSuccessSubtlePlainReversedBrush");

        // Warning-StrongColor
        public static readonly ResourceKey WarningStrongColorKey = new ComponentResourceKey(typeof(Status), "WarningStrongColor");
        /// <summary>
        /// Warning mirrors Success level for level, and only the category word in the id changes.
        /// WarningStrongBrush and SuccessStrongBrush are therefore distinct keys, each needing its
        /// own entry.
        /// </summary>
        public static readonly ResourceKey WarningStrongBrushKey = new ComponentResourceKey(typeof(Status), "WarningStrongBrush");
        public static readonly ResourceKey GradientWarningStrongPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningStrongPlainBrush");
        public static readonly ResourceKey GradientWarningStrongPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningStrongPlainReversedBrush");
        public static readonly ResourceKey GradientWarningStrongBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningStrongBrush");

        // Warning-MediumColor
        public static readonly ResourceKey WarningMediumColorKey = new ComponentResourceKey(typeof(Status), "WarningMediumColor");
        public static readonly ResourceKey WarningMediumBrushKey = new ComponentResourceKey(typeof(Status), "WarningMediumBrush");
        public static readonly ResourceKey GradientWarningMediumPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningMediumPlainBrush");
        public static readonly ResourceKey GradientWarningMediumPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningMediumPlainReversedBrush");
        /// <summary>
        /// As with Success, Medium keeps the bare gradient id, so the Warning Medium group has five
        /// keys.
        /// </summary>
        public static readonly ResourceKey GradientWarningMediumBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningMediumBrush");

        // Warning-BaseColor
        public static readonly ResourceKey WarningBaseColorKey = new ComponentResourceKey(typeof(Status), "WarningBaseColor");
        public static readonly ResourceKey WarningBaseBrushKey = new ComponentResourceKey(typeof(Status), "WarningBaseBrush");
        public static readonly ResourceKey GradientWarningBasePlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningBasePlainBrush");
        public static readonly ResourceKey GradientWarningBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningBasePlainReversedBrush");
        /// <summary>
        /// GradientWarningBaseBrush is the last bare gradient id in the Warning category.
        /// </summary>
        public static readonly ResourceKey GradientWarningBaseBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningBaseBrush");
        
        // Warning-LightColor
        public static readonly ResourceKey WarningLightColorKey = new ComponentResourceKey(typeof(Status), "WarningLightColor");
        /// <summary>
        /// Warning Light, like Success Light, has no GradientWarningLightBrush id.
        /// </summary>
        public static readonly ResourceKey WarningLightBrushKey = new ComponentResourceKey(typeof(Status), "WarningLightBrush");
        public static readonly ResourceKey GradientWarningLightPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningLightPlainBrush");
        public static readonly ResourceKey GradientWarningLightPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningLightPlainReversedBrush");


        // Warning-SubtleColor
        public static readonly ResourceKey WarningSubtleColorKey = new ComponentResourceKey(typeof(Status), "WarningSubtleColor");
        /// <summary>
        /// Warning Subtle has four ids, matching the other Subtle groups.
        /// </summary>
        public static readonly ResourceKey WarningSubtleBrushKey = new ComponentResourceKey(typeof(Status), "WarningSubtleBrush");
        public static readonly ResourceKey GradientWarningSubtlePlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningSubtlePlainBrush");
        public static readonly ResourceKey GradientWarningSubtlePlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientWarningSubtlePlainReversedBrush");

        // Error-StrongColor
        public static readonly ResourceKey ErrorStrongColorKey = new ComponentResourceKey(typeof(Status), "ErrorStrongColor");
        /// <summary>
        /// Error completes the three categories with the same per-level layout. Every id here is a
        /// literal string, so adding a level or category means adding fields whose literals match
        /// the dictionary entries exactly.
        /// </summary>
        public static readonly ResourceKey ErrorStrongBrushKey = new ComponentResourceKey(typeof(Status), "ErrorStrongBrush");
        public static readonly ResourceKey GradientErrorStrongPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorStrongPlainBrush");
        public static readonly ResourceKey GradientErrorStrongPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorStrongPlainReversedBrush");
        public static readonly ResourceKey GradientErrorStrongBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorStrongBrush");

        // Error-MediumColor
        public static readonly ResourceKey ErrorMediumColorKey = new ComponentResourceKey(typeof(Status), "ErrorMediumColor");
        public static readonly ResourceKey ErrorMediumBrushKey = new ComponentResourceKey(typeof(Status), "ErrorMediumBrush");
        public static readonly ResourceKey GradientErrorMediumPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorMediumPlainBrush");
        public static readonly ResourceKey GradientErrorMediumPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorMediumPlainReversedBrush");
        /// <summary>
        /// Error Medium has the full five ids.
        /// </summary>
        public static readonly ResourceKey GradientErrorMediumBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorMediumBrush");
        
        // Error-BaseColor
        public static readonly ResourceKey ErrorBaseColorKey = new ComponentResourceKey(typeof(Status), "ErrorBaseColor");
        public static readonly ResourceKey ErrorBaseBrushKey = new ComponentResourceKey(typeof(Status), "ErrorBaseBrush");
        public static readonly ResourceKey GradientErrorBasePlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorBasePlainBrush");
        public static readonly ResourceKey GradientErrorBasePlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorBasePlainReversedBrush");
        /// <summary>
        /// GradientErrorBaseBrush is the last bare gradient id in the whole Status class.
        /// </summary>
        public static readonly ResourceKey GradientErrorBaseBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorBaseBrush");

        // Error-LightColor
        public static readonly ResourceKey ErrorLightColorKey = new ComponentResourceKey(typeof(Status), "ErrorLightColor");
        /// <summary>
        /// Error Light has four ids, the same as the other Light groups.
        /// </summary>
        public static readonly ResourceKey ErrorLightBrushKey = new ComponentResourceKey(typeof(Status), "ErrorLightBrush");
        public static readonly ResourceKey GradientErrorLightPlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorLightPlainBrush");
        public static readonly ResourceKey GradientErrorLightPlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorLightPlainReversedBrush");

        // Error-SubtleColor
        public static readonly ResourceKey ErrorSubtleColorKey = new ComponentResourceKey(typeof(Status), "ErrorSubtleColor");
        /// <summary>
        /// Error Subtle is the last graded group; the remaining Status keys use no level word.
        /// </summary>
        public static readonly ResourceKey ErrorSubtleBrushKey = new ComponentResourceKey(typeof(Status), "ErrorSubtleBrush");
        public static readonly ResourceKey GradientErrorSubtlePlainBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorSubtlePlainBrush");
        public static readonly ResourceKey GradientErrorSubtlePlainReversedBrushKey = new ComponentResourceKey(typeof(Status), "GradientErrorSubtlePlainReversedBrush");
        
        // OrderAccepted
        public static readonly ResourceKey OrderAcceptedColorKey = new ComponentResourceKey(typeof(Status), "OrderAcceptedColor");
        /// <summary>
        /// Each order state from here on has only a Color id and a Brush id, with no gradient
        /// variants. Each id is the state name followed by Color or Brush, for example
        /// OrderAcceptedColor and OrderAcceptedBrush.
        /// </summary>
        public static readonly ResourceKey OrderAcceptedBrushKey = new ComponentResourceKey(typeof(Status), "OrderAcceptedBrush");
        
        // OrderDBExecuted
        public static readonly ResourceKey OrderDBExecutedColorKey = new ComponentResourceKey(typeof(Status), "OrderDBExecutedColor");
        /// <summary>
        /// The id keeps the uppercase DB exactly. Ids are compared as case-sensitive strings, so
        /// OrderDbExecutedBrush would be a different key and would not find this entry.
        /// </summary>
        public static readonly ResourceKey OrderDBExecutedBrushKey = new ComponentResourceKey(typeof(Status), "OrderDBExecutedBrush");
        
        // OrderExecuted
        public static readonly ResourceKey OrderExecutedColorKey = new ComponentResourceKey(typeof(Status), "OrderExecutedColor");
        /// <summary>
        /// OrderExecuted and OrderDBExecuted are separate keys even though one id is contained in
        /// the other.
        /// </summary>
        public static readonly ResourceKey OrderExecutedBrushKey = new ComponentResourceKey(typeof(Status), "OrderExecutedBrush");
        
        // OrderExercised
        public static readonly ResourceKey OrderExercisedColorKey = new ComponentResourceKey(typeof(Status), "OrderExercisedColor");
        public static readonly ResourceKey OrderExercisedBrushKey = new ComponentResourceKey(typeof(Status), "OrderExercisedBrush");
        
        // OrderExpired
        public static readonly ResourceKey OrderExpiredColorKey = new ComponentResourceKey(typeof(Status), "OrderExpiredColor");
        public static readonly ResourceKey OrderExpiredBrushKey = new ComponentResourceKey(typeof(Status), "OrderExpiredBrush");
        
        // OrderModified
        public static readonly ResourceKey OrderModifiedColorKey = new ComponentResourceKey(typeof(Status), "OrderModifiedColor");
        public static readonly ResourceKey OrderModifiedBrushKey = new ComponentResourceKey(typeof(Status), "OrderModifiedBrush");
        
        // OrderPartial
        public static readonly ResourceKey OrderPartialColorKey = new ComponentResourceKey(typeof(Status), "OrderPartialColor");
        public static readonly ResourceKey OrderPartialBrushKey = new ComponentResourceKey(typeof(Status), "OrderPartialBrush");
        
        // OrderPending
        public static readonly ResourceKey OrderPendingColorKey = new ComponentResourceKey(typeof(Status), "OrderPendingColor");
        public static readonly ResourceKey OrderPendingBrushKey = new ComponentResourceKey(typeof(Status), "OrderPendingBrush");
        
        // OrderPendingCancel
        public static readonly ResourceKey OrderPendingCancelColorKey = new ComponentResourceKey(typeof(Status), "OrderPendingCancelColor");
        /// <summary>
        /// OrderPendingCancel shares the OrderPending prefix, but ids are compared as whole
        /// strings, so neither state ever resolves to the other's entry.
        /// </summary>
        public static readonly ResourceKey OrderPendingCancelBrushKey = new ComponentResourceKey(typeof(Status), "OrderPendingCancelBrush");
        
        // OrderRejected
        public static readonly ResourceKey OrderRejectedColorKey = new ComponentResourceKey(typeof(Status), "OrderRejectedColor");
        public static readonly ResourceKey OrderRejectedBrushKey = new ComponentResourceKey(typeof(Status), "OrderRejectedBrush");

        // OrderRoll
        public static readonly ResourceKey OrderRollColorKey = new ComponentResourceKey(typeof(Status), "OrderRollColor");
        /// <summary>
        /// OrderRoll follows the same two-id pattern as every other order state.
        /// </summary>
        public static readonly ResourceKey OrderRollBrushKey = new ComponentResourceKey(typeof(Status), "OrderRollBrush");
        
        // OrderUnwound
        public static readonly ResourceKey OrderUnwoundColorKey = new ComponentResourceKey(typeof(Status), "OrderUnwoundColor");
        public static readonly ResourceKey OrderUnwoundBrushKey = new ComponentResourceKey(typeof(Status), "OrderUnwoundBrush");
        
        // OrderLocked
        public static readonly ResourceKey OrderLockedColorKey = new ComponentResourceKey(typeof(Status), "OrderLockedColor");
        /// <summary>
        /// OrderLocked is the last of the thirteen order states, each with exactly two keys.
        /// </summary>
        public static readonly ResourceKey OrderLockedBrushKey = new ComponentResourceKey(typeof(Status), "OrderLockedBrush");
    }
    
    /// <summary>
    /// Holds stroke keys under its own owner type. Contrast, Basic and Accent each have Strong,
    /// Medium, Base, Light and Subtle levels with one Color id and one Brush id apiece, followed by
    /// three status ids that have no level. No gradient ids appear in this class.
    /// </summary>
    internal static class Stroke
    {
        //ContrastStrongColor
        public static readonly ResourceKey ContrastStrongColorKey = new ComponentResourceKey(typeof(Stroke), "ContrastStrongColor");
        /// <summary>
        /// Like every pair in this class, the Color and Brush ids are separate keys built with
        /// typeof(Stroke).
        /// </summary>
        public static readonly ResourceKey ContrastStrongBrushKey = new ComponentResourceKey(typeof(Stroke), "ContrastStrongBrush");

        //ContrastMediumColor
        public static readonly ResourceKey ContrastMediumColorKey = new ComponentResourceKey(typeof(Stroke), "ContrastMediumColor");
        public static readonly ResourceKey ContrastMediumBrushKey = new ComponentResourceKey(typeof(Stroke), "ContrastMediumBrush");

        //ContrastBaseColor
        public static readonly ResourceKey ContrastBaseColorKey = new ComponentResourceKey(typeof(Stroke), "ContrastBaseColor");
        public static readonly ResourceKey ContrastBaseBrushKey = new ComponentResourceKey(typeof(Stroke), "ContrastBaseBrush");

        //ContrastLightColor
        public static readonly ResourceKey ContrastLightColorKey = new ComponentResourceKey(typeof(Stroke), "ContrastLightColor");
        /// <summary>
        /// The Light and Subtle levels here have the same two keys as Strong; unlike Status, Stroke
        /// does not drop any ids at the lower levels.
        /// </summary>
        public static readonly ResourceKey ContrastLightBrushKey = new ComponentResourceKey(typeof(Stroke), "ContrastLightBrush");

        //ContrastSubtleColor
        public static readonly ResourceKey ContrastSubtleColorKey = new ComponentResourceKey(typeof(Stroke), "ContrastSubtleColor");
        public static readonly ResourceKey ContrastSubtleBrushKey = new ComponentResourceKey(typeof(Stroke), "ContrastSubtleBrush");

        //BasicStrongColor
        public static readonly ResourceKey BasicStrongColorKey = new ComponentResourceKey(typeof(Stroke), "BasicStrongColor");
        /// <summary>
        /// Basic uses the same five level words as Contrast; only the leading word of the id
        /// differs.
        /// </summary>
        public static readonly ResourceKey BasicStrongBrushKey = new ComponentResourceKey(typeof(Stroke), "BasicStrongBrush");

        //BasicMediumColor
        public static readonly ResourceKey BasicMediumColorKey = new ComponentResourceKey(typeof(Stroke), "BasicMediumColor");
        public static readonly ResourceKey BasicMediumBrushKey = new ComponentResourceKey(typeof(Stroke), "BasicMediumBrush");

        //BasicBaseColor
        public static readonly ResourceKey BasicBaseColorKey = new ComponentResourceKey(typeof(Stroke), "BasicBaseColor");
        public static readonly ResourceKey BasicBaseBrushKey = new ComponentResourceKey(typeof(Stroke), "BasicBaseBrush");

        //BasicLightColor
        public static readonly ResourceKey BasicLightColorKey = new ComponentResourceKey(typeof(Stroke), "BasicLightColor");
        public static readonly ResourceKey BasicLightBrushKey = new ComponentResourceKey(typeof(Stroke), "BasicLightBrush");

        //BasicSubtleColor
        public static readonly ResourceKey BasicSubtleColorKey = new ComponentResourceKey(typeof(Stroke), "BasicSubtleColor");
        /// <summary>
        /// Basic Subtle ends the second level series.
        /// </summary>
        public static readonly ResourceKey BasicSubtleBrushKey = new ComponentResourceKey(typeof(Stroke), "BasicSubtleBrush");

        //AccentStrongColor
        public static readonly ResourceKey AccentStrongColorKey = new ComponentResourceKey(typeof(Stroke), "AccentStrongColor");
        /// <summary>
        /// Accent repeats the five-level layout a third time.
        /// </summary>
        public static readonly ResourceKey AccentStrongBrushKey = new ComponentResourceKey(typeof(Stroke), "AccentStrongBrush");

        //AccentMediumColor
        public static readonly ResourceKey AccentMediumColorKey = new ComponentResourceKey(typeof(Stroke), "AccentMediumColor");
        public static readonly ResourceKey AccentMediumBrushKey = new ComponentResourceKey(typeof(Stroke), "AccentMediumBrush");

        //AccentBaseColor
        public static readonly ResourceKey AccentBaseColorKey = new ComponentResourceKey(typeof(Stroke), "AccentBaseColor");
        public static readonly ResourceKey AccentBaseBrushKey = new ComponentResourceKey(typeof(Stroke), "AccentBaseBrush");

        //AccentLightColor
        public static readonly ResourceKey AccentLightColorKey = new ComponentResourceKey(typeof(Stroke), "AccentLightColor");
        public static readonly ResourceKey AccentLightBrushKey = new ComponentResourceKey(typeof(Stroke), "AccentLightBrush");

        //AccentSubtleColor
        public static readonly ResourceKey AccentSubtleColorKey = new ComponentResourceKey(typeof(Stroke), "AccentSubtleColor");
        /// <summary>
        /// Accent Subtle is the last graded stroke key; what follows is keyed by status category
        /// only.
        /// </summary>
        public static readonly ResourceKey AccentSubtleBrushKey = new ComponentResourceKey(typeof(Stroke), "AccentSubtleBrush");

        //StatusSuccessColor
        public static readonly ResourceKey StatusSuccessColorKey = new ComponentResourceKey(typeof(Stroke), "StatusSuccessColor");
        /// <summary>
        /// StatusSuccess here is keyed by typeof(Stroke) and the id StatusSuccessColor. It is
        /// therefore unrelated to Status.SuccessStrongColorKey or any other Status key, and the two
        /// lookups are resolved separately.
        /// </summary>
        public static readonly ResourceKey StatusSuccessBrushKey = new ComponentResourceKey(typeof(Stroke), "StatusSuccessBrush");

        //StatusErrorColor
        public static readonly ResourceKey StatusErrorColorKey = new ComponentResourceKey(typeof(Stroke), "StatusErrorColor");
        /// <summary>
        /// There is one stroke id pair per status category rather than one per level, so
        /// StatusError has no Strong or Light variant.
        /// </summary>
        public static readonly ResourceKey StatusErrorBrushKey = new ComponentResourceKey(typeof(Stroke), "StatusErrorBrush");

        //StatusWarningColor
        public static readonly ResourceKey StatusWarningColorKey = new ComponentResourceKey(typeof(Stroke), "StatusWarningColor");
        /// <summary>
        /// StatusWarning completes the three status stroke pairs.
        /// </summary>
        public static readonly ResourceKey StatusWarningBrushKey = new ComponentResourceKey(typeof(Stroke), "StatusWarningBrush");
    }
}
