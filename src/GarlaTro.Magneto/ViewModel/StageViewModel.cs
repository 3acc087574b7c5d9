/*
 * Holds display text for one splash stage. An indefinite stage has only a message, while a finite
 * stage also shows a whole-number percentage and a "current of target" detail line. Update
 * recomputes both from new progress against the target captured at construction, and each property
 * setter raises PropertyChanged through the base class when its value changes.
 */
using System;
using System.Linq.Expressions;

using GarlaTro.Magneto.Contracts;


namespace GarlaTro.Magneto.ViewModel
{
    internal sealed class StageViewModel : BaseViewModel, IStageViewModel
    {
        /// <summary>
        /// Fixed at construction so each later Update reports against the original target; the
        /// indefinite constructor leaves them at 0 and null.
        /// </summary>
        private readonly float _targetValue;

        private readonly string _targetUnits;

        private string _message;

        private string _progressValue;

        private int _progressRaw;

        private string _detailedProgress;

        public StageViewModel(string message)
        {
            Message = message;
            Type = StageType.Indefinite;
        }

        public StageViewModel(string message, IUnitProgress initialProgress, IUnitProgress targetProgress)
        {
            Message = message;
            ProgressRaw = GetProgress(initialProgress.Percentage);
            _targetValue = targetProgress.Value;
            _targetUnits = targetProgress.Units;
            SetDetails(initialProgress.Value, initialProgress.Units, targetProgress.Value, targetProgress.Units);
            Type = StageType.Finite;
        }

        public string Message
        {
            get { return _message; }
            private set { SetValue(ref _message, value, "Message"); }
        }

        public string ProgressValue
        {
            get { return _progressValue; }
            private set { SetValue(ref _progressValue, value, "ProgressValue"); }
        }

        public int ProgressRaw
        {
            get { return _progressRaw; }
            private set
            {
                SetValue(ref _progressRaw, value, "ProgressRaw");
                // ProgressValue is rebuilt on every set, so the percent text always follows the
                // raw number: for example, 45 becomes "45%".
                ProgressValue = FormatProgress(value);
            }
        }

        public string DetailedProgressValue
        {
            get { return _detailedProgress; }
            private set { SetValue(ref _detailedProgress, value, "DetailedProgressValue"); }
        }

        public StageType Type { get; private set; }

        public void Update(IUnitProgress progress)
        {
            ProgressRaw = GetProgress(progress.Percentage);
            SetDetails(progress.Value, progress.Units, _targetValue, _targetUnits);
        }

        private static string FormatProgress(int intProgress)
        {
            return intProgress.ToString() + "%";
        }

        private static int GetProgress(float progress)
        {
            // Treats the input as a fraction from 0 to 1 and truncates toward zero: 0.456 gives
            // 45.6, which is stored as 45.
            return (int)(progress * 100);
        }

        private void SetDetails(float value, string currentUnits, float targetValue, string targetUnits)
        {
            // Both amounts are truncated to integers, so 12.7 MB against a 100 MB target reads "12
            // MB of 100 MB".
            DetailedProgressValue = string.Format("{0} {1} of {2} {3}", ((int)value), currentUnits, ((int)targetValue), targetUnits);
        }
    }
}
