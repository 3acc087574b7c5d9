/*
 * Creates the shell's file open dialog as a COM object and keeps its default options, adding
 * folder picking and file-system-only. It applies the title and starting folder when given, then
 * shows the dialog modally over the owner handle. Cancel returns false with the initial directory.
 * Any other failing HRESULT throws. Success reads the chosen item's file system path. The dialog
 * object is released in finally on every path. The nested COM declarations are called by vtable
 * slot, so their method order must match the native interfaces.
 */
using System;
using System.Runtime.InteropServices;

namespace BrariVan.Toolbar.WebApps.UI.Download.Dialogs
{
    /// <summary>
    /// Folder picker built on the Vista common item dialog (IFileOpenDialog with FOS_PICKFOLDERS).
    /// It throws where that COM dialog is missing; FolderSelectDialogProvider then falls back.
    /// </summary>
    public class ModernFolderSelectDialogProvider
    {
        /// <summary>
        /// Option flags and the display-name kind, as defined by the Windows shell API. They are
        /// ORed into the dialog's existing options below.
        /// </summary>
        private const uint FOS_PICKFOLDERS = 0x20;
        private const uint FOS_FORCEFILESYSTEM = 0x40;
        private const uint SIGDN_FILESYSPATH = 0x80058000;
        /// <summary>
        /// The HRESULT the dialog's Show returns when the user cancels. It is compared before
        /// ThrowExceptionForHR, so cancel never becomes an exception.
        /// </summary>
        private const int ERROR_CANCELLED = unchecked((int)0x800704C7);

        public ShowDialogResult Show(string initialDirectory, string title, IntPtr ownerHandle)
        {
            // Instantiating the ComImport class creates the COM object from its class id, and the
            // cast queries for IFileOpenDialog. Where either is unavailable, this line throws
            // before the try.
            var dialog = (IFileOpenDialog)new FileOpenDialogRcw();
            try
            {
                // Options are read first so the dialog's defaults are kept and only the two flags
                // are added.
                dialog.GetOptions(out var options);
                dialog.SetOptions(options | FOS_PICKFOLDERS | FOS_FORCEFILESYSTEM);
                if (!string.IsNullOrEmpty(title))
                    dialog.SetTitle(title);
                if (!string.IsNullOrEmpty(initialDirectory))
                {
                    var itemId = typeof(IShellItem).GUID;
                    // A nonzero HRESULT, for example for a path that does not exist, silently
                    // skips SetFolder, and the dialog opens at its own default location.
                    if (SHCreateItemFromParsingName(initialDirectory, IntPtr.Zero, ref itemId, out var folder) == 0)
                        dialog.SetFolder(folder);
                }

                // Show is declared PreserveSig, so it returns the HRESULT instead of throwing, and
                // cancel can be told apart from real errors.
                int hr = dialog.Show(ownerHandle);
                if (hr == ERROR_CANCELLED)
                    return new ShowDialogResult(false, initialDirectory);
                Marshal.ThrowExceptionForHR(hr);

                dialog.GetResult(out var item);
                // FOS_FORCEFILESYSTEM limits the picks to items with a file system path, which is
                // what SIGDN_FILESYSPATH asks for here.
                item.GetDisplayName(SIGDN_FILESYSPATH, out var path);
                return new ShowDialogResult(true, path);
            }
            finally
            {
                // Runs after both returns and any exception, so the dialog's COM reference is
                // always released.
                Marshal.ReleaseComObject(dialog);
            }
        }

        /// <summary>
        /// PreserveSig makes the HRESULT the return value. A zero result means the shell item was
        /// created.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = true)]
        private static extern int SHCreateItemFromParsingName(string path, IntPtr bindContext, ref Guid riid, out IShellItem item);

        [ComImport, Guid("DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7")]
        private class FileOpenDialogRcw
        {
        }

        [ComImport, Guid("d57c7288-d4ad-4768-be02-9d969532d960"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IFileOpenDialog
        {
            [PreserveSig] int Show(IntPtr parent);
            void SetFileTypes();
            void SetFileTypeIndex(uint index);
            void GetFileTypeIndex(out uint index);
            void Advise();
            void Unadvise();
            void SetOptions(uint options);
            void GetOptions(out uint options);
            void SetDefaultFolder(IShellItem item);
            void SetFolder(IShellItem item);
            void GetFolder(out IShellItem item);
            void GetCurrentSelection(out IShellItem item);
            void SetFileName([MarshalAs(UnmanagedType.LPWStr)] string name);
            void GetFileName([MarshalAs(UnmanagedType.LPWStr)] out string name);
            void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string title);
            void SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string text);
            void SetFileNameLabel([MarshalAs(UnmanagedType.LPWStr)] string label);
            void GetResult(out IShellItem item);
        }

        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItem
        {
            void BindToHandler();
            void GetParent();
            void GetDisplayName(uint sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string name);
        }
    }
}
