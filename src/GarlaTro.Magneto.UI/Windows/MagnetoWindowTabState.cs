/*
 * Serializable record of whether a window tab was active, stored under the data contract name
 * MagnetoWindowTab.
 */
using System.Runtime.Serialization;

namespace GarlaTro.Magneto.UI.Windows
{
    [DataContract(Name = "MagnetoWindowTab")]
    internal class MagnetoWindowTabState
    {
        /// <summary>
        /// The member is optional, so stored data without IsActive deserializes with the field left
        /// false.
        /// </summary>
        [DataMember(Name = "IsActive", Order = 0, IsRequired = false)]
        private readonly bool _isActive;

        public MagnetoWindowTabState(bool isActive)
        {
            _isActive = isActive;
        }

        public bool IsActive
        {
            get { return _isActive; }
        }
    }
}
