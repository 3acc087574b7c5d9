using BrariVan.Toolbar.Applications.Contracts;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.UI.SplashScreen.Progress
{
    /// <summary>
    /// Takes the information about startup of app, and creates steps that will be there presented to the user
    /// Because there are a lot of possible combinations, it's nice to have one place where this logic resides.
    /// </summary>
    internal interface IPlannedStepsFactory
    {
        /// <summary>
        /// Entries may be null where a step does not apply to this progress type.
        /// </summary>
        IEnumerable<PlannedStep?> Create(ProgressType progressType);
    }
}
