/*
 * Declares an empty marker attribute that can only be applied to assemblies.
 */
using System;
using System.Reflection;

namespace GarlaTro.Magneto.MissionControl.Assembly
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ReferencedLibraryAttribute : Attribute
    {

    }
}
