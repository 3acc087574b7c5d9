/*
 * Serializable record that ties one saved ambassador component layout to the application instance
 * and entry point launch that own it. The descriptor-based constructors unpack an
 * ApplicationEntryPointInstanceDescriptor into the four identity values. Create copies those
 * values around a new component layout, so identity stays fixed while the layout changes.
 * MissionControlComponentLayoutExtensions links these records into trees using the application
 * instance id and the component keys.
 */
using System;
using System.Runtime.Serialization;
using BrariVan;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.Contracts.Layout
{
	[Serializable]
	[DataContract(Name = "MissionControlComponentLayout")]
	public sealed class MissionControlComponentLayout
	{
		[DataMember(Name = "ApplicationId", Order = 0, IsRequired = true)]
		private readonly string _applicationId;

		[DataMember(Name = "ApplicationInstanceId", Order = 1, IsRequired = true)]
		private readonly string _applicationInstanceId;

		[DataMember(Name = "EntryPointId", Order = 2, IsRequired = true)]
		private readonly UiKey _entryPointId;

		[DataMember(Name = "EntryPointLaunchId", Order = 3, IsRequired = true)]
		private readonly string _entryPointLaunchId;

		[DataMember(Name = "AmbassadorComponent", Order = 4, IsRequired = true)]
		private readonly BaseAmbassadorComponentLayout _ambassadorComponent;

		/// <summary>
		/// Optional, so a payload without it still loads. The data contract serializer does not run
		/// the constructor, so the field then stays false, the same value the two-argument
		/// constructor uses.
		/// </summary>
		[DataMember(Name = "IsInProcAmbassadorComponent", Order = 5, IsRequired = false)]
		private readonly bool _isInProcAmbassadorComponent;

		/// <summary>
		/// The entry point's instance id becomes the launch id. A null descriptor fails in this
		/// initializer with a NullReferenceException.
		/// </summary>
		public MissionControlComponentLayout(ApplicationEntryPointInstanceDescriptor entryPoint, BaseAmbassadorComponentLayout ambassadorComponent, bool isInProcAmbassadorComponent)
			: this(entryPoint.EntryPoint.EntryPointId, entryPoint.EntryPoint.EntryPointInstanceId, entryPoint.Application.ApplicationId, entryPoint.Application.ApplicationInstanceId, ambassadorComponent, isInProcAmbassadorComponent)
		{ }

		public MissionControlComponentLayout(ApplicationEntryPointInstanceDescriptor entryPoint, BaseAmbassadorComponentLayout ambassadorComponent)
			: this(entryPoint.EntryPoint.EntryPointId, entryPoint.EntryPoint.EntryPointInstanceId, entryPoint.Application.ApplicationId, entryPoint.Application.ApplicationInstanceId, ambassadorComponent, false)
		{ }

		public MissionControlComponentLayout(UiKey entryPointId, string entryPointLaunchId, string applicationId, string applicationInstanceId, BaseAmbassadorComponentLayout ambassadorComponent, bool isInProcAmbassadorComponent) 
		{
			// Application and instance ids go through ArgumentIsNotEmpty, while the launch id and
			// component only go through ArgumentIsNotNull. The entry point key is not checked.
			Guard.ArgumentIsNotNull(entryPointLaunchId, "entryPointLaunchId");
			Guard.ArgumentIsNotEmpty(applicationId, "applicationId");
			Guard.ArgumentIsNotEmpty(applicationInstanceId, "applicationInstanceId");
			Guard.ArgumentIsNotNull(ambassadorComponent, "ambassadorComponent");
			_applicationId = applicationId;
			_applicationInstanceId = applicationInstanceId;
			_ambassadorComponent = ambassadorComponent;
			_entryPointId = entryPointId;
			_entryPointLaunchId = entryPointLaunchId;
			_isInProcAmbassadorComponent = isInProcAmbassadorComponent;
		}

		public UiKey EntryPointId
		{
			get { return _entryPointId; }
		}

		public string EntryPointLaunchId
		{
			get { return _entryPointLaunchId; }
		}

		public string ApplicationId
		{
			get { return _applicationId; }
		}

		public string ApplicationInstanceId
		{
			get { return _applicationInstanceId; }
		}

		public BaseAmbassadorComponentLayout AmbassadorComponent
		{
			get { return _ambassadorComponent; }
		}

		public bool IsInProcAmbassadorComponent
		{
			get { return _isInProcAmbassadorComponent; }
		}

		/// <summary>
		/// Keeps every identity field and the in-process flag; only the component layout is
		/// replaced.
		/// </summary>
		public MissionControlComponentLayout Create(BaseAmbassadorComponentLayout ambassadorComponent)
		{
			Guard.ArgumentIsNotNull(ambassadorComponent, "ambassadorComponent");
			return new MissionControlComponentLayout(EntryPointId, EntryPointLaunchId, ApplicationId, ApplicationInstanceId, ambassadorComponent, IsInProcAmbassadorComponent);
		}
	}
}
