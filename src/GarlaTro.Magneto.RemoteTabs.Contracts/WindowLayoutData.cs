/*
 * Immutable pairing of one window's layout with the serialized layouts of its areas, for data
 * contract storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using BrariVan.Common;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	[Serializable]
    [DataContract(Namespace = "autobahn", Name = "WindowLayoutData")]
    [ImmutableObject(true)]
	public sealed class WindowLayoutData
	{
		/// <summary>
		/// Both arguments are guarded against null here. DataContractSerializer does not run
		/// constructors, so deserialized instances skip these checks.
		/// </summary>
		public WindowLayoutData(WindowDto windowDto, SerializedRemoteAreaLayout[] areaLayouts)
		{
		    Guard.ArgumentIsNotNull(windowDto, "windowDto");
		    Guard.ArgumentIsNotNull(areaLayouts, "areaLayouts");

			_windowDto = windowDto;
			_areaLayouts = areaLayouts;
		}

		[DataMember(Name = "windowDto", IsRequired = true, Order = 0)]
		readonly WindowDto _windowDto;
		[DataMember(Name = "areaLayouts", IsRequired = true, Order = 1)]
		readonly SerializedRemoteAreaLayout[] _areaLayouts;

		public WindowDto WindowDto { get { return _windowDto; } }
		/// <summary>
		/// Exposes the stored array itself, not a copy.
		/// </summary>
		public IEnumerable<SerializedRemoteAreaLayout> AreaLayouts { get { return _areaLayouts; } }
	}
}
