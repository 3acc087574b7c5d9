/*
 * Holds one window's saved state and bounds for YAXLib, which writes each property as an XML
 * attribute on the class element. A null property means that value is not set.
 */
using System.Windows;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    [YAXSerializableType]
    public class WindowSetting
    {
        [YAXAttributeForClass]
        public WindowState? WindowState { get; set; }

        [YAXAttributeForClass]
        public double? Width { get; set; }

        [YAXAttributeForClass]
        public double? Height { get; set; }

        [YAXAttributeForClass]
        public double? Top { get; set; }

        [YAXAttributeForClass]
        public double? Left { get; set; }

        public override string ToString()
        {
            // Lists every field by name, with nulls printing as empty values.
            return
                $"{nameof(WindowState)}: {WindowState}, {nameof(Width)}: {Width}, {nameof(Height)}: {Height}, {nameof(Top)}: {Top}, {nameof(Left)}: {Left}";
        }
    }
}
