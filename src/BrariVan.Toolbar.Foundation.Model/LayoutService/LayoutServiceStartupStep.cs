/*
 * Startup step that runs the shared preferences initialization for layouts, passing the context,
 * the general preferences manager and the layout manager to the base step.
 */
using System;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.LayoutService
{
    [ManualRegistration]
    internal sealed class LayoutServiceStartupStep : PreferencesInitBaseStep, ILayoutServiceStartupStep
    {
        private static readonly ILog Log = LogManager.GetLogger<LayoutServiceStartupStep>();

        public LayoutServiceStartupStep(IToolbarContext toolbarContext, IPreferencesManager preferencesManager, ILayoutManager layoutManager)
            : base(toolbarContext, preferencesManager, layoutManager)
        {
        }

        /// <summary>
        /// Adds nothing to the base step; it only exposes Perform through
        /// ILayoutServiceStartupStep.
        /// </summary>
        public async Task Perform()
        {
            await base.Perform();
        }
    }
}
