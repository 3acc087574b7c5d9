using System.Windows;

namespace GarlaTro.Magneto.UI.MessageBox
{
    /// <summary>
    /// What a message box shows: caption, image, buttons and their texts, the default result and
    /// its content.
    /// </summary>
    internal interface IMagnetoMessageBoxParameters
    {
        string Caption { get; }

        MessageBoxResult DefaultResult { get; }

        string ButtonOkText { get; }

        string ButtonYesText { get; }

        string ButtonNoText { get; }

        string ButtonCancelText { get; }

        MessageBoxButton Buttons { get; }

        MessageBoxImage Image { get; }

        bool WithCopyInfo { get; }

        object GetContent();

        void Callback(MessageBoxResult result);
    }
}
