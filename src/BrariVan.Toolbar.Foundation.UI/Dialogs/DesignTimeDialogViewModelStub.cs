/*
 * Stands in for a dialog view model at design time: a UserControl implementing IDialogViewModel
 * whose members return fixed values, namely a placeholder TextBlock as content, a sample title,
 * light theme, all window buttons, a visible title, no topmost and no size limits. Close and
 * Activate do nothing, CloseObservable returns null, and ActivateWindow and WindowContext are
 * plain members that nothing in the class uses.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
    public class DesignTimeDialogViewModelStub : UserControl, IDialogViewModel
    {
        /// <summary>
        /// Initialised with an empty handler, so the event is never null when invoked.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, args) => { };

        public DesignTimeDialogViewModelStub()
        {
            Content = new TextBlock { Text = "Some content" };
        }

        public IObservable<bool?> CloseObservable
        {
            get { return null; }
        }

        public void Close(bool? result)
        {
        }

        public string Title
        {
            get { return "Sample Title"; }
        }

        public bool IsTopMost
        {
            get { return false; }
        }

        public Theme Theme
        {
            get { return Theme.Light; }
        }

        public WindowButtons WindowButtons
        {
            get { return WindowButtons.All; }
        }

        public System.Windows.Size? DefaultWindowSize
        {
            get { return null; }
        }

        public System.Windows.Size? MinWindowSize
        {
            get { return null; }
        }

        public void Activate()
        {
        }

        public event Action ActivateWindow;
        public IWindowContext WindowContext { get; set; }
        
        public bool IsWindowTitleVisible { get { return true; } }


        public string ViewModelId
        {
            get { return "DesignTimeDialogViewModelStub"; }
        }
    }
}
