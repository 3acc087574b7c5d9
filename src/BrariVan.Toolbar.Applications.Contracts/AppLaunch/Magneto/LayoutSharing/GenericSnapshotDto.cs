/*
 * Wraps content of any type T with an id, an owner, a name and a shared flag in one snapshot
 * object.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.LayoutSharing
{
	public class GenericSnapshotDto<T>
	{
		/// <summary>
		/// Every value is set here, and the private setters give no other way to change it after
		/// construction.
		/// </summary>
		public GenericSnapshotDto(long id, string owner, string name, bool shared,  T content)
		{
			Id = id;
			Owner = owner;
			Name = name;
			Shared = shared;
			Content = content;
		}

		public long Id { get; private set; }
		public T Content { get; private set; }
		public string Owner { get; private set; }
		public string Name { get; private set; }
		public bool Shared { get; private set; }
	}
}
