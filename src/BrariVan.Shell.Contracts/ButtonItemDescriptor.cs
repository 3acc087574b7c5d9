/*
 * Mutable value type that groups a button's command, caption, image, position and key, with no
 * checks on any member.
 */
using System.Windows.Input;

namespace BrariVan.Shell.Contracts
{
    public struct ButtonItemDescriptor
    {
        public ICommand Command { get; set; }

        public string Text { get; set; }
        public ImageDescriptor Image { get; set; }
        public long Position { get; set; }
        public string Key { get; set; }
    }
}
