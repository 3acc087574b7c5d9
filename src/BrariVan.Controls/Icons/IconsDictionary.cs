/*
 * Declares a family of sealed WPF icon controls. Each one derives from ShapeIcon, and its only
 * setting is the key WPF uses to find its default style: one member of
 * StyleDictionaries.CommonIcons. The shape, size and colours of each icon therefore come from
 * whatever resource is registered under that key, not from these classes. A type's static
 * constructor runs once, before its first instance is built, so the override is already in place
 * for every instance. Each size or variant has its own type and its own key, so choosing a variant
 * in markup or code means choosing a different class.
 */
using System.Windows;

namespace BrariVan.Controls.Icons
{
	/// <summary>
	/// Like every class in this file, it adds no members beyond the style key override. Anything it
	/// draws or binds comes from ShapeIcon and from the style stored under its key.
	/// </summary>
	public sealed class ActionSettingsSmall : ShapeIcon
	{
		/// <summary>
		/// The type initializer is where the override has to go. OverrideMetadata can be called
		/// only once per type for a given property. If it were in the instance constructor, it
		/// would throw as soon as a second instance was created.
		/// </summary>
		static ActionSettingsSmall()
		{
			// The single-object FrameworkPropertyMetadata constructor makes the key the default
			// value of DefaultStyleKey for this type only. ShapeIcon and the sibling icon types
			// keep their own defaults.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionSettingsSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionSettingsSmallIconKey));
		}

		/// <summary>
		/// This explicit public parameterless constructor lets the XAML parser create the element.
		/// All of the setup happens in the type initializer above.
		/// </summary>
		public ActionSettingsSmall()
		{
		}
	}

	/// <summary>
	/// The class is sealed, so no subclass can override the key again. An instance can still be
	/// restyled through a Style set on it, because that Style's setters take precedence over the
	/// default style found through this key.
	/// </summary>
	public sealed class ActionStar : ShapeIcon
	{
		static ActionStar()
		{
			// The key is read from StyleDictionaries.CommonIcons while the type initializes. If
			// reading that member throws, the error surfaces as a TypeInitializationException the
			// first time ActionStar is used.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionStar),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionStarIconKey));
		}

		public ActionStar()
		{
		}
	}

