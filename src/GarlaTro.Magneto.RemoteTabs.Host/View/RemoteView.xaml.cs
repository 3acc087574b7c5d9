namespace GarlaTro.Magneto.RemoteTabs.Host.View
{
    /// <summary>
    /// The content view of a remote tab; its data context is the tab's <c>IRemoteViewVm</c>.
    /// </summary>
    internal partial class RemoteView
    {
        public RemoteView()
        {
            InitializeComponent();
        }
    }
}
