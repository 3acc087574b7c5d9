/*
 * Base view model for a status element with a visibility flag and a position index. Both setters
 * go through the base class's UpdateProperty with the property expression and the backing field.
 * The hide and show commands only set IsVisible to false or true, and elements start visible.
 */
using System.Windows.Input;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public abstract class StatusElementViewModel : DisposableNotificationModel, IStatusElementViewModel
    {
        private long _positionIndex;
        private bool _isVisible = true;

        protected StatusElementViewModel(long positionIndex)
        {
            // Each command sets the flag whatever its current value, so hiding an element that is
            // already hidden just assigns false again.
            HideElementCommand = new DelegateCommand(() =>
            {
                IsVisible = false;
            });

            ShowElementCommand = new DelegateCommand(() =>
            {
                IsVisible = true;
            });

            // Setting the index through the property rather than the field sends the initial value
            // through UpdateProperty too.
            PositionIndex = positionIndex;
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                UpdateProperty(() => IsVisible, ref _isVisible, value);
            }
        }

        public long PositionIndex
        {
            get
            {
                return _positionIndex;
            }

            set
            {
                UpdateProperty(() => PositionIndex, ref _positionIndex, value);
            }
        }


        public ICommand HideElementCommand { get; private set; }


        public ICommand ShowElementCommand { get; private set; }
    }
}
