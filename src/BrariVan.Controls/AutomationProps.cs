/*
 * Exposes the UI Automation id of a Visual through two accessor pairs that both read and write the
 * same AutomationProperties.AutomationId value.
 */
using System.Windows.Automation;
using System.Windows.Media;

namespace BrariVan.Controls
{
    public class AutomationProps
    {
        public static void SetAutomationId(Visual element, string value)
        {
            AutomationProperties.SetAutomationId(element, value);
        }

        public static string GetAutomationId(Visual element)
        {
            return AutomationProperties.GetAutomationId(element);
        }

        /// <summary>
        /// Writes the automation id itself, so a VisualTemplateId set here overwrites any
        /// AutomationId, and vice versa.
        /// </summary>
        public static void SetVisualTemplateId(Visual element, string value)
        {
            AutomationProps.SetAutomationId(element, value);
        }

        public static string GetVisualTemplateId(Visual element)
        {
            return AutomationProps.GetAutomationId(element);
        }
    }
}
