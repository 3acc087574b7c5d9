/*
 * Value key that pairs a family key with an owner window handle, so per-family and per-owner state
 * can be found in a dictionary; two keys are equal only when both the handle and the family key
 * match, and the hash combines the same two values.
 */
using System;
using BrariVan.Common.Helpers;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Windows.Strategies
{
    internal struct FamilyAndOwnerWindowKey : IEquatable<FamilyAndOwnerWindowKey>
    {
        private readonly IntPtr _windowHandle;

        private readonly UiKey _familyKey;

        /// <summary>
        /// A null window becomes IntPtr.Zero, so every key built from a null window in one family
        /// compares equal.
        /// </summary>
        public FamilyAndOwnerWindowKey(UiKey familyKey, IWindow window) : this(familyKey, window != null ? window.Handle : IntPtr.Zero)
        {
        }

        public FamilyAndOwnerWindowKey(UiKey familyKey, IntPtr windowHandle)
        {
            _familyKey = familyKey;
            _windowHandle = windowHandle;
        }

        public bool Equals(FamilyAndOwnerWindowKey other) => _windowHandle == other._windowHandle && _familyKey == other._familyKey;

        public override bool Equals(object obj) => obj is FamilyAndOwnerWindowKey && Equals((FamilyAndOwnerWindowKey)obj);

        public override int GetHashCode() => HashCodeHelper.GetHashCode(_windowHandle, _familyKey);
    }
}
