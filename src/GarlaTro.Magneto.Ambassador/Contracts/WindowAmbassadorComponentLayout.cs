using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Contains the <see cref="WindowLayout"/> of the type of window this ambassador instance
	/// 	opens within MissionControl.
	/// 	This class is used only by Magneto during loading of a bundle's prior state for the
	/// 	application prior to signalling the ambassador through <see cref="IAmbassadorController"/>
	/// 	which window state to restore as described by this class.
	/// </summary>
	[Serializable]
	[DataContract(Name = "WindowAmbassadorComponentLayout")]
	public sealed class WindowAmbassadorComponentLayout : BaseAmbassadorComponentLayout
	{
		/// <summary>
		/// 	<see cref="WindowLayout"/> containing specific layout information, such as
		/// 	initial size, maximized state, etc.
		/// 	this information is used on Magneto during
		/// 	before triggering a launch of this ambassador.
		/// </summary>
		[DataMember(Name = "Window", IsRequired = true)]
		private readonly WindowLayout _window;

		/// <summary>
		/// 	Instantiates a new default <see cref="WindowAmbassadorComponentLayout"/> type.
		/// </summary>
		/// <exception cref="ArgumentNullException">
		/// 	When <paramref name="window"/> is null.
		/// </exception>
		public WindowAmbassadorComponentLayout(
			UiKey componentKey,
			UiKey regionKey,
			UiKey factoryKey,
			string componentLayout,
			WindowLayout window,
			UiKey correlationId)
			: base(componentKey, regionKey, factoryKey, componentLayout, correlationId)
		{
			// Window is a required data member, so a null value would also produce a layout that
			// cannot be serialized back.
			Guard.ArgumentIsNotNull(window, nameof(window));

			_window = window;
		}

		/// <summary>
		/// 	Gets the window layout.
		/// </summary>
		public WindowLayout Window { get { return _window; } }
		
		/// <summary>
		/// 	Accept visitors.
		/// </summary>
		public override void Accept(IAmbassadorComponentLayoutVisitor visitor)
		{
			// Double dispatch picks the Visit overload for the window type, so visitors can tell
			// it apart from the default layout.
			Guard.ArgumentIsNotNull(visitor, nameof(visitor));

			visitor.Visit(this);
		}

		/// <summary>
		/// 	Creates a new copy with the updated component layout.
		/// </summary>
		public override BaseAmbassadorComponentLayout Create(string componentLayout)
		{
			// Each Create returns a new instance and leaves this one unchanged; only the named
			// value differs from the source.
			Guard.ArgumentIsNotNull(componentLayout, nameof(componentLayout));

			return new WindowAmbassadorComponentLayout(
				ComponentKey,
				RegionKey,
				FactoryKey,
				componentLayout,
				Window,
				CorrelationId);
		}

		/// <summary>
		/// 	Creates a new copy with the updated window value.
		/// </summary>
		public WindowAmbassadorComponentLayout Create(WindowLayout window)
		{
			// Routed through the public constructor, so the same null check applies to every copy.
			Guard.ArgumentIsNotNull(window, nameof(window));

			return new WindowAmbassadorComponentLayout(
				ComponentKey,
				RegionKey,
				FactoryKey,
				ComponentLayout,
				window,
				CorrelationId);
		}

		/// <summary>
		/// 	Creates a new copy with the updated correlation id.
		/// </summary>
		public WindowAmbassadorComponentLayout Create(UiKey correlationId)
		{
			// The correlation id is passed on without a check, as the constructor does not check
			// it either.
			return new WindowAmbassadorComponentLayout(
				ComponentKey,
				RegionKey,
				FactoryKey,
				ComponentLayout,
				Window,
				correlationId);
		}
	}
}
