/*
 * Pairs the name of a oneof group with the member field names passed in; only the group name is
 * exposed.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes
{
    internal class OneOfInfo
    {
        #region properies

        public string OneOfRuleName { get; }

        #endregion

        #region fields

        private readonly List<string> _fields;

        #endregion

        #region constructor

        public OneOfInfo(string oneOfRuleName, List<string> fields)
        {
            _fields = fields;
            OneOfRuleName = oneOfRuleName;
        }

        #endregion
    }
}
