/*
 * Builds a zip-format comic book archive (.cbz) from images in a window with two modes: importing
 * every image in one folder, or a manual list the user fills, reorders and prunes. The starting
 * mode comes from a stored setting; otherwise the user picks one on a selection panel. Manual mode
 * keeps each image path in a list item, copies the files into a temporary folder under numbered
 * names and then compresses them. Folder mode passes the found paths straight to the shared
 * GenerateArchive helper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using SharpSevenZip;

namespace PelsaNo.ComicBookArchiveReader {
    /// <summary>
    /// Interaction logic for CreateArchive.xaml
    /// </summary>
    public partial class CreateArchive : Window {

        public CreateArchive() {
            InitializeComponent();

            // Set display mode based on Default Setting
            CreateArchiveMode mode = (CreateArchiveMode)Enum.Parse(typeof(CreateArchiveMode), App.Settings.CreateArchiveMode);
            // Folder and Manual hide the mode selection panel and show their own panel at once.
            // Any other value leaves the panels as the markup sets them, so the user chooses on
            // the selection panel. Enum.Parse throws if the stored setting is not a member name.
            switch (mode) {
                case CreateArchiveMode.Folder: {
                        pnlModeSelection.Visibility = Visibility.Collapsed;
                        pnlFolderSelectionMode.Visibility = Visibility.Visible;
                        break;
                    }

                case CreateArchiveMode.Manual: {
                        pnlModeSelection.Visibility = Visibility.Collapsed;
                        pnlManualSelectionMode.Visibility = Visibility.Visible;
                        break;
                    }
            }
        }

        /// <summary>
        /// Hides the selection panel and shows the panel for the checked mode, with manual mode as
        /// the fallback whenever the folder button is not checked.
        /// </summary>
        private void btnSelectMode_Click(object sender, RoutedEventArgs e) {
            this.pnlModeSelection.Visibility = Visibility.Collapsed;

            if (this.rbFolderMode.IsChecked.Value) {
                this.pnlFolderSelectionMode.Visibility = Visibility.Visible;
            } else {
                this.pnlManualSelectionMode.Visibility = Visibility.Visible;
            }
        }


        private void btnBrowseForFolder_Click(object sender, RoutedEventArgs e) {
            BrowseForFolderDialog dialog = new BrowseForFolderDialog();
            dialog.Title = "Select folder to use import and generate a Comic Book Archive from.";

            // The folder and output text boxes are only filled here; btnGenerateFolderOutput_Click
            // reads them back, and a cancelled dialog leaves the previous text.
            if (dialog.ShowDialog(this).Value) {
                this.txtFolderToImport.Text = dialog.SelectedFolder;
            }
        }

        private void btnFolderModeBrowseOutputFile_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = "Select location to write generate file.";
            dialog.Filter = "Comic Book Zip compressed archive (*.cbz) |*.cbz";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;
            dialog.OverwritePrompt = true;
            dialog.AddExtension = true;
            dialog.CheckPathExists = true;
            dialog.CreatePrompt = false;

            if (dialog.ShowDialog(this).Value) {
                this.txtOutputFile.Text = dialog.FileName;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnAddFiles_Click(object sender, RoutedEventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Select files to add to the Comic Book Archive.";
            dialog.Multiselect = true;
            dialog.Filter = "Image file (*.bmp, *.jpg, *.gif, *.png)|*.bmp;*.jpg;*.gif;*.png";
            dialog.FilterIndex = 1;
            dialog.CheckFileExists = true;
            dialog.RestoreDirectory = true;
            dialog.ValidateNames = true;

            if (dialog.ShowDialog(this).Value == true) {
                foreach (String fileName in dialog.FileNames)
                    AddFile(fileName);
            }

        }

        /// <summary>
        /// Each list entry is a horizontal StackPanel holding a 75-wide thumbnail and then a
        /// TextBlock with the full path. btnGenerateArchive_Click reads the path from Children[1],
        /// so the thumbnail must stay first and the TextBlock second.
        /// </summary>
        private void AddFile(String fileName) {
            StackPanel outerPanel = new StackPanel();
            outerPanel.Orientation = Orientation.Horizontal;

            Image image = new Image();
            image.BeginInit();
            image.Source = new BitmapImage(new Uri(fileName));
            image.Width = 75.0;
            image.EndInit();

            outerPanel.Children.Add(image);

            TextBlock textBlockFileNameForImage = new TextBlock();
            textBlockFileNameForImage.Text = fileName;
            outerPanel.Children.Add(textBlockFileNameForImage);

            this.lbItems.Items.Add(outerPanel);
        }

        /// <summary>
        /// Removes entries from the copied list, not while iterating SelectedItems, because
        /// removing an item from Items also changes SelectedItems during the loop.
        /// </summary>
        private void btnRemoveFiles_Click(object sender, RoutedEventArgs e) {
            List<Object> selectedItems = this.GetSelectedItems();

            foreach (Object item in selectedItems) {
                this.lbItems.Items.Remove(item);
            }
        }

        private List<Object> GetSelectedItems() {
            List<Object> selectedItems = new List<Object>();

            foreach (Object item in this.lbItems.SelectedItems) {
                selectedItems.Add(item);
            }

            return selectedItems;
        }

        /// <summary>
        /// Only the first selected entry moves. With the top entry selected the new index is -1,
        /// and with none selected it is -2, so both return early.
        /// </summary>
        private void btnMoveUp_Click(object sender, RoutedEventArgs e) {
            int currentItemIndex = this.lbItems.SelectedIndex;
            int newItemIndex = currentItemIndex - 1;

            if (newItemIndex < 0) {
                return;
            }

            Object innerControl = this.lbItems.Items.GetItemAt(currentItemIndex);
            this.lbItems.Items.Remove(innerControl);
            this.lbItems.Items.Insert(newItemIndex, innerControl);

            // Reselecting the moved entry lets repeated clicks keep moving the same entry.
            this.lbItems.SelectedIndex = newItemIndex;
        }

        private void btnMoveDown_Click(object sender, RoutedEventArgs e) {
            int currentItemIndex = this.lbItems.SelectedIndex;
            int newItemIndex = currentItemIndex + 1;

            // Both checks are needed: with no selection the index is -1 and the new index 0 would
            // otherwise pass; on the last entry the new index equals Count.
            if (currentItemIndex < 0 || newItemIndex >= this.lbItems.Items.Count) {
                return;
            }

            Object innerControl = this.lbItems.Items.GetItemAt(currentItemIndex);
            this.lbItems.Items.Remove(innerControl);
            this.lbItems.Items.Insert(newItemIndex, innerControl);

            this.lbItems.SelectedIndex = newItemIndex;
        }

        private void btnClearImageList_Click(object sender, RoutedEventArgs e) {
            this.lbItems.Items.Clear();
        }

        private void btnGenerateArchive_Click(object sender, RoutedEventArgs e) {
            // GetTempFileName returns a full path and creates an empty file there, so Combine
            // yields that same path. The placeholder makes the name unique, and the working folder
            // is built from it by adding a suffix.
            string temporaryFileName = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());
            string temporaryWorkingPath = temporaryFileName + "-CreateComicBookArchive";

            try {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Title = "Specify the name for the Comic Book Archive";
                dialog.Filter = "Comic Book Zip compressed archive (*.cbz) |*.cbz";
                dialog.FilterIndex = 1;
                dialog.RestoreDirectory = true;
                dialog.OverwritePrompt = true;
                dialog.AddExtension = true;
                dialog.CheckPathExists = true;
                dialog.CreatePrompt = false;

                // Cancelling returns, but the finally block still runs: it deletes the placeholder
                // file and skips the working folder, which has not been created yet.
                if (!dialog.ShowDialog(this).Value) {
                    return;
                }

                this.Cursor = Cursors.Wait;

                Directory.CreateDirectory(temporaryWorkingPath);
                List<string> files = new List<string>();

                // Copy files to temp directory
                int fileNameCounter = 1;
                // Files are taken in list order. The counter prefix keeps each copy in that order
                // and apart from the others, even when two source files share a name. For example,
                // the first entry, C:\a\page.jpg, becomes 00001-page.jpg, and the twelfth becomes
                // 00012-….
                foreach (Object itemInList in this.lbItems.Items) {
                    StackPanel outerControl = (StackPanel)itemInList;

                    TextBlock innerTextBlock = outerControl.Children[1] as TextBlock;
                    string fileName = innerTextBlock.Text;
                    FileInfo file = new FileInfo(fileName);

                    string name = file.Name;
                    string newFileName = Path.Combine(temporaryWorkingPath, string.Format("{0:00000}-{1}", fileNameCounter++, name));
                    files.Add(newFileName);

                    File.Copy(fileName, newFileName);
                }

                // With the archive written, the finally block deletes the whole working folder,
                // copies included; the source images are never touched.
                GenerateArchive(files, dialog.FileName);
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to create Comic Book Archive, exception occurred:" + Environment.NewLine + Environment.NewLine + ex.Message, "Create Comic Book Archive", MessageBoxButton.OK, MessageBoxImage.Warning);
            } finally {
                // Restores the cursor here because GenerateArchive resets it only when compression
                // finishes without throwing.
                this.Cursor = Cursors.Arrow;

                // Delete temp files
                try {
                    File.Delete(temporaryFileName);
                    if (Directory.Exists(temporaryWorkingPath)) {
                        Directory.Delete(temporaryWorkingPath, true);
                    }
                } catch (Exception ex) {
                    MessageBox.Show(this, "Unable to clean up temporarily files. Please remove the directory manually:" + temporaryWorkingPath + Environment.NewLine + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message, "Create Comic Book Archive", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Searches the folder's top level only, one extension at a time, so the paths are grouped
        /// as bmp, jpg, png and then gif. Within each group they come in the order
        /// Directory.GetFiles returns. An empty or missing folder or output path throws, and the
        /// catch reports it.
        /// </summary>
        private void btnGenerateFolderOutput_Click(object sender, RoutedEventArgs e) {
            try {
                List<string> files = new List<string>();

                // Add BMP
                foreach (string bmpFile in Directory.GetFiles(this.txtFolderToImport.Text, "*.bmp", SearchOption.TopDirectoryOnly)) {
                    files.Add(bmpFile);
                }

                // Add JPG
                foreach (string jpgFile in Directory.GetFiles(this.txtFolderToImport.Text, "*.jpg", SearchOption.TopDirectoryOnly)) {
                    files.Add(jpgFile);
                }

                // Add PNG
                foreach (string pngFile in Directory.GetFiles(this.txtFolderToImport.Text, "*.png", SearchOption.TopDirectoryOnly)) {
                    files.Add(pngFile);
                }

                // Add GIF
                foreach (string gifFile in Directory.GetFiles(this.txtFolderToImport.Text, "*.gif", SearchOption.TopDirectoryOnly)) {
                    files.Add(gifFile);
                }

                GenerateArchive(files, this.txtOutputFile.Text);
            } catch (Exception ex) {
                // Needed because an exception inside GenerateArchive skips its own cursor reset.
                this.Cursor = Cursors.Arrow;
                MessageBox.Show(this, "Unable to create Comic Book Archive, exception occurred:" + Environment.NewLine + Environment.NewLine + ex.Message, "Create Comic Book Archive", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }


        /// <summary>
        /// Shared by both modes: it compresses the given paths into one zip archive at
        /// outputFileName. The wait cursor is set before compression and restored after it, so
        /// callers must restore the cursor themselves if this throws.
        /// </summary>
        private void GenerateArchive(List<string> fileNames, string outputFileName) {
            this.Cursor = Cursors.Wait;

            SharpSevenZipCompressor compressor = new SharpSevenZipCompressor();
            compressor.ArchiveFormat = OutArchiveFormat.Zip;
            compressor.CompressionLevel = SharpSevenZip.CompressionLevel.High;
            compressor.CompressionMode = SharpSevenZip.CompressionMode.Create;
            compressor.DirectoryStructure = true;
            compressor.IncludeEmptyDirectories = false;

            // The entries are written in the order of the list passed in.
            compressor.CompressFiles(outputFileName, fileNames.ToArray());

            this.Cursor = Cursors.Arrow;
        }
    }
}
