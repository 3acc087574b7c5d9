/*
 * Returns the launch steps as an IEnumerable sequence.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    public interface ILaunchStepProvider
    {
        IEnumerable<ILaunchStep> LaunchSteps();
    }
}
