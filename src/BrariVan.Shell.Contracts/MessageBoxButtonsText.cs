/*
 * Plain holder for the captions of the Yes, No, OK and Cancel buttons; each caption starts out
 * null and is never checked.
 */
namespace BrariVan.Shell.Contracts
{
    public class MessageBoxButtonsText
    {
        public string YesButtonText { get; set; }

        public string NoButtonText { get; set; }

        public string OkButtonText { get; set; }

        public string CancelButtonText { get; set; }
    }
}
