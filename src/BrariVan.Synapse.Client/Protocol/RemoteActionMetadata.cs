/*
 * Pairs a host application instance with one action's metadata and gives the pair value equality.
 * Two pairs are equal when both hosts and both actions compare equal, and the operators and the
 * hash code follow the same rule.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol
{
  public sealed class RemoteActionMetadata : IEquatable<RemoteActionMetadata>
  {
    public RemoteActionMetadata(ApplicationInstanceReference host, ActionMetadata action)
    {
      Host = host;
      Action = action;
    }

    public ApplicationInstanceReference Host { get; private set; }
    public ActionMetadata Action { get; private set; }

    public static bool operator ==(RemoteActionMetadata left, RemoteActionMetadata right)
    {
      return Equals(left, right);
    }

    public static bool operator !=(RemoteActionMetadata left, RemoteActionMetadata right)
    {
      return !Equals(left, right);
    }

    public override string ToString()
    {
      return $"Host: {{{Host}}}, ActionMetadata: {{{Action}}}";
    }

    #region Equality members

    public bool Equals(RemoteActionMetadata other)
    {
      // The cast to object makes this a plain reference null check; without it the overloaded ==
      // would be called and would recurse.
      if ((object) other == null)
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return Equals(Host, other.Host) && Equals(Action, other.Action);
    }

    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }

      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      return obj is RemoteActionMetadata && Equals((RemoteActionMetadata) obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // A null part counts as 0. For example, a null host with an action hash of 5 gives 0*397 ^
        // 5 = 5. The unchecked block lets the multiplication wrap instead of throwing.
        return ((Host != null
                   ? Host.GetHashCode()
                   : 0)*397) ^ (Action != null
                                  ? Action.GetHashCode()
                                  : 0);
      }
    }

    #endregion
  }
}
