namespace GarlaTro.UI.WinAPI
{
    /// <summary>
    /// Object identifier of a win event; callers pass it through without naming any.
    /// </summary>
    public enum WinEventObjectId
    {
    }
}
