/*
 * Holds two ComponentResourceKey values, scoped to CommonZoomControls, for looking up the default
 * zoom control template and style.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    public class CommonZoomControls
    {
        public static readonly ResourceKey DefaultZoomControlTemplateKey = new ComponentResourceKey(typeof (CommonZoomControls), 
            "DefaultZoomControlTemplate");

        public static readonly ResourceKey DefaultZoomControlStyleKey = new ComponentResourceKey(typeof(CommonZoomControls),
            "DefaultZoomControlStyle");
    }
}
