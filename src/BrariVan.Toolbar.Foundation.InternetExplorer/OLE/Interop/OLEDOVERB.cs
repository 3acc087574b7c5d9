namespace BrariVan.Toolbar.Foundation.InternetExplorer.OLE.Interop
{
    /// <summary>
    /// OLE's predefined verbs for IOleObject.DoVerb, the ones the host uses.
    /// </summary>
    public enum OLEDOVERB
    {
        OLEIVERB_SHOW = -1,
        OLEIVERB_HIDE = -3,
        OLEIVERB_UIACTIVATE = -4,
        OLEIVERB_INPLACEACTIVATE = -5,
    }
}
