using System.Threading.Tasks;
using System.Windows;

namespace GarlaTro.Magneto.UI.MessageBox
{
    /// <summary>
    /// A shown message box: its result once the user answers, and closing it.
    /// </summary>
    internal interface IMagnetoMessageBoxViewModel
    {
        Task<MessageBoxResult> GetResultAsync();

        void Close();
    }
}
