/*
 * Request-and-reply command: the sender awaits WindowInfoTask, and whichever visitor handles it
 * answers through SetWindowInfo.
 */
using System.Threading.Tasks;
using GarlaTro.Magneto.Contracts;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class WindowInfoSplashControllerCommand : ISplashControllerCommand
    {
        private readonly TaskCompletionSource<IWindowInfo> _source;

        public WindowInfoSplashControllerCommand()
        {
            _source = new TaskCompletionSource<IWindowInfo>();
        }

        public Task<IWindowInfo> WindowInfoTask
        {
            get { return _source.Task; }
        }

        public void SetWindowInfo(IWindowInfo windowInfo)
        {
            Guard.ArgumentIsNotNull(windowInfo, "windowInfo");
            // TrySetResult lets only the first answer complete the task; later answers are
            // ignored.
            _source.TrySetResult(windowInfo);
        }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
