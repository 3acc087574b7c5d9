/*
 * Identifies a script context by browser id, frame name and a main-frame flag. It uses value
 * equality over all three fields, so equal ids can serve as the same dictionary key.
 */
using System;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
  /// <summary>
  /// The CEF context id equivalent.
  /// </summary>
  public sealed class WebView2ContextId
  {
    public int BrowserId { get; }
    public string FrameName { get; }
    public bool IsMain { get; }

    public WebView2ContextId(int browserId, string frameName, bool isMain)
    {
      BrowserId = browserId;
      // A null frame name becomes empty, so GetHashCode never dereferences null and null compares
      // equal to "".
      FrameName = frameName ?? string.Empty;
      IsMain = isMain;
    }

    public override string ToString()
    {
      // For example, browser 7 with frame "child" gives "7:child-Main" when main and "7:child"
      // otherwise.
      return $"{BrowserId}:{FrameName}" + (IsMain ? "-Main" : "");
    }

    private bool Equals(WebView2ContextId other)
    {
      return BrowserId == other.BrowserId
        && string.Equals(FrameName, other.FrameName, StringComparison.Ordinal)
        && IsMain == other.IsMain;
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((WebView2ContextId)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = BrowserId;
        // Combines the same three fields that Equals compares, by multiply-and-xor; unchecked lets
        // the multiplication wrap on overflow.
        hashCode = (hashCode * 397) ^ FrameName.GetHashCode();
        hashCode = (hashCode * 397) ^ IsMain.GetHashCode();
        return hashCode;
      }
    }
  }
}
