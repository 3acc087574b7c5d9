using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.Controllers;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Modularity.Components
{
	/// <summary>
	/// The base view component
	/// </summary>
	public abstract class BaseViewComponent : BaseUiComponent,
		IResizingViewController,
		ITitleComponentPart,
		ISelectionComponentPart,
		IVisibilityComponentPart,
		IInputComponentPart,
		IActivationComponentPart,
		ISuspendingComponentPart,
		ISuspendingController,
		IResizingController,
		IContentComponentPart,
		IContentController
	{
		#region Definition

		/// <summary>
		/// Each event has its own identity-only key, because AddHandler and RemoveHandler store
		/// handler lists per key. Two events sharing a key would share one handler list.
		/// </summary>
		private static readonly object IsSelectedChangedEventKey = new object();
		private static readonly object IsVisibleChangedEventKey = new object();
		private static readonly object IsActiveChangedEventKey = new object();
		private static readonly object IsSuspendedChangedEventKey = new object();
		private static readonly object KeyPressedEventKey = new object();
		private static readonly object ClosingEventKey = new object();
		private static readonly object ClosedEventKey = new object();
		private static readonly object ResizedEventKey = new object();

		/// <summary>
		/// Counts the Disable calls whose returned objects are still undisposed. The component
		/// stays disabled while the count is above zero.
		/// </summary>
		private readonly BooleanStateCounter _enableStateCounter;

		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseViewComponent" /> class.
		/// </summary>
		/// <param name="componentKey">The component key</param>.
		/// <param name="regionKey">The region key</param>
		/// <param name="taskFactory">The task factory</param>
		protected BaseViewComponent(UiKey componentKey, UiKey regionKey, TaskFactory taskFactory)
			: base(componentKey, regionKey, taskFactory)
		{
			// The counter calls back only when the overall state flips. The callback pushes that
			// state to EnablePart.
			_enableStateCounter = new BooleanStateCounter(OnEnableStateUpdated);
		}

		#endregion

		#region IViewComponentPart Members

		/// <summary>
		/// Occurs when IsSelected property is changed
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged
		{
			add
			{
				AddHandler(IsSelectedChangedEventKey, value);
			}
			remove
			{
				RemoveHandler(IsSelectedChangedEventKey, value);
			}
		}

		/// <summary>
		/// Occurs when IsVisible property is changed
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsVisibleChanged
		{
			add
			{
				AddHandler(IsVisibleChangedEventKey, value);
			}
			remove
			{
				RemoveHandler(IsVisibleChangedEventKey, value);
			}
		}

		/// <summary>
		/// Occurs when IsActive property is changed
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged
		{
			add
			{
				AddHandler(IsActiveChangedEventKey, value);
			}
			remove
			{
				RemoveHandler(IsActiveChangedEventKey, value);
			}
		}

		/// <summary>
		/// Occurs when IsSuspended property is changed.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<bool>> IsSuspendedChanged
		{
			add
			{
				AddHandler(IsSuspendedChangedEventKey, value);
			}
			remove
			{
				RemoveHandler(IsSuspendedChangedEventKey, value);
			}
		}

		/// <summary>
		/// Occurs when a key was pressed
		/// </summary>
		public event EventHandler<KeyPressedEventArgs> KeyPressed
		{
			add
			{
				AddHandler(KeyPressedEventKey, value);
			}
			remove
			{
				RemoveHandler(KeyPressedEventKey, value);
			}
		}

		/// <summary>
		/// Occurs when the region is closing.
		/// The user can cancel the closing by setting Cancel property to true
		/// The event is raised when Close() method is called, or when the user presses F4 or the close item in the system menu
		/// </summary>
		public event EventHandler<CancelEventArgs> Closing
		{
			add
			{
				AddHandler(ClosingEventKey, value);
			}
			remove
			{
				RemoveHandler(ClosingEventKey, value);
			}
		}

		/// <summary>
		///  Occurs when the component's state (size and location) has been changed.
		/// </summary>
		public event EventHandler<ResizedEventArgs> Resized
		{
			add
			{
				AddHandler(ResizedEventKey, value);
			}
			remove
			{
				RemoveHandler(ResizedEventKey, value);
			}
		}

		/// <summary>
		/// Occurs when the component was closed.
		/// </summary>
		public event EventHandler Closed
		{
			add
			{
				AddHandler(ClosedEventKey, value);
			}
			remove
			{
				RemoveHandler(ClosedEventKey, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this component is active i.e. has keyboard focus
		/// </summary>
		/// <value> True if this instance is active; otherwise, false. </value>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool IsActive
		{
			get
			{
				return this.SafeExecute(delegate
				{
					return ActivationPart.IsActive;
				});
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is selected among others
		/// </summary>
		/// <value> True if this instance is selected; otherwise, false. </value>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool IsSelected
		{
			get
			{
				return this.SafeExecute(delegate
				{
					return SelectionPart.IsSelected;
				});
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is visible.
		/// </summary>
		/// <value> True if this instance is visible; otherwise, false </value>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool IsVisible
		{
			get
			{
				return this.SafeExecute(delegate
				{
					return VisibilityPart.IsVisible;
				});
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is suspended.
		/// </summary>
		/// <value><c>true</c> if this instance is suspended; otherwise, <c>false</c>.</value>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool IsSuspended
		{
			get
			{
				return this.SafeExecute(delegate
				{
					return SuspendingPart.IsSuspended;
				});
			}
		}

		#endregion

		#region IContentController

		/// <summary>
		/// Gets or sets the content.
		/// </summary>
		/// <value>The content.</value>
		public object Content
		{
			get
			{
				return this.SafeExecute(delegate
				{
					return ContentPart.Content;
				});
			}
			set
			{
				// The frozen check runs on the caller's thread, before the assignment is
				// marshalled.
				ValidateIsFrozen();

				this.SafeExecute(delegate
				{
					return ContentPart.Content = value;
				});
			}
		}

		/// <summary>
		/// Gets or sets the content template.
		/// </summary>
		/// <value>The content template.</value>
		public DataTemplate ContentTemplate
		{
			get
			{
				return this.SafeExecute(delegate
				{
					return ContentPart.ContentTemplate;
				});
			}
			set
			{
				ValidateIsFrozen();

				this.SafeExecute(delegate
				{
					return ContentPart.ContentTemplate = value;
				});
			}
		}

		/// <summary>
		/// Gets the activation controller.
		/// </summary>
		/// <value>The activation controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.IActivationComponentPart ActivationPart { get; }

		/// <summary>
		/// Gets the selection controller.
		/// </summary>
		/// <value>The selection controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.ISelectionComponentPart SelectionPart { get; }

		/// <summary>
		/// Gets the visibility controller.
		/// </summary>
		/// <value>The visibility controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.IVisibilityComponentPart VisibilityPart { get; }

		/// <summary>
		/// Gets the availability controller.
		/// </summary>
		/// <value>The availability.</value>
		public abstract BrariVan.Common.IAvailability Availability { get; }

		/// <summary>
		/// Gets the size controller.
		/// </summary>
		/// <value>The size controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.IControlledSizeComponentController ControlledSizeController { get; }

		/// <summary>
		/// Gets the close controller.
		/// </summary>
		/// <value>The close controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.ICloseComponentPart ClosePart { get; }

		/// <summary>
		/// Gets the suspending controller.
		/// </summary>
		/// <value>The suspending controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.ISuspendingComponentPart SuspendingPart { get; }

		/// <summary>
		/// Gets the content part.
		/// </summary>
		/// <value>The content part.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.IContentComponentPart ContentPart { get; }

		/// <summary>
		/// Gets the input controller.
		/// </summary>
		/// <value>The input controller.</value>
		public abstract GarlaTro.UI.Contracts.Modularity.ComponentParts.IInputComponentPart InputPart { get; }

		/// <summary>
		/// Gets the enable part.
		/// </summary>
		public virtual GarlaTro.UI.Contracts.Modularity.ComponentParts.IEnableComponentPart EnablePart { get { return NopEnableComponentPart.Instance; } }

		/// <summary>
		/// Activates this component and brings it to the front.
		/// </summary>
		/// <returns>
		/// True if the method succeeded; otherwise, false
		/// </returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool Activate()
		{
			// The part is read on the calling thread. Only the call to Activate is marshalled
			// through SafeExecute.
			var activationSelectionPart = ActivationPart;
			return this.SafeExecute(activationSelectionPart.Activate );
		}
		
		/// <summary>
		/// Brings the component to front
		/// </summary>
		/// <returns>
		/// True if the method succeeded; otherwise, false
		/// </returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool BringToFront()
		{
			var activationSelectionPart = ActivationPart;
			return this.SafeExecute(activationSelectionPart.BringToFront );
		}

		/// <summary>
		/// Shows the component, but keeps all others intact
		/// </summary>
		/// <returns>
		/// True if the method succeeded; otherwise, false
		/// </returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool ShowInactive()
		{
			var activationSelectionPart = ActivationPart;
			return this.SafeExecute(activationSelectionPart.ShowInactive );
		}

		/// <summary>
		/// Selects this component.
		/// </summary>
		/// <returns>
		/// True if the method succeeded; otherwise, false
		/// </returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool Select()
		{
			var selectionPart = SelectionPart;
			return this.SafeExecute(selectionPart.Select );
		}

		/// <summary>
		/// Shows this component
		/// </summary>
		/// <returns>
		/// True if the method succeeded; otherwise, false
		/// </returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public virtual bool Show()
		{
			var visibilityPart = VisibilityPart;
			return this.SafeExecute(visibilityPart.Show );
		}

		/// <summary>
		/// Hides this component
		/// </summary>
		/// <returns>
		/// True if the method succeeded; otherwise, false
		/// </returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public bool Hide()
		{
			var visibilityPart = VisibilityPart;
			return this.SafeExecute(visibilityPart.Hide );
		}

		/// <summary>
		/// Closes this component (causes ComponentManager to destroy this component eventually provided that parent regions/components are not cancellign the closing event).
		/// </summary>
		/// <returns> True if closed; otherwise, false</returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		/// <exception cref="InvalidOperationException"> The component is not created yet </exception>
		public bool Close()
		{
			// Unlike the other forwarders, ClosePart is read inside the marshalled delegate.
			return this.SafeExecute(delegate
				{
					var closePart = ClosePart;
					return closePart.Close();
				});
		}

		/// <summary>
		/// Provides the answer on the question: "Can the component be closed" by either an owner or a user.
		/// It can depend on the company logic, e.g. user adds more info to the component which they don't want to lose,
		/// so they set this flag to false, so no one else can close this component so that the component still was alive.
		/// </summary>
		/// <returns>The value indicating that the component can be closed.</returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public System.Threading.Tasks.Task<bool> GetCanBeClosedAsync()
		{
			// The read runs through SafeExecuteAsync, so the caller gets a task instead of waiting
			// on the UI thread.
			return this.SafeExecuteAsync(() => ClosePart.CanBeClosed);
		}

		/// <summary>
		/// Sets the value of CanBeClosed property.
		/// It can depend on the company logic, e.g. user adds more info to the component which they don't want to lose,
		/// so they set this flag to false, so no one else can close this component so that the component still was alive.
		/// </summary>
		/// <param name="value">The value that defines if the component can be closed by an owner or a user.</param>
		/// <returns>The resulting value of CanBeClosed property.</returns>
		/// <remarks>
		/// This method is marshalled to the UI thread.
		/// </remarks>
		public System.Threading.Tasks.Task<bool> SetCanBeClosedAsync(bool value)
		{
			return this.SafeExecuteAsync(() =>
			{
				// Returns the value read back after the assignment, so the result is whatever the
				// part kept and not simply the value requested.
				ClosePart.CanBeClosed = value;
				return ClosePart.CanBeClosed;
			});
		}

		/// <summary>
		/// Disables all components while the result disposable object is not disposed.
		/// Call Dispose member of the returning object to enables all disabled components.
		/// </summary>
		/// <returns>The object that enables all disabled components.</returns>
		public IDisposable Disable()
		{
			// Each call adds one to the counter. Only the first call disables, and enabling
			// happens only after every returned object is disposed. For example, after two Disable
			// calls, disposing one object still leaves the component disabled.
			return _enableStateCounter.SetFalse();
		}

		/// <summary>
		/// Tries to get the content of the specified type. Works best with content controllers or content itself.
		/// </summary>
		/// <typeparam name="TContent">The type of the content.</typeparam>
		/// <param name="content">The content.</param>
		/// <returns>The content or not.</returns>
		public bool TryGetContent<TContent>(out TContent content)
			where TContent : class
		{
			object value = this.Content;
			IControllerProvider provider = value as IControllerProvider;

			// When the content provides controllers, its answer is final. The content object
			// itself is then not tested against TContent.
			if (provider != null)
			{
				return provider.TryGetController(out content);
			}

			// The as-cast gives null both for null content and for a type mismatch, and either
			// case returns false.
			content = value as TContent;
			return (content != null);
		}

		/// <summary>
		/// Gets the controller of the specified type.
		/// </summary>
		/// <typeparam name="TController">The type of the controller.</typeparam>
		/// <param name="controller">The controller.</param>
		/// <returns>
		/// True if found, otherwise, false.
		/// </returns>
		/// <remarks>
		/// Components should provide links to all controllers they contain and implement in a static dictionary based mapping.
		/// Components then should provide an override of this method to reuse that mapping.
		/// </remarks>
		public override bool TryGetController<TController>(out TController controller)
		{
			// The component's own controllers take precedence. The content is consulted only when
			// the base lookup finds nothing.
			return base.TryGetController(out controller) || TryGetContent(out controller);
		}

		/// <summary>
		/// Raises IsActiveChanged event
		/// </summary>
		/// <param name="arguments"> The event arguments </param>
		protected virtual void OnIsActiveChanged(PropertyChangedEventArgs<bool> arguments)
		{
			RaiseEvent(IsActiveChangedEventKey, arguments);
		}

		/// <summary>
		/// Raises IsSelectedChanged event
		/// </summary>
		/// <param name="arguments"> The event arguments </param>
		protected virtual void OnIsSelectedChanged(PropertyChangedEventArgs<bool> arguments)
		{
			RaiseEvent(IsSelectedChangedEventKey, arguments);
		}

		/// <summary>
		/// Raises IsVisibleChanged event
		/// </summary>
		/// <param name="arguments"> The event arguments </param>
		protected virtual void OnIsVisibleChanged(PropertyChangedEventArgs<bool> arguments)
		{
			RaiseEvent(IsVisibleChangedEventKey, arguments);
		}

		/// <summary>
		/// Raises IsSuspendedChanged event
		/// </summary>
		/// <param name="arguments"> The event arguments </param>
		protected virtual void OnIsSuspendedChanged(PropertyChangedEventArgs<bool> arguments)
		{
			RaiseEvent(IsSuspendedChangedEventKey, arguments);
		}

		/// <summary>
		///  Raises Resized event
		/// </summary>
		/// <param name="arguments"> The event arguments </param>
		protected virtual void OnResized(ResizedEventArgs arguments)
		{
			RaiseEvent(ResizedEventKey, arguments);
		}

		/// <summary>
		/// Raises KeyPressed event
		/// </summary>
		/// <param name="arguments"> The key pressed event arguments </param>
		protected virtual void OnKeyPressed(KeyPressedEventArgs arguments)
		{
			RaiseEvent(KeyPressedEventKey, arguments);
		}

		/// <summary>
		/// Raises Closing event
		/// </summary>
		/// <param name="arguments"> The cancel event arguments </param>
		protected virtual void OnClosing(CancelEventArgs arguments)
		{
			RaiseEvent(ClosingEventKey, arguments);
		}

		/// <summary>
		/// Raises Closed event
		/// </summary>
		/// <param name="arguments"> The event arguments</param>
		protected virtual void OnClosed(EventArgs arguments)
		{
			RaiseEvent(ClosedEventKey, arguments);
		}

		/// <summary>
		/// Method is called right before the component is bound to the UI object.
		/// </summary>
		protected override void OnBindParts()
		{
			base.OnBindParts();

			// Each part event is relayed to this component's event of the same meaning, so
			// subscribers never need the parts. Every abstract part must be non-null by the time
			// binding runs, because each one is dereferenced here.
			ActivationPart.IsActiveChanged += OnPartIsActiveChanged;
			SelectionPart.IsSelectedChanged += OnPartIsSelectedChanged;
			VisibilityPart.IsVisibleChanged += OnPartIsVisibleChanged;
			ControlledSizeController.Resized += OnPartResized;
			ClosePart.Closed += OnPartClosed;
			// The same CancelEventArgs instance is passed through, so a Cancel set by a subscriber
			// of this component's Closing is seen by the close part.
			ClosePart.Closing += OnPartClosing;
			SuspendingPart.IsSuspendedChanged += OnPartIsSuspendedChanged;
			InputPart.KeyPressed += OnPartKeyPressed;
		}

		private void OnPartIsActiveChanged(object sender, PropertyChangedEventArgs<bool> arguments)
		{
			OnIsActiveChanged(arguments);
		}

		private void OnPartIsSelectedChanged(object sender, PropertyChangedEventArgs<bool> arguments)
		{
			OnIsSelectedChanged(arguments);
		}

		private void OnPartIsVisibleChanged(object sender, PropertyChangedEventArgs<bool> arguments)
		{
			OnIsVisibleChanged(arguments);
		}

		private void OnPartResized(object sender, ResizedEventArgs arguments)
		{
			OnResized(arguments);
		}

		private void OnPartClosed(object sender, EventArgs arguments)
		{
			OnClosed(arguments);
		}

		private void OnPartClosing(object sender, CancelEventArgs arguments)
		{
			OnClosing(arguments);
		}

		private void OnPartIsSuspendedChanged(object sender, PropertyChangedEventArgs<bool> arguments)
		{
			OnIsSuspendedChanged(arguments);
		}

		private void OnPartKeyPressed(object sender, KeyPressedEventArgs arguments)
		{
			OnKeyPressed(arguments);
		}

		private void OnEnableStateUpdated(bool enabled)
		{
			// The counter may call back on whichever thread called Disable or disposed the
			// returned object, so the assignment is marshalled.
			this.SafeExecute(() => EnablePart.IsEnabled = enabled);
		}

		#endregion
	}
}
