/*
 * Wraps a launched application entry point descriptor as a UI component whose identity is a
 * ComponentKey pairing a UiKey with the application instance id. Component exposes the
 * descriptor's parts read-only and carries settable region, owner, factory and correlation keys.
 * ComponentKey gives value equality over its two fields, so it can serve as a dictionary key.
 */
using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Shell.Contracts.Modularity;
using System;
using DesktopShell = GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI.Components
{
	internal sealed class Component : IComponent
	{
		private readonly DesktopShell.DesktopShellApplicationEntryPointInstanceDto _descriptor;
		private readonly ComponentKey _componentKey;
		
		public Component(UiKey key, DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			_descriptor = descriptor;
			// The descriptor's Application must be present with a non-null instance id, because
			// the key is built from it here and the key constructor rejects a null id.
			_componentKey = new ComponentKey(key, descriptor.Application.ApplicationInstanceId);
		}
		
		public ComponentKey ComponentKey { get { return _componentKey; } }
		
		public UiKey RegionKey { get; set; }
		
		public UiKey OwnerKey { get; set; }
		
		public UiKey FactoryKey { get; set; }
		
		public UiKey CorrelationId { get; set; }
		
		public bool IsRestoredFromLayout { get; set; }

		#region Contract
		
		public string ApplicationInstanceId
		{
			get { return _descriptor.Application.ApplicationInstanceId; }
		}
		
		public GarlaTro.Magneto.MissionControl.Contracts.DesktopShellApplicationInstanceDto Application
		{
			get { return _descriptor.Application; }
		}
		
		public GarlaTro.Magneto.MissionControl.Contracts.DesktopShellApplicationEntryPointInstanceDto ApplicationEntryPoint
		{
			get { return _descriptor; }
		}
		
		public DesktopShell.DesktopShellEntryPointInstanceDto EntryPoint
		{
			get { return _descriptor.EntryPoint; }
		}
		
		#endregion Contract
	}
    
    internal sealed class ComponentKey : IEquatable<ComponentKey>
    {
    	private readonly UiKey _key;
    	private readonly string _applicationInstanceId;
    	
    	public ComponentKey(UiKey key, string applicationInstanceId)
    	{
    		Guard.ArgumentIsNotNull(applicationInstanceId, "applicationInstanceId");
			_key = key;
			_applicationInstanceId = applicationInstanceId;
    	}
    	
    	public UiKey Key
    	{
    		get { return _key; }
    	}
    	
    	public string ApplicationInstanceId
    	{
    		get { return _applicationInstanceId; }
    	}
    	
    	public override bool Equals(object obj)
		{
			return Equals(obj as ComponentKey);
		}
		
		public bool Equals(ComponentKey other)
		{
			// Two keys are equal when both the UiKey and the instance id match. A null or an
			// object of another type becomes null through the as cast in Equals(object), which
			// gives false.
			return other != null && _key == other._key && _applicationInstanceId == other._applicationInstanceId;
		}

		public override int GetHashCode()
		{
			// Hashes the same two fields that Equals compares, so equal keys always produce equal
			// hash codes.
			return HashCodeHelper.GetHashCode(_key, _applicationInstanceId);
		}
		
		public override string ToString()
		{
			// Joins the key's string form and the instance id with a hyphen.
			return string.Format("{0}-{1}", _key, _applicationInstanceId);
		}		
    }
	
}