	/// <summary>
	/// ActionStarSmall and ActionStar share no code. A change to one class, or to one key, does not
	/// reach the other.
	/// </summary>
	public sealed class ActionStarSmall : ShapeIcon
	{
		static ActionStarSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionStarSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionStarSmallIconKey));
		}

		public ActionStarSmall()
		{
		}
	}

	public sealed class ActionTime : ShapeIcon
	{
		/// <summary>
		/// To add an icon, copy a class and change both the typeof argument and the key. If a
		/// copied typeof is left pointing at an existing class, the new initializer overrides that
		/// class's metadata a second time and throws when it runs.
		/// </summary>
		static ActionTime()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionTime),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionTimeIconKey));
		}

		public ActionTime()
		{
		}
	}

	/// <summary>
	/// Type initializers run lazily. An icon type that the program never uses never evaluates its
	/// key, so a broken key shows up only when that icon is first created.
	/// </summary>
	public sealed class ActionTimeSmall : ShapeIcon
	{
		static ActionTimeSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionTimeSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionTimeSmallIconKey));
		}

		public ActionTimeSmall()
		{
		}
	}

	/// <summary>
	/// Markup refers to this icon by class name, while the style is found through a separately
	/// named key member. Renaming the class does not rename ActionTOSIconKey, and renaming the key
	/// does not rename the class.
	/// </summary>
	public sealed class ActionTOS : ShapeIcon
	{
		static ActionTOS()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionTOS),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionTOSIconKey));
		}

		public ActionTOS()
		{
		}
	}

	public sealed class ActionTOSSmall : ShapeIcon
	{
		static ActionTOSSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionTOSSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionTOSSmallIconKey));
		}

		public ActionTOSSmall()
		{
		}
	}

	/// <summary>
	/// The CLR runs this initializer at most once per type, even when two threads use the type for
	/// the first time at the same moment.
	/// </summary>
	public sealed class ActionTrash : ShapeIcon
	{
		static ActionTrash()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionTrash),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionTrashIconKey));
		}

		public ActionTrash()
		{
		}
	}

	public sealed class ActionTrashSmall : ShapeIcon
	{
		static ActionTrashSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionTrashSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionTrashSmallIconKey));
		}

		public ActionTrashSmall()
		{
		}
	}

	/// <summary>
	/// Calling new ActionUndo() in code triggers the same one-time initializer as creating it from
	/// XAML. Both paths end up with the same default style key.
	/// </summary>
	public sealed class ActionUndo : ShapeIcon
	{
		static ActionUndo()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUndo),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionUndoIconKey));
		}

		public ActionUndo()
		{
		}
	}

	public sealed class ActionUndoSmall : ShapeIcon
	{
		static ActionUndoSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUndoSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionUndoSmallIconKey));
		}

		public ActionUndoSmall()
		{
		}
	}

	/// <summary>
	/// ActionUpload begins six related types: plain, Document and Selected, each with a Small form.
	/// Each has its own key, and these classes define no property that switches between those keys.
	/// Showing a different variant therefore means replacing the element.
	/// </summary>
	public sealed class ActionUpload : ShapeIcon
	{
		static ActionUpload()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUpload),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionUploadIconKey));
		}

		public ActionUpload()
		{
		}
	}

	public sealed class ActionUploadSmall : ShapeIcon
	{
		static ActionUploadSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUploadSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionUploadSmallIconKey));
		}

		public ActionUploadSmall()
		{
		}
	}

	public sealed class ActionUploadDocument : ShapeIcon
	{
		static ActionUploadDocument()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUploadDocument),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionUploadDocumentIconKey));
		}

		public ActionUploadDocument()
		{
		}
	}

	public sealed class ActionUploadDocumentSmall : ShapeIcon
	{
		static ActionUploadDocumentSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUploadDocumentSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionUploadDocumentSmallIconKey));
		}

		public ActionUploadDocumentSmall()
		{
		}
	}

	public sealed class ActionUploadSelected : ShapeIcon
	{
		static ActionUploadSelected()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUploadSelected),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionUploadSelectedIconKey));
		}

		public ActionUploadSelected()
		{
		}
	}

	public sealed class ActionUploadSelectedSmall : ShapeIcon
	{
		static ActionUploadSelectedSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionUploadSelectedSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionUploadSelectedSmallIconKey));
		}

		public ActionUploadSelectedSmall()
		{
		}
	}

	/// <summary>
	/// Only DefaultStyleKey is overridden here. Every other dependency property keeps whatever
	/// default ShapeIcon gives it.
	/// </summary>
	public sealed class ActionView : ShapeIcon
	{
		static ActionView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionView),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionViewIconKey));
		}

		public ActionView()
		{
		}
	}

	public sealed class ActionViewSmall : ShapeIcon
	{
		static ActionViewSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionViewSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionViewSmallIconKey));
		}

		public ActionViewSmall()
		{
		}
	}

	public sealed class ActionWarningCircle : ShapeIcon
	{
		static ActionWarningCircle()
		{
			// An implicit style keyed by this type, if one is in resource scope, also outranks the
			// default style found through ActionWarningCircleIconKey. Local resources can
			// therefore restyle the icon without touching this key.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWarningCircle),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionWarningCircleIconKey));
		}

		public ActionWarningCircle()
		{
		}
	}

	public sealed class ActionWarningCircleSmall : ShapeIcon
	{
		static ActionWarningCircleSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWarningCircleSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionWarningCircleSmallIconKey));
		}

		public ActionWarningCircleSmall()
		{
		}
	}

	public sealed class ActionWarningTriangle : ShapeIcon
	{
		static ActionWarningTriangle()
		{
			// The triangle and circle warning icons are unrelated types that both derive directly
			// from ShapeIcon. Neither picks up the other's key or style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWarningTriangle),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionWarningTriangleIconKey));
		}

		public ActionWarningTriangle()
		{
		}
	}

	public sealed class ActionWarningTriangleSmall : ShapeIcon
	{
		static ActionWarningTriangleSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWarningTriangleSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionWarningTriangleSmallIconKey));
		}

		public ActionWarningTriangleSmall()
		{
		}
	}

	public sealed class ActionWeightEqual : ShapeIcon
	{
		static ActionWeightEqual()
		{
			// Each of the four weight types (Equal and NotEqual, each with a Small form) passes
			// its own key. None inherits from another, because all four derive directly from
			// ShapeIcon.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWeightEqual),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionWeightEqualIconKey));
		}

		public ActionWeightEqual()
		{
		}
	}

	public sealed class ActionWeightEqualSmall : ShapeIcon
	{
		static ActionWeightEqualSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWeightEqualSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionWeightEqualSmallIconKey));
		}

		public ActionWeightEqualSmall()
		{
		}
	}

	public sealed class ActionWeightNotEqual : ShapeIcon
	{
		static ActionWeightNotEqual()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWeightNotEqual),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionWeightNotEqualIconKey));
		}

		public ActionWeightNotEqual()
		{
		}
	}

	public sealed class ActionWeightNotEqualSmall : ShapeIcon
	{
		static ActionWeightNotEqualSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionWeightNotEqualSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionWeightNotEqualSmallIconKey));
		}

		public ActionWeightNotEqualSmall()
		{
		}
	}

	public sealed class ActionZoomIn : ShapeIcon
	{
		static ActionZoomIn()
		{
			// The zoom icons follow the same pattern. The in and out directions are fixed by the
			// type, and no property on the class can change them.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionZoomIn),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionZoomInIconKey));
		}

		public ActionZoomIn()
		{
		}
	}

	public sealed class ActionZoomInSmall : ShapeIcon
	{
		static ActionZoomInSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionZoomInSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionZoomInSmallIconKey));
		}

		public ActionZoomInSmall()
		{
		}
	}

	public sealed class ActionZoomOut : ShapeIcon
	{
		static ActionZoomOut()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionZoomOut),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionZoomOutIconKey));
		}

		public ActionZoomOut()
		{
		}
	}

	public sealed class ActionZoomOutSmall : ShapeIcon
	{
		static ActionZoomOutSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionZoomOutSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionZoomOutSmallIconKey));
		}

		public ActionZoomOutSmall()
		{
		}
	}

	/// <summary>
	/// ActionMoonSmall is declared before ActionMoon. Declaration order in the file has no effect,
	/// because each type initializes on its own at first use.
	/// </summary>
	public sealed class ActionMoonSmall : ShapeIcon
	{
		static ActionMoonSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionMoonSmall),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionMoonSmallIconKey));
		}

		public ActionMoonSmall()
		{
		}
	}

	public sealed class ActionMoon : ShapeIcon
	{
		static ActionMoon()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionMoon),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionMoonIconKey));
		}

		public ActionMoon()
		{
		}
	}

	/// <summary>
	/// The Addon arrow types follow the same pattern as the Action types: a sealed ShapeIcon
	/// subclass whose only setting is the default style key.
	/// </summary>
	public sealed class AddonArrowRightSmall : ShapeIcon
	{
		static AddonArrowRightSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowRightSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonArrowRightSmallIconKey));
		}

		public AddonArrowRightSmall()
		{
		}
	}

	public sealed class AddonArrowLeftSmall : ShapeIcon
	{
		static AddonArrowLeftSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowLeftSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonArrowLeftSmallIconKey));
		}

		public AddonArrowLeftSmall()
		{
		}
	}

	public sealed class AddonArrowDownSmall : ShapeIcon
	{
		static AddonArrowDownSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowDownSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonArrowDownSmallIconKey));
		}

		public AddonArrowDownSmall()
		{
		}
	}

	public sealed class AddonArrowUpSmall : ShapeIcon
	{
		static AddonArrowUpSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowUpSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonArrowUpSmallIconKey));
		}

		public AddonArrowUpSmall()
		{
		}
	}

	/// <summary>
	/// The large arrows start here, after their Small counterparts. Each large arrow points at a
	/// key without the Small suffix.
	/// </summary>
	public sealed class AddonArrowRight : ShapeIcon
	{
		static AddonArrowRight()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowRight),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonArrowRightIconKey));
		}

		public AddonArrowRight()
		{
		}
	}

	public sealed class AddonArrowLeft : ShapeIcon
	{
		static AddonArrowLeft()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowLeft),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonArrowLeftIconKey));
		}

		public AddonArrowLeft()
		{
		}
	}

	public sealed class AddonArrowDown : ShapeIcon
	{
		static AddonArrowDown()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowDown),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonArrowDownIconKey));
		}

		public AddonArrowDown()
		{
		}
	}

	public sealed class AddonArrowUp : ShapeIcon
	{
		static AddonArrowUp()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonArrowUp),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonArrowUpIconKey));
		}

		public AddonArrowUp()
		{
		}
	}

	/// <summary>
	/// Each caret direction is its own type with its own key. Direction comes from the style
	/// registered under that key, not from any rotation applied in this class.
	/// </summary>
	public sealed class AddonCaretDown : ShapeIcon
	{
		static AddonCaretDown()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretDown),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretDownIconKey));
		}

		public AddonCaretDown()
		{
		}
	}

	public sealed class AddonCaretLeft : ShapeIcon
	{
		static AddonCaretLeft()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretLeft),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretLeftIconKey));
		}

		public AddonCaretLeft()
		{
		}
	}

	public sealed class AddonCaretRight : ShapeIcon
	{
		static AddonCaretRight()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretRight),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretRightIconKey));
		}

		public AddonCaretRight()
		{
		}
	}

	public sealed class AddonCaretUp : ShapeIcon
	{
		static AddonCaretUp()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretUp),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretUpIconKey));
		}

		public AddonCaretUp()
		{
		}
	}

	/// <summary>
	/// This file declares AddonChevron only for left and right. The four-direction set is the
	/// AddonSingleChevron group further down.
	/// </summary>
	public sealed class AddonChevronLeft : ShapeIcon
	{
		static AddonChevronLeft()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonChevronLeft),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonChevronLeftIconKey));
		}

		public AddonChevronLeft()
		{
		}
	}

	public sealed class AddonChevronRight : ShapeIcon
	{
		static AddonChevronRight()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonChevronRight),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonChevronRightIconKey));
		}

		public AddonChevronRight()
		{
		}
	}

	/// <summary>
	/// The collapse and expand icons each come as a plain type and a Box type. That makes four
	/// independent keys, with no shared base other than ShapeIcon.
	/// </summary>
	public sealed class AddonCollapse : ShapeIcon
	{
		static AddonCollapse()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCollapse),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCollapseIconKey));
		}

		public AddonCollapse()
		{
		}
	}

	public sealed class AddonCollapseBox : ShapeIcon
	{
		static AddonCollapseBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCollapseBox),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCollapseBoxIconKey));
		}

		public AddonCollapseBox()
		{
		}
	}

	public sealed class AddonExpand : ShapeIcon
	{
		static AddonExpand()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonExpand),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonExpandIconKey));
		}

		public AddonExpand()
		{
		}
	}

	public sealed class AddonExpandBox : ShapeIcon
	{
		static AddonExpandBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonExpandBox),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonExpandBoxIconKey));
		}

		public AddonExpandBox()
		{
		}
	}

	/// <summary>
	/// Each of the four AddonSingleChevron types forwards its own key, and each key's name matches
	/// its class name exactly.
	/// </summary>
	public sealed class AddonSingleChevronDown : ShapeIcon
	{
		static AddonSingleChevronDown()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonSingleChevronDown),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonSingleChevronDownIconKey));
		}

		public AddonSingleChevronDown()
		{
		}
	}

	public sealed class AddonSingleChevronLeft : ShapeIcon
	{
		static AddonSingleChevronLeft()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonSingleChevronLeft),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonSingleChevronLeftIconKey));
		}

		public AddonSingleChevronLeft()
		{
		}
	}

	public sealed class AddonSingleChevronRight : ShapeIcon
	{
		static AddonSingleChevronRight()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonSingleChevronRight),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonSingleChevronRightIconKey));
		}

		public AddonSingleChevronRight()
		{
		}
	}

	public sealed class AddonSingleChevronUp : ShapeIcon
	{
		static AddonSingleChevronUp()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonSingleChevronUp),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.AddonSingleChevronUpIconKey));
		}

		public AddonSingleChevronUp()
		{
		}
	}

	/// <summary>
	/// In these names, Small sits before the direction (AddonCaretSmallDown), unlike the
	/// ActionXSmall classes. Each key member follows its class's spelling, so a search for a key
	/// should use the class name as written.
	/// </summary>
	public sealed class AddonCaretSmallDown : ShapeIcon
	{
		static AddonCaretSmallDown()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretSmallDown),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretSmallDownIconKey));
		}

		public AddonCaretSmallDown()
		{
		}
	}

	public sealed class AddonCaretSmallLeft : ShapeIcon
	{
		static AddonCaretSmallLeft()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretSmallLeft),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretSmallLeftIconKey));
		}

		public AddonCaretSmallLeft()
		{
		}
	}

	public sealed class AddonCaretSmallRight : ShapeIcon
	{
		static AddonCaretSmallRight()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretSmallRight),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretSmallRightIconKey));
		}

		public AddonCaretSmallRight()
		{
		}
	}

	public sealed class AddonCaretSmallUp : ShapeIcon
	{
		static AddonCaretSmallUp()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(AddonCaretSmallUp),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.AddonCaretSmallUpIconKey));
		}

		public AddonCaretSmallUp()
		{
		}
	}

	/// <summary>
	/// The Outline variants are separate types from the filled ones, so changing an icon from
	/// filled to outline means changing the element type in markup.
	/// </summary>
	public sealed class ActionStarOutline : ShapeIcon
	{
		static ActionStarOutline()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionStarOutline),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionStarOutlineIconKey));
		}

		public ActionStarOutline()
		{
		}
	}

	public sealed class ActionStarOutlineSmall : ShapeIcon
	{
		static ActionStarOutlineSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionStarOutlineSmall),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionStarOutlineSmallIconKey));
		}

		public ActionStarOutlineSmall()
		{
		}
	}

	public sealed class ActionCogOutline : ShapeIcon
	{
		static ActionCogOutline()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionCogOutline),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionCogOutlineIconKey));
		}

		public ActionCogOutline()
		{
		}
	}

	/// <summary>
	/// The context help and info icons each exist only as an Outline type in this file. Each points
	/// at its own key.
	/// </summary>
	public sealed class ActionContextHelpOutline : ShapeIcon
	{
		static ActionContextHelpOutline()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionContextHelpOutline),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionContextHelpOutlineIconKey));
		}

		public ActionContextHelpOutline()
		{
		}
	}

	public sealed class ActionContextInfoOutline : ShapeIcon
	{
		static ActionContextInfoOutline()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionContextInfoOutline),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionContextInfoOutlineIconKey));
		}

		public ActionContextInfoOutline()
		{
		}
	}

	/// <summary>
	/// ActionBell comes as three types: plain, Outline and Small. Each one names its own key in
	/// CommonIcons.
	/// </summary>
	public sealed class ActionBell : ShapeIcon
	{
		static ActionBell()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionBell),
				new FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionBellIconKey));
		}

		public ActionBell()
		{
		}
	}

	public sealed class ActionBellOutline : ShapeIcon
	{
		static ActionBellOutline()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionBellOutline),
				new
					FrameworkPropertyMetadata(
						StyleDictionaries.CommonIcons.ActionBellOutlineIconKey));
		}

		public ActionBellOutline()
		{
		}
	}

	/// <summary>
	/// This is the last icon type in the file. Its initializer follows the same rule as all the
	/// others: one override per type, run once, before the first instance.
	/// </summary>
	public sealed class ActionBellSmall : ShapeIcon
	{
		static ActionBellSmall()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionBellSmall),
				new
					FrameworkPropertyMetadata(StyleDictionaries.CommonIcons.ActionBellSmallIconKey));
		}

		public ActionBellSmall()
		{
		}
	}
}
