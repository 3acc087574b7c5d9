using System.Linq;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;
using Newtonsoft.Json;
using GarlaTro.UI.Contracts.Layout;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Represents the layout of an application
    /// </summary>
    [DataContract]
    public class LayoutMenuDto : ILayoutMenuDto
    {
        [DataMember]
        public string Title { get; set; }

        /// <summary>
        /// Id of active window
        /// </summary>
        [DataMember]
        public UiKey ActiveWindowId { get; set; }
        /// <summary>
        /// Title of active window
        /// </summary>
        [DataMember]
        public string ActiveWindowTitle { get; set; }
        /// <summary>
        /// Has no DataMember, so it is not sent; a received instance always reads false.
        /// </summary>
        public bool ActiveWindowIsTopmost { get; set; }

        /// <summary>
        /// Workspace title
        /// </summary>
        [DataMember]
        public string WorkspaceName { get; set; }

        /// <summary>
        /// Entries of the running windows
        /// </summary>
        [DataMember]
        public WindowMenuEntryDto[] RunningWindows { get; set; }

        /// <summary>
        /// Entries of the running windows
        /// </summary>
        [DataMember]
        public WindowMenuEntryDto[] MyWindows { get; set; }

        /// <summary>
        /// Id of the active layout
        /// </summary>
        [DataMember]
        public UiKey ActiveLayoutId { get; set; }

        /// <summary>
        /// Layouts of the host
        /// </summary>
        [DataMember]
        public ILayoutMenuEntryDto[] Layouts { get; set; }

        /// <summary>
        /// Entries of the running windows
        /// </summary>
        IWindowMenuEntryDto[] ILayoutMenuDto.RunningWindows
        {
            // Copies into a new array on each read. Enumerable.Cast throws ArgumentNullException
            // if RunningWindows is null.
            get { return RunningWindows.Cast<IWindowMenuEntryDto>().ToArray(); }
        }

        /// <summary>
        /// Entries of the running windows
        /// </summary>
        IWindowMenuEntryDto[] ILayoutMenuDto.MyWindows
        {
            // Same rule as RunningWindows: MyWindows must be set before this is read.
            get { return MyWindows.Cast<IWindowMenuEntryDto>().ToArray(); }
        }
    }
}
