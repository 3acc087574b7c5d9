/*
 * Provides the base for dialog view models. A dialog ends by pushing a nullable result into a
 * one-slot replay subject, which is exposed as CloseObservable. The hosting window's context is
 * handed back through WindowContext, and Activate forwards to whichever view subscribed to
 * ActivateWindow. Subclasses supply Title and may override the virtual window settings, which
 * default to the Night theme, a Close button only, no size hints, a visible title and not topmost.
 */
using System;
using System.Reactive.Subjects;
using System.Windows;
using Common.Logging;
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
    {
        /// <summary>
        /// A buffer of one means a subscriber attaching after Close still receives the latest
        /// result.
        /// </summary>
        private readonly ReplaySubject<bool?> _closeSubject = new ReplaySubject<bool?>(1);
        private IWindowContext _windowContext;

        protected static readonly ILog Log = LogManager.GetLogger<DialogViewModelBase>();

        protected DialogViewModelBase()
        {
            // An example id is "SystemRequirementsDialogViewModel-" followed by a fresh GUID, so
            // each instance gets its own id.
            ViewModelId = GetType().Name + "-" + Guid.NewGuid();
        }

        public abstract string Title { get; }

        public virtual bool IsTopMost => false;

        public System.IObservable<bool?> CloseObservable => _closeSubject;

        public virtual void Close(bool? result)
        {
            Log.DebugFormat("{0}: user closes dialog with result {1}.", Title, result);
            // The subject is never completed, so repeated Close calls each emit another result.
            _closeSubject.OnNext(result);
        }

        public IWindowContext WindowContext
        {
            get
            {
                return _windowContext;
            }
            set
            {
                if (Equals(value, _windowContext))
                {
                    return;
                }

                _windowContext = value;
                OnPropertyChanged();
            }
        }

        public void Activate()
        {
            ActivateWindow();
        }

        /// <summary>
        /// It starts with an empty handler, so Activate can raise it even when no view has
        /// subscribed.
        /// </summary>
        public event Action ActivateWindow = () => { };

        public string ViewModelId { get; }
        public virtual Theme Theme => Theme.Night;
        public virtual WindowButtons WindowButtons => WindowButtons.Close;
        public virtual Size? DefaultWindowSize => null;
        public virtual Size? MinWindowSize => null;
        public virtual bool IsWindowTitleVisible => true;
    }
}
