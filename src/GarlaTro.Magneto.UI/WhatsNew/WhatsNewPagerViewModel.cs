/*
 * Pages through What's New items one at a time, unread items first and newer before older.
 * CurrentNumber is a one-based position into the sorted array, with 0 meaning nothing is shown.
 * Next and Back move that position, update Current, refresh both commands' enabled state and
 * recompute which button is primary. Unread items reached through Next are collected in
 * ReadWhatsNewItems, and Reorder re-sorts the items and rewinds to the first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Magneto.UI.WhatsNew
{
    internal class WhatsNewPagerViewModel : INotifyPropertyChanged
    {
        private readonly DelegateCommand _nextCommand;
        private readonly DelegateCommand _backCommand;
        private int _currentNumber;
        private WhatsNewModel _current;
        private bool _isNextPrimary;
        private bool _isClosePrimary;
        private WhatsNewModel[] _whatsNewArray;
        private readonly List<WhatsNewModel> _readWhatsNewItems = new List<WhatsNewModel>();

        public WhatsNewPagerViewModel(IEnumerable<WhatsNewModel> whatsNewList)
        {
            // Unread items first, then by creation date descending.
            _whatsNewArray = Sort(whatsNewList).ToArray();

            Total = _whatsNewArray.Length;
            CurrentNumber = 0;

            // The lambdas read _nextCommand and _backCommand only when run; both fields are set
            // before the first Execute below.
            var nextCommand = new DelegateCommand(() =>
            {
                CurrentNumber++;
                // Keeps the array index in range if the action runs with CurrentNumber already at
                // Total.
                if (CurrentNumber <= _whatsNewArray.Length)
                {
                    Current = _whatsNewArray[CurrentNumber - 1];
                    // An item counts as newly read only if its Dto still says unread when Next
                    // shows it.
                    if (!Current.Dto.HasRead)
                    {
                        _readWhatsNewItems.Add(Current);
                    }
                }
                _nextCommand.RaiseCanExecuteChanged();
                _backCommand.RaiseCanExecuteChanged();
                CalculatePrimaryAction();
            }, () => CurrentNumber < _whatsNewArray.Length);

            var backCommand = new DelegateCommand(() =>
            {
                CurrentNumber--;
                if (CurrentNumber >= 1)
                {
                    Current = _whatsNewArray[CurrentNumber - 1];
                }
                _nextCommand.RaiseCanExecuteChanged();
                _backCommand.RaiseCanExecuteChanged();
                CalculatePrimaryAction();
            }, () => CurrentNumber > 1);

            _nextCommand = nextCommand;
            _backCommand = backCommand;

            // Showing the first item through Next sets CurrentNumber to 1, records it as read if
            // needed and sets the primary action; with no items CurrentNumber stays 0 and neither
            // button is primary.
            if (Total > 0)
            {
                _nextCommand.Execute();
            }
        }

        public ICommand Next
        {
            get { return _nextCommand; }
        }

        public bool IsNextPrimary
        {
            get { return _isNextPrimary; }
            set
            {
                _isNextPrimary = value;
                OnPropertyChanged(Nameof<WhatsNewPagerViewModel>.Property(x => x.IsNextPrimary));
            }
        }

        public bool IsClosePrimary
        {
            get { return _isClosePrimary; }
            set
            {
                _isClosePrimary = value;
                OnPropertyChanged(Nameof<WhatsNewPagerViewModel>.Property(x => x.IsClosePrimary));
            }
        }

        public ICommand Back
        {
            get { return _backCommand; }
        }

        public WhatsNewModel Current
        {
            get { return _current; }
            private set
            {
                _current = value; OnPropertyChanged(Nameof<WhatsNewPagerViewModel>.Property(x => x.Current));
            }
        }

        public IEnumerable<WhatsNewModel> List
        {
            get { return _whatsNewArray; }
        }

        public int CurrentNumber
        {
            get { return _currentNumber; }
            private set
            {
                _currentNumber = value; OnPropertyChanged(Nameof<WhatsNewPagerViewModel>.Property(x => x.CurrentNumber));
            }
        }

        public int Total { get; private set; }

        /// <summary>
        /// Total is assigned only in the constructor, so this needs no change notification.
        /// </summary>
        public bool HasMultipleItems
        {
            get { return Total > 1; }
        }

        public IEnumerable<WhatsNewModel> ReadWhatsNewItems
        {
            get { return _readWhatsNewItems; }
        }

        private void CalculatePrimaryAction()
        {
            // On the last item Close becomes primary, otherwise Next is: at 2 of 3 Next is
            // primary, at 3 of 3 Close is.
            if (CurrentNumber == Total)
            {
                IsClosePrimary = true;
                IsNextPrimary = false;
            }
            else
            {
                IsClosePrimary = false;
                IsNextPrimary = true;
            }
        }

        /// <summary>
        /// Returns to the first item without running Next, so the read list is left unchanged.
        /// </summary>
        public void ClearProgress()
        {
            CurrentNumber = 1;
            if (_whatsNewArray.Length > 0)
                Current = _whatsNewArray[0];
            _nextCommand.RaiseCanExecuteChanged();
            _backCommand.RaiseCanExecuteChanged();
            CalculatePrimaryAction();
        }

        public void Reorder()
        {
            // Sorting again uses the current HasRead values, so items whose flag has changed move
            // behind the unread ones before progress is reset.
            _whatsNewArray = Sort(_whatsNewArray).ToArray();
            OnPropertyChanged(Nameof<WhatsNewPagerViewModel>.Property(x => x.List));
            ClearProgress();
        }

        private static IEnumerable<WhatsNewModel> Sort(IEnumerable<WhatsNewModel> whatsNewCollection)
        {
            // OrderBy puts false before true, so unread items lead; LINQ ordering is stable, so
            // ties in CreatedAt keep their input order.
            return whatsNewCollection
                .OrderBy(x => x.Dto.HasRead)
                .ThenByDescending(x => x.Dto.CreatedAt);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
