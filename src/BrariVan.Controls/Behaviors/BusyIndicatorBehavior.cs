/*
 * Shows a styled ContentControl as an adorner over an element while IsBusyIndicatorVisible is
 * true, driven by a small state machine. Each attach, detach and dependency-property change is
 * forwarded to the current state object, which either ignores it or moves the behavior on through
 * SetState. States step from Initial to Attached (waiting for Loaded), Loaded (resolving the
 * adorned element), AdornedElement (waiting until the element is visible, has an adorner layer and
 * the flag is set) and BusyIndicator, which owns the adorner. State constructors subscribe to
 * events and OnStateLeave unsubscribes, so states must be swapped through SetState for handlers
 * and adorners to be released.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using BrariVan.Common;
using Microsoft.Xaml.Behaviors;

namespace BrariVan.Controls.Behaviors
{
	public sealed class BusyIndicatorBehavior: Behavior<FrameworkElement>
	{
		/// <summary>
		/// Automation id given to the indicator ContentControl each time BusyIndicatorState is
		/// entered.
		/// </summary>
		public const string BusyIndicatorAutomationId = "BusyIndicator";
		// this ResourceKey can/should be used to override style for busy indicator
		public static readonly ResourceKey DefaultBusyIndicatorStyleKey = new ComponentResourceKey(typeof (BusyIndicatorBehavior), "DefaultBusyIndicatorStyleKey");
		/// <summary>
		/// Explicit style for the indicator; when null, the shared default found under
		/// DefaultBusyIndicatorStyleKey is used. Only BusyIndicatorState reacts to a change,
		/// reapplying it to the live indicator.
		/// </summary>
		public static readonly DependencyProperty BusyIndicatorStyleProperty = DependencyProperty.Register("BusyIndicatorStyle", typeof(Style), typeof(BusyIndicatorBehavior), new FrameworkPropertyMetadata(OnBusyIndicatorStyleChanged));
		/// <summary>
		/// Master switch: the indicator is added only while this is true, and flipping it re-runs
		/// the visibility check in both adorned-element states.
		/// </summary>
		public static readonly DependencyProperty IsBusyIndicatorVisibleProperty = DependencyProperty.Register("IsBusyIndicatorVisible", typeof(bool), typeof(BusyIndicatorBehavior), new FrameworkPropertyMetadata(OnBusyIndicatorVisibilityChanged));
		/// <summary>
		/// When null the associated element itself is adorned; otherwise the first descendant whose
		/// runtime type equals this exactly, so subclasses do not match. Changing it in any loaded
		/// state re-resolves the target.
		/// </summary>
		public static readonly DependencyProperty AdornedElementTypeProperty = DependencyProperty.Register("AdornedElementType", typeof(Type), typeof(BusyIndicatorBehavior), new FrameworkPropertyMetadata(OnAdornedElementTypeChanged));
		/// <summary>
		/// Copied onto the indicator's DataContext when it is shown and again whenever it changes
		/// while shown.
		/// </summary>
		public static readonly DependencyProperty BusyIndicatorDataContextProperty = DependencyProperty.Register("BusyIndicatorDataContext", typeof(object), typeof(BusyIndicatorBehavior), new FrameworkPropertyMetadata(OnBusyIndicatorDataContextChanged));

		/// <summary>
		/// Static, so it is resolved once from the first element that attaches and reused by every
		/// instance afterwards.
		/// </summary>
		private static Style defaultBusyIndicatorStyle;
		private BaseState _state;

		public BusyIndicatorBehavior()
		{
			// Installed without OnStateEnter; InitialState reacts only to OnAttached.
			_state = new InitialState(this);
		}

		static Style DefaultBusyIndicatorStyle
		{
			get { return defaultBusyIndicatorStyle; }
		}

		public Style BusyIndicatorStyle
		{
			get { return (Style)GetValue(BusyIndicatorStyleProperty); }
			set { SetValue(BusyIndicatorStyleProperty, value); }
		}

		public bool IsBusyIndicatorVisible
		{
			get { return (bool)GetValue(IsBusyIndicatorVisibleProperty); }
			set { SetValue(IsBusyIndicatorVisibleProperty, value); }
		}

		public Type AdornedElementType
		{
			get { return (Type)GetValue(AdornedElementTypeProperty); }
			set { SetValue(AdornedElementTypeProperty, value); }
		}

		public object BusyIndicatorDataContext
		{
			get { return GetValue(BusyIndicatorDataContextProperty); }
			set { SetValue(BusyIndicatorDataContextProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// Must run before the state transition, because attaching to an already loaded,
			// visible element can reach BusyIndicatorState at once and read
			// DefaultBusyIndicatorStyle.
			InitializeDefaultStyle();
			_state.OnAttached();
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			// Attached states fall back to InitialState, and the old state's OnStateLeave removes
			// its event handlers and any adorner.
			_state.OnDetached();
		}

		/// <summary>
		/// These four callbacks cast the sender and hand the change to the current state; states
		/// that do not override the hook ignore it.
		/// </summary>
		static void OnBusyIndicatorStyleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var busyIndicatorBehavior = (BusyIndicatorBehavior)o;
			busyIndicatorBehavior._state.OnBusyIndicatorStyleChanged();
		}

		static void OnBusyIndicatorDataContextChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var busyIndicatorBehavior = (BusyIndicatorBehavior)o;
			busyIndicatorBehavior._state.OnBusyIndicatorDataContextChanged();
		}

		static void OnBusyIndicatorVisibilityChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var busyIndicatorBehavior = (BusyIndicatorBehavior)o;
			busyIndicatorBehavior._state.OnBusyIndicatorVisibilityChanged();
		}

		static void OnAdornedElementTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			var busyIndicatorBehavior = (BusyIndicatorBehavior)o;
			busyIndicatorBehavior._state.OnAdornedElementTypeChanged();
		}

		void InitializeDefaultStyle()
		{
			// FindResource throws when the key cannot be resolved, so the default style must be
			// reachable from the first attached element.
			if(defaultBusyIndicatorStyle == null && AssociatedObject != null)
			{
				defaultBusyIndicatorStyle = (Style)AssociatedObject.FindResource(DefaultBusyIndicatorStyleKey);
			}
		}

		FrameworkElement GetAdornedElement()
		{
			if(AdornedElementType == null)
			{
				return AssociatedObject;
			}

			// Returns null when the type is set but no descendant matches, which keeps LoadedState
			// from moving on.
			return ViewUtilities.FindChildrenInVisualTree<FrameworkElement>(AssociatedObject, elem => elem != null && elem.GetType() == AdornedElementType).FirstOrDefault();
		}

		void SetInitialState()
		{
			SetState(new InitialState(this));
		}

		void SetAttachedState()
		{
			SetState(new AttachedState(this));
		}

		void SetLoadedState()
		{
			SetState(new LoadedState(this));
		}

		void SetAdornedElementState()
		{
			// The adorned element is looked up afresh on each transition rather than cached on the
			// behavior.
			SetState(new AdornedElementState(this, GetAdornedElement()));
		}

		void SetBusyIndicatorState()
		{
			SetState(new BusyIndicatorState(this, GetAdornedElement()));
		}

		/// <summary>
		/// The new state is stored before the old one leaves and the new one enters, so a
		/// transition started inside OnStateEnter nests correctly. For example Attached enters,
		/// calls SetLoadedState; Loaded enters and calls SetAdornedElementState, whose SetState
		/// sees Loaded as the old state and leaves it. The new state's constructor has already
		/// subscribed its events before the old state unsubscribes.
		/// </summary>
		void SetState(BaseState newState)
		{
			BaseState oldState = _state;
			_state = newState;
			oldState.OnStateLeave();
			newState.OnStateEnter();
		}

		/// <summary>
		/// Every hook defaults to doing nothing, so each subclass overrides only the events it
		/// handles.
		/// </summary>
		abstract class BaseState
		{
			protected BaseState(BusyIndicatorBehavior context)
			{
				Context = context;
			}

			protected BusyIndicatorBehavior Context { get; private set; }

			public virtual void OnAttached() {}
			public virtual void OnDetached() {}
			public virtual void OnBusyIndicatorStyleChanged() {}
			public virtual void OnBusyIndicatorDataContextChanged() {}
			public virtual void OnBusyIndicatorVisibilityChanged() {}
			public virtual void OnAdornedElementTypeChanged() {}

			public virtual void OnStateEnter() {}
			public virtual void OnStateLeave() {}
		}

		sealed class InitialState: BaseState
		{
			public InitialState(BusyIndicatorBehavior context)
				: base(context) {}

			public override void OnAttached()
			{
				Context.SetAttachedState();
			}
		}

		abstract class BaseAttachedState: BaseState
		{
			protected BaseAttachedState(BusyIndicatorBehavior context)
				: base(context)
			{
				// Added before OnStateEnter and removed in OnStateLeave; an Unloaded in any
				// attached state drops back to AttachedState, tearing down any adorner on the way,
				// and waits for Loaded again.
				Associated.Unloaded += AssociatedObjectUnloaded;
			}

			protected FrameworkElement Associated
			{
				get { return Context.AssociatedObject; }
			}

			public override void OnDetached()
			{
				Context.SetInitialState();
			}

			public override void OnStateLeave()
			{
				Associated.Unloaded -= AssociatedObjectUnloaded;
			}

			void AssociatedObjectUnloaded(object sender, RoutedEventArgs e)
			{
				Context.SetAttachedState();
			}
		}


		sealed class AttachedState: BaseAttachedState
		{
			public AttachedState(BusyIndicatorBehavior context)
				: base(context)
			{
				Associated.Loaded += AssociatedObjectLoaded;
			}

			public override void OnStateEnter()
			{
				// Handles an element that is already loaded when attached, for which no Loaded
				// event arrives.
				OnUpdated();
			}

			public override void OnStateLeave()
			{
				base.OnStateLeave();
				Associated.Loaded -= AssociatedObjectLoaded;
			}

			void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
			{
				OnUpdated();
			}

			void OnUpdated()
			{
				if(Associated.IsLoaded)
				{
					Context.SetLoadedState();
				}
			}
		}


		abstract class BaseLoadedState: BaseAttachedState
		{
			protected BaseLoadedState(BusyIndicatorBehavior context)
				: base(context) {}

			/// <summary>
			/// A type change re-resolves the adorned element by returning to Loaded, which stays
			/// there if the new lookup returns null.
			/// </summary>
			public override void OnAdornedElementTypeChanged()
			{
				Context.SetLoadedState();
			}
		}

		class LoadedState: BaseLoadedState
		{
			public LoadedState(BusyIndicatorBehavior context)
				: base(context) {}

			public override void OnStateEnter()
			{
				// Afterwards only a type change or an Unloaded/Loaded cycle retries the lookup;
				// nothing here watches for matching descendants being added.
				if(Context.GetAdornedElement() != null)
				{
					Context.SetAdornedElementState();
				}
			}
		}


		abstract class BaseAdornedElementState: BaseLoadedState
		{
			readonly FrameworkElement _adornedElement;

			protected BaseAdornedElementState(BusyIndicatorBehavior context, FrameworkElement adornedElement)
				: base(context)
			{
				_adornedElement = adornedElement;
				// IsVisible also changes when an ancestor is hidden or collapsed, so any of these
				// re-runs Update.
				_adornedElement.IsVisibleChanged += OnAdornedElementIsVisibleChanged;
			}

			public override void OnStateEnter()
			{
				Update();
			}

			public override void OnStateLeave()
			{
				base.OnStateLeave();
				_adornedElement.IsVisibleChanged -= OnAdornedElementIsVisibleChanged;
			}

			public override void OnBusyIndicatorVisibilityChanged()
			{
				Update();
			}

			protected virtual void OnAdornedElementVisible() {}
			protected virtual void OnAdornedElementInvisible() {}

			void OnAdornedElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
			{
				Update();
			}

			void Update()
			{
				// Null when no adorner layer exists above the element, in which case the indicator
				// is treated as not showable.
				var adornerLayer = AdornerLayer.GetAdornerLayer(_adornedElement);

				// All four must hold: effectively visible, own Visibility not Collapsed, an
				// adorner layer present and the flag on. With the flag true but no layer,
				// OnAdornedElementInvisible runs, which leaves AdornedElementState where it is.
				if(_adornedElement.IsVisible && (_adornedElement.Visibility == Visibility.Visible || _adornedElement.Visibility == Visibility.Hidden) && adornerLayer != null && Context.IsBusyIndicatorVisible)
				{
					OnAdornedElementVisible();
				}
				else
				{
					OnAdornedElementInvisible();
				}
			}
		}


		sealed class AdornedElementState: BaseAdornedElementState
		{
			public AdornedElementState(BusyIndicatorBehavior context, FrameworkElement adornedElement)
				: base(context, adornedElement) {}

			protected override void OnAdornedElementVisible()
			{
				// Leaving this state removes its IsVisibleChanged handler; the BusyIndicatorState
				// constructor has already added its own.
				Context.SetBusyIndicatorState();
			}
		}


		sealed class BusyIndicatorState: BaseAdornedElementState
		{
			readonly AdornerLayer _adornerLayer;
			readonly ContentControl _busyIndicator;
			readonly FrameworkElementAdorner _busyIndicatorAdorner;

			public BusyIndicatorState(BusyIndicatorBehavior context, FrameworkElement adornedElement)
				: base(context, adornedElement)
			{
				// Captured once; Update found a non-null layer just before this state was created.
				_adornerLayer = AdornerLayer.GetAdornerLayer(adornedElement);
				_busyIndicator = new ContentControl();
				// Hosts the ContentControl over the adorned element; it is added to the layer only
				// in OnStateEnter.
				_busyIndicatorAdorner = new FrameworkElementAdorner(_busyIndicator, adornedElement, AdornerPlacement.Inside, 0, 0, true, true);
			}

			public override void OnStateEnter()
			{
				// Style and DataContext are applied before the adorner is added, so the indicator
				// appears already styled and bound.
				AutomationProperties.SetAutomationId(_busyIndicator, BusyIndicatorAutomationId);
				OnBusyIndicatorStyleChanged();
				OnBusyIndicatorDataContextChanged();
				_adornerLayer.Add(_busyIndicatorAdorner);
			}

			public override void OnStateLeave()
			{
				base.OnStateLeave();
				// Every exit (Unloaded, detach, type change, invisibility) passes through here,
				// pairing the Add in OnStateEnter.
				_adornerLayer.Remove(_busyIndicatorAdorner);
			}

			public override void OnBusyIndicatorStyleChanged()
			{
				// Setting BusyIndicatorStyle back to null restores the shared default.
				_busyIndicator.Style = Context.BusyIndicatorStyle ?? DefaultBusyIndicatorStyle;
			}

			public override void OnBusyIndicatorDataContextChanged()
			{
				_busyIndicator.DataContext = Context.BusyIndicatorDataContext;
			}

			protected override void OnAdornedElementInvisible()
			{
				// This discards the adorner; a new ContentControl and adorner are built the next
				// time the element qualifies.
				Context.SetAdornedElementState();
			}
		}
	}
 }
