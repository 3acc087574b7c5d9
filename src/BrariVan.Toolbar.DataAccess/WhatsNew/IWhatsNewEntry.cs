/*
 * A what's-new entry keyed by a Guid, with its channel, texts, image, app key and link; HasRead is
 * its only settable member.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.WhatsNew
{
    public interface IWhatsNewEntry
    {
        Guid Id { get; }
        WhatsNewChannelType Channel { get; }
        string Header { get; }
        string Image { get; }
        bool HasRead { get; set; }
        long CreatedAt { get; }
        IWhatsNewContent Content { get; }
        string AppKey { get; }
        string Link { get; }
    }
}
