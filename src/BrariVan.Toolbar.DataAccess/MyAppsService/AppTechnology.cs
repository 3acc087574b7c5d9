/*
 * App technologies, with serialized names set by EnumMember; for example, DesktopShellBundle
 * serializes as "DSBundle". Plugin, MultiConfigNet and MultiConfigDesktopShell have no attribute,
 * so serializers that honor EnumMember fall back to their member names.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.MyAppsService
{
    public enum AppTechnology
    {
        [EnumMember( Value = ".Net" )]
        DotNet,

        [EnumMember( Value = "Java" )]
        Java,

        [EnumMember( Value = "Web" )]
        Web,

        [EnumMember( Value = "Native" )]
        Native,

        [EnumMember( Value = "DSBundle" )]
        DesktopShellBundle,

        [EnumMember( Value = "DSEntryPoint" )]
        DesktopShellEntryPoint,

        [EnumMember( Value = "Electron" )]
        Electron,
        
        [EnumMember( Value = "Tile" )]
        Tile,

        [EnumMember( Value = "Lens" )]
        Lens,

        [EnumMember( Value = "Template" )]
        Template,

        Plugin,

        MultiConfigNet,

        MultiConfigDesktopShell
    }
}
