/*
 * Maps string keys to WindowSetting values, serialized by YAXLib as a Windows element with one
 * Window element per pair.
 */
using System.Collections.Generic;
using YAXLib;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
    public class WindowSettings
    {
        /// <summary>
        /// The key becomes an attribute of each Window element, and the setting is written as that
        /// element's content.
        /// </summary>
        [YAXSerializeAs("Windows")]
        [YAXDictionary(EachPairName = "Window", KeyName = "Key", ValueName = "Values",
            SerializeKeyAs = YAXNodeTypes.Attribute, SerializeValueAs = YAXNodeTypes.Content)]
        public Dictionary<string, WindowSetting> Windows { get; set; }
    }
}
