using System.Diagnostics.CodeAnalysis;

using JetBrains.Annotations;

using GarlaTro.UI.Contracts.Modularity;
using GarlaTro.UI.Contracts.Themes;

using BrariVan.Common;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.UI.Windows.Strategies.WindowActivationStrategies
{
	/// <summary>
	/// Fake strategy that uses multiple strategies to activate new <see cref="IController"/>s.
	/// </summary>
	/// <remarks>
	/// This class is created for adding multiple window activation strategies to the application.
	/// It asks every strategy that was provided in constructor to activate <see cref="IController"/> for new active <see cref="IUiComponent"/>.
	/// When the first of them accepts to do it the method will be stopped and the result is returned from the method.
	/// </remarks>
	[UsedImplicitly]
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "The instance is expected to store only strategy which not require disposing.")]
	internal sealed class AggregateWindowActivationStrategy: IWindowActivationStrategy
	{
		/// <summary>
		/// Strategies are consulted in the order given to the constructor, so that order decides
		/// which one wins in ActivateNextWindow.
		/// </summary>
		readonly IWindowActivationStrategy[] _strategies;

		public AggregateWindowActivationStrategy([NotNull] params IWindowActivationStrategy[] strategies)
		{
			strategies.ArgumentIsNotNull("strategies");

			// The array is kept as passed, not copied; an empty array makes every call a no-op and
			// ActivateNextWindow return false.
			_strategies = strategies;
		}

		public void Register([NotNull] IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			// Every strategy receives the component, since each keeps its own bookkeeping for
			// later activation decisions.
			foreach (IWindowActivationStrategy strategy in _strategies)
			{
				strategy.Register(component);
			}
		}

		public void Unregister([NotNull] IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			foreach (IWindowActivationStrategy strategy in _strategies)
			{
				strategy.Unregister(component);
			}
		}

		public void OnActivate([NotNull] IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			foreach (IWindowActivationStrategy strategy in _strategies)
			{
				strategy.OnActivate(component);
			}
		}

		public void OnDeactivate([NotNull] IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			foreach (IWindowActivationStrategy strategy in _strategies)
			{
				strategy.OnDeactivate(component);
			}
		}

		public bool ActivateNextWindow([NotNull] IUiComponent component)
		{
			component.ArgumentIsNotNull("component");

			// Stops at the first strategy that reports success, so later strategies are not asked
			// and cannot activate a second window.
			foreach (IWindowActivationStrategy strategy in _strategies)
			{
				if (strategy.ActivateNextWindow(component))
				{
					return true;
				}
			}

			return false;
		}
	}
}
