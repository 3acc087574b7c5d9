/*
 * Holds the two resource keys under which the Accordion's collapsed and expanded templates are
 * looked up; each key pairs an owner type with a string id, so XAML must use that same pair.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

using Autobahnn = BrariVan.Controls.Accordion;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Shared resources for Accordion control.
	/// </summary>
	public static class CommonAccordion
	{
		public static readonly ResourceKey CollapsedAccordionTemplateKey = new ComponentResourceKey(typeof(Autobahnn.Accordion), "CollapsedAccordionTemplateKey");
		public static readonly ResourceKey ExpandedAccordionTemplateKey = new ComponentResourceKey(typeof(Autobahnn.Accordion), "ExpandedAccordionTemplateKey");
	}
}
