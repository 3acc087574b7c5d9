/*
 * An app's icons at three sizes as raw bytes, with the time they were last updated.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.AppIcons
{
    public interface IAppIconsInfo
    {
        string AppKey { get; }
        byte[] Icon24 { get; }
        byte[] Icon32 { get; }
        byte[] Icon64 { get; }
        DateTimeOffset LastUpdated { get; }
    }
}
