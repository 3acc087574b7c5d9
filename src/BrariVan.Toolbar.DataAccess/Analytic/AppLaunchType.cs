/*
 * Kinds of application launch, each with an EnumMember value spelled the same as the member name,
 * so renaming a member in code leaves its serialized value unchanged.
 */
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.DataAccess.Analytic
{
    public enum AppLaunchType
    {
        [EnumMember(Value = "DotNet")]
        DotNet,
        [EnumMember(Value = "Java")]
        Java,
        [EnumMember(Value = "PackagedJava")]
        PackagedJava,
        [EnumMember(Value = "Web")]
        Web,
        [EnumMember(Value = "PreInstalled")]
        PreInstalled,
        [EnumMember(Value = "MagnetoBundle")]
        MagnetoBundle,
        [EnumMember(Value = "MagnetoEntryPoint")]
        MagnetoEntryPoint,
        [EnumMember(Value = "Electron")]
        Electron
    }
}
