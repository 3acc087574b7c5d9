/*
 * Flag set of extra links in a feedback message. The values are powers of two so several can
 * combine, e.g. OpenSettings | SendOrOpenLogs = 3.
 */
using System;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.MessageBox {
  [Flags]
  public enum FeedbackLinks {
    None = 0,

    OpenSettings = 1,
    SendOrOpenLogs = 2,
    OpenLastLogsArchive = 4,
    ShowSupportChat = 8,
    OpenContacts = 16
  }
}
