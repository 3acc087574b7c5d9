/*
 * Holds a piece of text and a flag marking it bold, with change notification on both. The
 * constructor assigns through the setters, but since both start at their defaults, passing null
 * and false raises nothing.
 */
using BrariVan.Toolbar.Foundation.UI.Common;

namespace BrariVan.Toolbar.UI.Screens.MainWindow.SearchAutoComplete
{
    public class TokenViewModel : NotifyPropertyChanged
    {
        private string _text;
        private bool _bold;

        public TokenViewModel(string text, bool bold)
        {
            Text = text;
            Bold = bold;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (value == _text) return;
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public bool Bold
        {
            get { return _bold; }
            set
            {
                if (value == _bold) return;
                _bold = value;
                OnPropertyChanged("Bold");
            }
        }


    }
}
