/*
 * Contract for toggling autostart, exposing its state both as an observable stream and as an
 * on-demand asynchronous query.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.Autostart
{
	public interface IAutostartService
	{
		Task Initialize();
		Task SetAutostart( bool enable );
		IObservable<bool> IsAutostartEnabled { get; }
		Task<bool> IsAutostartEnabledAsync();
	}
}
