/*
 * Icon data for one app key: raw bytes at three sizes, plus when the icons were last updated.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model.AppIcons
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
