/*
 * Prerequisite typed as a string array, created with both the Distinct and RegisterOnce options
 * set.
 */
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    public sealed class DynamicModulePrerequisite : Prerequisite<string[]>
    {
        public DynamicModulePrerequisite()
            : base(PrerequisiteOptions.Distinct | PrerequisiteOptions.RegisterOnce)
        {
            
        }
    }
}
