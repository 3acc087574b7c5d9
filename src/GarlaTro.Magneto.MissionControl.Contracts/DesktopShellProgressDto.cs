/*
 * One progress report for a launch step: a message, a step kind and an optional percentage. It is
 * compared and hashed by value across all three, and == and != route through that equality.
 */
using System;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellProgressDto : IEquatable<DesktopShellProgressDto>
    {
        public DesktopShellProgressDto(string message, DesktopShellProgressKind kind, int? percentage = null)
        {
            Message = message;
            Kind = kind;
            // Null means no percentage, which IsPercentage reports. Any int is accepted, with no
            // range check.
            Percentage = percentage;
        }

        public string Message { get; private set; }

        public DesktopShellProgressKind Kind { get; private set; }

        public int? Percentage { get; private set; }

        public bool IsPercentage => Percentage.HasValue;

        public override string ToString()
        {
            return $"{{Message: {Message}, Kind: {Kind}, Percentage: {Percentage}}}";
        }

        #region Equality

        public bool Equals(DesktopShellProgressDto other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The lifted == on int? treats two nulls as equal and null versus 0 as different.
            return string.Equals(Message, other.Message) && Kind == other.Kind && Percentage == other.Percentage;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj is DesktopShellProgressDto && Equals((DesktopShellProgressDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Message contributes 0, and a null Percentage also hashes to 0. For
                // example, a null message, StepUpdated (2) and 50 give (0*397 ^ 2)*397 ^ 50 = 794
                // ^ 50 = 808.
                return ((Message != null ? Message.GetHashCode() : 0)*397 ^ (int) Kind)*397 ^ Percentage.GetHashCode();
            }
        }

        public static bool operator ==(DesktopShellProgressDto left, DesktopShellProgressDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DesktopShellProgressDto left, DesktopShellProgressDto right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
