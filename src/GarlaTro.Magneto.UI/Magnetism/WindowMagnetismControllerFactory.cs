/*
 * Builds one magnetism controller per window component. Each WindowMagnetismController shares the
 * factory's single repository and is wrapped in DpiWindowMagnetismControllerDecorator with the
 * windows API, so callers receive the decorator rather than the bare controller.
 */
using GarlaTro.Magneto.UI.Windows;
using BrariVan.Common;
using GarlaTro.UI.WinAPI;

namespace GarlaTro.Magneto.UI.Magnetism
{
    //////////////////////////////////////////////////////////////////////////////////
    //
    // WindowMagnetismControllerFactory.
    //
    //////////////////////////////////////////////////////////////////////////////////
    internal sealed class WindowMagnetismControllerFactory : IFactory<IMagnetoWindowComponent, IWindowMagnetismController>
    {
        private readonly IWindowGroupRepository _repository;
        private readonly IWindowsApi _api;

        public WindowMagnetismControllerFactory(IWindowGroupRepository repository, IWindowsApi api)
        {
            Guard.ArgumentIsNotNull(api, "api");
            Guard.ArgumentIsNotNull(repository, "repository");

            _repository = repository;
            _api = api;
        }

        #region IFactory<IMagnetoWindowComponent,IWindowMagnetismController> Members

        /// <summary>
        /// A null component is rejected here, before the controller's own guard would run.
        /// </summary>
        public IWindowMagnetismController Create(IMagnetoWindowComponent param)
        {
            Guard.ArgumentIsNotNull(param, "param");
            return new DpiWindowMagnetismControllerDecorator(new WindowMagnetismController(param, _repository), _api);
        }

        #endregion
    }
}
