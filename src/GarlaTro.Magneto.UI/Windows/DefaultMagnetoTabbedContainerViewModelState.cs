/*
 * Serializable wrappers around docking area state, one per state version; each holds a single
 * read-only docking area state given to its constructor.
 */
using System.Runtime.Serialization;
using GarlaTro.UI.Contracts.StateSerialization;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace GarlaTro.Magneto.UI.Windows
{
    [DataContract(Name = "DefaultMagnetoTabbedContainerViewModelState")]
    [StateKeyTypeRedirect("GarlaTro.Magneto.UI.Windows.DefaultMagnetoTabbedContainerViewModelState, GarlaTro.Magneto.UI")]
	public sealed class DefaultMagnetoTabbedContainerViewModelStateV1
	{
		/// <summary>
		/// With IsRequired set, the data contract serializer rejects stored state that lacks this
		/// member.
		/// </summary>
		[DataMember(Name = "dockingAreaState", IsRequired = true, Order = 0)]
		private readonly DockingAreaStateV1 _dockingAreaState;

		public DefaultMagnetoTabbedContainerViewModelStateV1(DockingAreaStateV1 dockingAreaState)
		{
			_dockingAreaState = dockingAreaState;
		}

		public DockingAreaStateV1 DockingAreaState
		{
			get
			{
				return _dockingAreaState;
			}
		}
	}

	/// <summary>
	/// Same shape as V1, except that it holds the version 2 docking area state.
	/// </summary>
	public sealed class DefaultMagnetoTabbedContainerViewModelStateV2
	{
		[DataMember(Name="dockingAreaState", IsRequired=true, Order=0)]
		private readonly DockingAreaStateV2 _dockingAreaState;
		
		public DefaultMagnetoTabbedContainerViewModelStateV2(DockingAreaStateV2 dockingAreaState)
		{
			this._dockingAreaState = dockingAreaState;
		}
		
		public DockingAreaStateV2 DockingAreaState => this._dockingAreaState;
	}
}
