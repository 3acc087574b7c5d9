/*
 * Pairs an action's metadata with the application instance that hosts it, as a value compared by
 * both parts. The constructor rejects null for either part and the setters are private, so the
 * pair is fixed after construction. Both equality operators, both Equals overloads and GetHashCode
 * depend on Host and Action together. Null operands and arguments throw ArgumentNullException
 * rather than comparing as unequal.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrariVan.Synapse.Messaging.ProtocolV1;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol
{
    internal sealed class RemoteActionMetadata : IEquatable<RemoteActionMetadata>
    {
        [NotNull]
        private ApplicationInstanceReference host;

        [NotNull]
        private ActionMetadata action;

        public RemoteActionMetadata(
            [NotNull] ApplicationInstanceReference host,
            [NotNull] ActionMetadata action)
        {
            // Rejecting nulls here is what lets the property getters treat a null backing field as
            // impossible for a constructed instance.
            if (host == null)
            {
                throw new ArgumentNullException("host", "[NullGuard] host is null.");
            }

            if (action == null)
            {
                throw new ArgumentNullException("action", "[NullGuard] action is null.");
            }

            Host = host;
            Action = action;
        }

        [NotNull]
        public ApplicationInstanceReference Host
        {
            get
            {
                // Throws instead of returning null; given the constructor guard, this branch is
                // not reached once an instance exists.
                return this.host
                           ?? throw new InvalidOperationException(
                                  "[NullGuard] Return value of property 'BrariVan.Synapse.Client.ApplicationInstanceReference BrariVan.Synapse.Client.Protocol.RemoteActionMetadata::Host()' is null.");
            }

            private set
            {
                this.host = value;
            }
        }

        [NotNull]
        public ActionMetadata Action
        {
            get
            {
                return this.action
                           ?? throw new InvalidOperationException(
                                  "[NullGuard] Return value of property 'BrariVan.Synapse.Client.ActionMetadata BrariVan.Synapse.Client.Protocol.RemoteActionMetadata::Action()' is null.");
            }

            private set
            {
                this.action = value;
            }
        }

        /// <summary>
        /// Delegates to the static object.Equals, which after its own reference and null checks
        /// calls the overridden Equals(object) on left.
        /// </summary>
        public static bool operator ==(
            [NotNull] RemoteActionMetadata left,
            [NotNull] RemoteActionMetadata right)
        {
            if (ReferenceEquals(left, null))
            {
                throw new ArgumentNullException("left", "[NullGuard] left is null.");
            }

            if (ReferenceEquals(right, null))
            {
                throw new ArgumentNullException("right", "[NullGuard] right is null.");
            }

            return Equals(left, right);
        }

        /// <summary>
        /// Negates the same comparison as ==, so for non-null operands a != b is always the
        /// opposite of a == b.
        /// </summary>
        public static bool operator !=(
            [NotNull] RemoteActionMetadata left,
            [NotNull] RemoteActionMetadata right)
        {
            if (ReferenceEquals(left, null))
            {
                throw new ArgumentNullException("left", "[NullGuard] left is null.");
            }

            if (ReferenceEquals(right, null))
            {
                throw new ArgumentNullException("right", "[NullGuard] right is null.");
            }

            return !Equals(left, right);
        }

        [NotNull]
        [SuppressMessage(
            "NullGuard.dll",
            "NullGuard.002",
            Justification = "Framework method cannot be annotated")]
        public override string ToString()
        {
            // The doubled braces are literal braces: host text H and action text A give Host: {H},
            // ActionMetadata: {A}.
            return string.Format("Host: {{{0}}}, ActionMetadata: {{{1}}}", Host, Action)
                   ?? throw new InvalidOperationException(
                          "[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.Protocol.RemoteActionMetadata::ToString()' is null.");
        }

        [SuppressMessage(
            "NullGuard.dll",
            "NullGuard.001",
            Justification = "[NullGuard] Parameter 'other' is never null")]
        public bool Equals([NotNull] RemoteActionMetadata other)
        {
            if (ReferenceEquals(other, null))
            {
                throw new ArgumentNullException("other", "[NullGuard] other is null.");
            }

            // The same reference returns true at once; otherwise both Host and Action must be
            // equal by their own Equals.
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Equals(Host, other.Host) && Equals(Action, other.Action);
        }

        [SuppressMessage(
            "NullGuard.dll",
            "NullGuard.001",
            Justification = "[NullGuard] Parameter 'obj' is never null")]
        public override bool Equals([CanBeNull] object obj)
        {
            // A null argument throws here instead of returning false, so callers must not pass
            // null.
            if (obj == null)
            {
                throw new ArgumentNullException("obj", "[NullGuard] obj is null.");
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An object of any other type compares unequal; a RemoteActionMetadata goes on to the
            // typed Equals.
            return obj is RemoteActionMetadata && Equals((RemoteActionMetadata)obj);
        }

        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so the host hash is scaled by 397 first:
            // hashes 1 and 2 give 397 ^ 2 = 399. Swapping which part has which hash therefore
            // usually changes the result. The null branches never yield 0 here, because the
            // getters throw rather than return null.
            return (Host != null ? Host.GetHashCode() : 0) * 397 ^ (Action != null ? Action.GetHashCode() : 0);
        }
    }
}
