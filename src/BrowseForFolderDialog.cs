using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace PelsaNo.ComicBookArchiveReader {
    /// <summary>
    /// Lets a WPF window pick a folder through the Windows Forms FolderBrowserDialog.
    /// </summary>
    public class BrowseForFolderDialog {

        /// <summary>
        /// Shown as the dialog's description above the folder tree.
        /// </summary>
        public string Title { get; set; }

        public string SelectedFolder { get; private set; }

        /// <summary>
        /// Returns true with SelectedFolder set when a folder is picked, false when cancelled.
        /// </summary>
        public bool? ShowDialog(Window owner) {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog()) {
                dialog.Description = this.Title;

                // The Windows Forms dialog takes its owner as a window handle, so the WPF window's
                // handle is wrapped for the time the dialog is shown.
                NativeWindow ownerWindow = new NativeWindow();
                ownerWindow.AssignHandle(new WindowInteropHelper(owner).Handle);
                try {
                    if (dialog.ShowDialog(ownerWindow) != DialogResult.OK) {
                        return false;
                    }
                } finally {
                    ownerWindow.ReleaseHandle();
                }

                this.SelectedFolder = dialog.SelectedPath;
                return true;
            }
        }
    }
}
