/*
 * Exposes layout changes as an observable sequence in which each notification carries an array of
 * LayoutStreamItem.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage
{
	using System;

	public interface ILayoutStreamProvider
	{
		IObservable<LayoutStreamItem[]> LayoutStream { get; }
	}
}
