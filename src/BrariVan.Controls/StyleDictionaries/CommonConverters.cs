/*
 * Keys for converter resources, so XAML can refer to one shared resource by key instead of
 * declaring its own. Each field pairs typeof(CommonConverters) with an id string, and matching is
 * on that exact string, whose casing and wording differ from the field name in several fields.
 * BoolToCollapsedVisibilityConverterKey is the one alias, reusing VisibilityConverterKey.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries {
    public static class CommonConverters {
        /// <summary>
        /// A XAML lookup with TypeInTargetAssembly CommonConverters and ResourceId
        /// ValidationConverter equals this field and finds the same entry; the same id under
        /// another type would not.
        /// </summary>
        public static readonly ResourceKey ValidationConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "ValidationConverter");

        public static readonly ResourceKey WidthAndHeightToRectConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "WidthAndHeightToRectConverter");

        public static readonly ResourceKey InnerShadowThicknessToMarginConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "InnerShadowThicknessToMarginConverter");

        public static readonly ResourceKey IsNullConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "IsNullConverter");

        /// <summary>
        /// The id is IsNotNullConverterKey, with a Key suffix the neighbouring IsNullConverter id
        /// lacks, so the resource entry must be declared with that suffix.
        /// </summary>
        public static readonly ResourceKey IsNotNullConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "IsNotNullConverterKey");

        /// <summary>
        /// This id and the next two start with a lowercase letter; ids are compared as
        /// case-sensitive strings, so entries must use compositeDate, visibilityConverter and
        /// zoomLevelToTextFormattingModeConverter exactly.
        /// </summary>
        public static readonly ResourceKey CompositeDateKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "compositeDate");

        /// <summary>
        /// Also reached through BoolToCollapsedVisibilityConverterKey below, so changing this id
        /// moves both names to a different entry.
        /// </summary>
        public static readonly ResourceKey VisibilityConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "visibilityConverter");

        public static readonly ResourceKey ZoomLevelToTextFormattingModeConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "zoomLevelToTextFormattingModeConverter");

        public static readonly ResourceKey WidthToLeftMarginConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "WidthToLeftMarginConverter");

        public static readonly ResourceKey AllDatesEqualMultiConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "AllDatesEqualMultiConverter");

        public static readonly ResourceKey DateIsInRangeMultiConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "DateIsInRangeMultiConverter");

        /// <summary>
        /// IsNullToVisibilityConverterKey and its inverted counterpart below are separate keys with
        /// separate ids.
        /// </summary>
        public static readonly ResourceKey IsNullToVisibilityConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "IsNullToVisibilityConverter");

        public static readonly ResourceKey InvertedIsNullToVisibilityConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "InvertedIsNullToVisibilityConverter");

        public static readonly ResourceKey DateToCalendarDateRangeConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "DateToCalendarDateRangeConverter");

        public static readonly ResourceKey BoolToHiddenVisibilityConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "BoolToHiddenVisibilityConverter");

        /// <summary>
        /// Copies the reference from VisibilityConverterKey instead of building a key with its own
        /// id, so no entry named BoolToCollapsedVisibilityConverter is looked up; it must stay
        /// below that field because static initializers run in declaration order and an earlier
        /// read would see null.
        /// </summary>
        public static readonly ResourceKey BoolToCollapsedVisibilityConverterKey = VisibilityConverterKey;

        public static readonly ResourceKey BoolInvertedToHiddenVisibilityConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "BoolInvertedToHiddenVisibilityConverter");

        /// <summary>
        /// This id ends in Key while the hidden-visibility counterpart above does not; lookups
        /// match on the full string.
        /// </summary>
        public static readonly ResourceKey BoolInvertedToCollapsedVisibilityConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "BoolInvertedToCollapsedVisibilityConverterKey");

        public static readonly ResourceKey ItemPositionConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "ItemPositionConverter");


        public static readonly ResourceKey CalendarDayStyleFromResourceNameConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "CalendarDayStyleFromResourceNameConverter");

        public static readonly ResourceKey NotConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "NotConverter");

        /// <summary>
        /// Matching uses the id as written here, IsNotNullAndNotEmptyConvereter, not the field
        /// name, so the resource entry must carry this exact spelling.
        /// </summary>
        public static readonly ResourceKey IsNotNullAndNotEmptyConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "IsNotNullAndNotEmptyConvereter");

        public static readonly ResourceKey TextUpperCaseConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "TextUpperCaseConverter");

        public static readonly ResourceKey TextLowerCaseConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "TextLowerCaseConverter");

        public static readonly ResourceKey TextTrimmingConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "TextTrimmingConverter");

        public static readonly ResourceKey TypeConverterToValueConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "TypeConverterToValueConverter");

        public static readonly ResourceKey SpeechBubblePlacementConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "SpeechBubblePlacementConverter");

        public static readonly ResourceKey IsLastIndexConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "IsLastIndexConverter");
   
        public static readonly ResourceKey DateTimeToStringConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "DateTimeToStringConverter");

        public static readonly ResourceKey ColorAlphaChannelConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "ColorAlphaChannelConverter");

        public static readonly ResourceKey BorderClipConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "BorderClipConverter");
        
        public static readonly ResourceKey CornerRadiusConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "CornerRadiusConverter");

        public static readonly ResourceKey RoundedRectClipConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "RoundedRectClipConverter");

        /// <summary>
        /// This id and the inverted one below both keep the Key suffix of their field names; the
        /// inverted key is a separate entry, not derived from this one.
        /// </summary>
        public static readonly ResourceKey EmptyStringToHiddenConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "EmptyStringToHiddenConverterKey");

        public static readonly ResourceKey EmptyStringToHiddenInvertedConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "EmptyStringToHiddenInvertedConverterKey");

        /// <summary>
        /// The id ends in a lowercase key, NullToDoNothingConverterkey; because ids compare
        /// case-sensitively, an entry declared with an uppercase K would not match.
        /// </summary>
        public static readonly ResourceKey NullToDoNothingConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "NullToDoNothingConverterkey");

        /// <summary>
        /// The id keeps the Key suffix, so the entry must be declared as
        /// TabStatusColorToBrushConverterKey.
        /// </summary>
        public static readonly ResourceKey TabStatusColorToBrushConverterKey = new ComponentResourceKey (
            typeof (CommonConverters),
            "TabStatusColorToBrushConverterKey");






    }
}
