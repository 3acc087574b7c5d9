/*
 * Leaf metadata holding a WPF input gesture, such as a key with modifiers, with equality and
 * hashing passed to the gesture itself. Whether two hotkeys count as equal therefore depends on
 * how the concrete InputGesture type overrides Equals and GetHashCode. Without such overrides,
 * only the same gesture instance matches.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using System.Windows.Input;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about hotkey.
    /// </summary>
    [Serializable]
    [DataContract(Name = "HotkeyMetadata", Namespace = "autobahn")]
    public sealed class HotkeyMetadata :
        BaseLeafMetadata,
        IEquatable<HotkeyMetadata>
    {
        [DataMember(Name = "gesture", IsRequired = true, Order = 0)]
        private readonly InputGesture _inputGesture;

        /// <summary>
        /// Returns a new <see cref="HotkeyMetadata"/> type.
        /// </summary>
        /// <param name="inputGesture">The input gesture.</param>
        public HotkeyMetadata(InputGesture inputGesture)
        {
            Guard.ArgumentIsNotNull(inputGesture, nameof(inputGesture));
            _inputGesture = inputGesture;
        }

        /// <summary>
        /// Gets the input gesture.
        /// </summary>
        public InputGesture InputGesture => _inputGesture;

        public override bool Equals(object obj) => Equals(obj as HotkeyMetadata);

        public bool Equals(HotkeyMetadata other)
        {
            if (other is null)
            {
                return false;
            }
            // The stored gesture's Equals is called with the other gesture, so hashing below must
            // follow the same gesture to stay consistent.
            return other._inputGesture.Equals(_inputGesture);
        }

        public override int GetHashCode() => _inputGesture.GetHashCode();

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
