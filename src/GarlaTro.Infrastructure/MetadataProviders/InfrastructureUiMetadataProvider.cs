/*
 * Registers the desktop UI side of the infrastructure: a browse service plus the printing and
 * print-preview pieces. RegisterPrinting adds a DocumentViewer view built as a factory under
 * PrintPreviewKey. It also registers serializers, dialog, report and printing services. A
 * printing-specific exception strategy is bound to a private keyed prerequisite, and the report
 * publisher and printing system get it in place of their default exception dependency.
 */
using System.Drawing.Printing;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Xps.Serialization;
using BrariVan.Common;
using BrariVan.Infrastructure.Contracts;
using BrariVan.Infrastructure.Contracts.Printing;
using BrariVan.Scaffolding;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Application;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Infrastructure.Printing;
using GarlaTro.UI.Contracts;

namespace GarlaTro.Infrastructure.MetadataProviders
{
    internal sealed class InfrastructureUiMetadataProvider : BaseRegistrationMetadataProvider
    {
        #region Constant Fields

        /// <summary>
        /// The key under which RegisterPrinting registers the print-preview view factory.
        /// </summary>
        public static readonly UiKey PrintPreviewKey = UiKey.Create("PrintPreviewWindow");
        #endregion

        #region Fields

        /// <summary>
        /// Keyed by this class; the same instance both registers the printing exception strategy
        /// and overrides the dependency of services that should use it.
        /// </summary>
        private readonly Prerequisite<IExceptionHandlingStrategy> _printingExceptionStrategyPrerequisite =
            new KeyedPrerequisite<InfrastructureUiMetadataProvider, IExceptionHandlingStrategy>();
        #endregion

        #region Methods

        protected override void Initialize()
        {
            Register<IBrowseService, BrowseService>();
            RegisterPrinting();
        }

        /// <summary>
        /// The converter is built once and captured by the lambda, so every PrinterService made
        /// from PrintingSettings shares it.
        /// </summary>
        private static IFactory<PrintingSettings, IPrinterService> CreatePrinterFactory()
        {
            var converter = new PrintingSettingsConverter();
            return new DelegateFactory<PrintingSettings, IPrinterService>(settings => new PrinterService(converter.Create(settings)));
        }

        private void RegisterPrinting()
        {
            // The content delegate returns the parameter itself, so the caller supplies a ready
            // DocumentViewer rather than having one constructed.
            var builder = new ViewBuilder().WithContent<DocumentViewer, DocumentViewer>((context, controller, param) => param).WithStyle(ViewStyle.Primary).AsFactory(PrintPreviewKey);
            RegisterBuilder(Builders.WithDesktop().AddView<DocumentViewer, IViewController, IPrerequisiteCallbackContext, ViewBuilder<DocumentViewer>>(builder));

            RegisterSingleton<IClipboardHtmlSerializer, ClipboardHtmlSerializer>();
            RegisterSingleton<IReportSerializer, ReportSerializer>();
            RegisterSingleton<IPrintDialogService, PrintDialogService>();

            // The viewer factory receives the UI scheduler and the suppressed exception strategy
            // instead of its default dependencies.
            RegisterSingleton<IDocumentViewerFactory, DocumentViewerFactory>()
                .WithDependencyOverride(WellKnownUiPrerequisites.UiScheduler)
                .WithDependencyOverride(WellKnownExceptionStrategies.Suppressed);

            RegisterSingleton<IReportService, ReportPublisherService>().WithDependencyOverride(WellKnownUiPrerequisites.UiTaskFactory)
                .WithDependencyOverride(_printingExceptionStrategyPrerequisite);

            // Besides this factory taking System.Drawing PrinterSettings, a singleton factory
            // taking PrintingSettings is registered below; both yield IPrinterService.
            RegisterFactory<PrinterSettings, IPrinterService, PrinterService>();
            RegisterSingleton<IPrintingSystem, PrintingSystem>().WithDependencyOverride(_printingExceptionStrategyPrerequisite);
            RegisterSingleton(CreatePrinterFactory);
            // The first lambda resolves the message-box builder and the suppressed strategy from
            // the container into an anonymous object. The second builds the printing strategy from
            // them, and the result is bound to the private prerequisite.
            RegisterSingleton(container => new
                                           {
                                               messageBoxAdapter = container.Get<IMessageBoxBuilder>(),
                                               suppressStrategy = container.Get<IExceptionHandlingStrategy>(WellKnownExceptionStrategies.Suppressed)
                                           },
                              context => new PrintingExceptionHandlingStrategy(context.suppressStrategy, context.messageBoxAdapter))
                .Handles(_printingExceptionStrategyPrerequisite);
        }
        #endregion
    }
}
