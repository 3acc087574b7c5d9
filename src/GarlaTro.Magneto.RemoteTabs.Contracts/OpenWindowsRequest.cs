using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
    public class OpenWindowsRequest
    {
        /// <summary>
        /// Shared instance with public setters, so assigning its properties changes it for every
        /// user.
        /// </summary>
        public static readonly OpenWindowsRequest Empty = new OpenWindowsRequest
        {
            SavedWindows = new WindowDto[0],
            RunningWindows = new WindowDto[0],
        };

        /// <summary>
        /// Defaults apply only to locally built requests. Deserialized ones skip this constructor
        /// and can carry null sequences.
        /// </summary>
        public OpenWindowsRequest()
        {
            // Any IEnumerable can be assigned; the serializer enumerates it when sending.
            SavedWindows = Enumerable.Empty<WindowDto>();
            RunningWindows = Enumerable.Empty<WindowDto>();
        }

        /// <summary>
        /// Layout of windows that are restored from a previously saved layout
        /// </summary>
        [DataMember]
        public IEnumerable<WindowDto> SavedWindows { get; set; }

        /// <summary>
        /// Layout of windows that are already running and are just restored
        /// </summary>
        [DataMember]
        public IEnumerable<WindowDto> RunningWindows { get; set; }


        /// <summary>
        /// This is the refracted version of the "WorkspaceUpdateMode" ("Do not use default positioning strategy" when its value is false, and if its value is true, then "Use default positioning strategy")
        /// </summary>
        [DataMember]
        public bool UseDefaultPositionStrategy { get; set; }

        [DataMember]
        public AreaAppDetails AreaAppDetails { get; set; }

        [DataMember]
        public bool StealFocus { get; set; }
    }
}
