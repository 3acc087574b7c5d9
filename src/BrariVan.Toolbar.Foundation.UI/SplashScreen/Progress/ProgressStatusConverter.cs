/*
 * Builds the splash status line from a step's text, an optional percentage in brackets and a
 * trailing ellipsis. For example, a step text of "Authenticating" with 40 gives "Authenticating
 * (40%)...", and with no percentage it gives "Authenticating...". An exception from the step
 * converter for an unmapped step passes straight through.
 */
namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    internal class ProgressStatusConverter : IConverter<IProgressStatus, string>
    {
        private readonly IConverter<ProgressStep, string> _progressStepConverter;

        public ProgressStatusConverter(IConverter<ProgressStep, string> progressStepConverter)
        {
            Argument.RequireNotNull(progressStepConverter, nameof(progressStepConverter));

            _progressStepConverter = progressStepConverter;
        }

        public string Convert(IProgressStatus value)
        {
            var resultMessage = _progressStepConverter.Convert(value.CurrentStep);

            var progressPercentage = value.ProgressPercentage;
            if (progressPercentage != null)
            {
                resultMessage += string.Format(" ({0}%)", progressPercentage);
            }

            resultMessage += "...";

            return resultMessage;
        }
    }
}
