/*
 * Feature categories; Description holds the display text, which is read through reflection.
 */
using System.ComponentModel;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public enum MagnetoFeatureCategories
    {
        [Description("What's New")]
        WhatsNew
    }
}
