/*
 * Gives a window an automation peer that reports no children, so UI automation sees the window but
 * none of its content.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    public class FakeWindowsPeer : WindowAutomationPeer
    {
        public FakeWindowsPeer(Window window) : base(window)
        {
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            return null;
        }
    }
}
