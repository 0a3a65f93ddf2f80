/*
 * Reads comic book archives and shows their pages in three views: a list of thumbnails, a main
 * image for the selected page, and a wrap panel overview of larger thumbnails. Opening a file
 * hands the archive read to a thread-pool worker. That worker posts the filling of the controls
 * back to the dispatcher and waits on a reset event until it is done. The wait cursor marks an
 * open in progress and blocks a second one. Page changes all go through the list's selection,
 * whose handler swaps the main image and frees the full image of the page just left; a threading
 * timer drives the slideshow through the dispatcher.
 */
namespace PelsaNo.ComicBookArchiveReader
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Threading;
    using System.IO;
    using System.Windows.Threading;
    using System.Windows.Media.Animation;
    using PelsaNo.ComicBookArchiveReader.Properties;
    using Microsoft.Win32;


    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The open book; it is written by the open worker and read on the UI thread, and it is
        /// null after disposal or after a failed open.
        /// </summary>
        private ComicBookArchive mCurrentArchive;
        /// <summary>
        /// Signalled by AddItemsToWindow once the controls are filled, so the open worker knows
        /// when it may queue the cursor reset.
        /// </summary>
        private ManualResetEvent mItemsAdded = new ManualResetEvent(false);
        /// <summary>
        /// Non-null only while a slideshow runs; its callback fires on a pool thread.
        /// </summary>
        private Timer mSlideShowTimer = null;

        public MainWindow()
        {
            this.InitializeComponent();

            // Each shortcut is a RoutedUICommand with a key binding and a command binding on the
            // window. The same command is set on a context menu item, so key and menu share one
            // handler and, for the overview, one CanExecute test.
            RoutedUICommand command = new RoutedUICommand();
            KeyGesture gesture = new KeyGesture(Key.A, ModifierKeys.Control, "Ctrl + A");
            KeyBinding binding = new KeyBinding(command, gesture);

            CommandBinding commandBinding = new CommandBinding(command);
            commandBinding.Executed += new ExecutedRoutedEventHandler(this.ShowCreateArchive);

            this.CommandBindings.Add(commandBinding);
            this.InputBindings.Add(binding);

            this.cmCreateArchive.Command = command;

            command = new RoutedUICommand();
            gesture = new KeyGesture(Key.O, ModifierKeys.Control, "Ctrl + O");
            binding = new KeyBinding(command, gesture);

            commandBinding = new CommandBinding(command);
            commandBinding.Executed += new ExecutedRoutedEventHandler(this.ShowOverview);
            commandBinding.CanExecute += new CanExecuteRoutedEventHandler(this.CanOverviewBeShown);

            this.CommandBindings.Add(commandBinding);
            this.InputBindings.Add(binding);

            this.cmShowOverview.Command = command;

            //Initialize controls
            this.cmTools.PlacementTarget = this.btnTools;
            
            //Settings
            this.mnuSettingsShowOverviewAfterOpeningFile.IsChecked = App.Settings.ShowOverviewAfterOpen;
            // Settings keep the slideshow time in milliseconds while the slider shows seconds, so
            // 2500 becomes 2.5.
            this.sldOverviewWidth.Value = App.Settings.OverviewItemWidth;
            this.sldSlideshowTimeout.Value = App.Settings.SlideshowTimePerSlideMilliSeconds / 1000.0;
            
            // The stored mode is the name of an enum member, and Enum.Parse throws on a string
            // that matches no member; any member other than Ask and Folder selects the manual
            // button.
            CreateArchiveMode mode = (CreateArchiveMode)Enum.Parse(typeof(CreateArchiveMode), App.Settings.CreateArchiveMode);

            switch (mode)
            {
                case CreateArchiveMode.Ask:
                    this.rbArchiveMethodAsk.IsChecked = true ;
                    break;
                case CreateArchiveMode.Folder:
                    rbArchiveMethodFolder.IsChecked = true;
                    break;
                default:
                    rbArchiveMethodManual.IsChecked = true;
                    break;
            }


            // Commandline
            if (App.CommandLine != "")
            {
                // Opening here starts the same background open as the Open button.
                this.OpenFile(App.CommandLine);
            }
        }

        void CanOverviewBeShown(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keeps Ctrl+O and its menu item disabled until a book has pages.
            e.CanExecute = this.lbFiles.Items.Count > 0;
        }

        void ShowOverview(object sender, ExecutedRoutedEventArgs e)
        {
            // The click handler ignores its arguments, so nulls are passed.
            this.cmShowOverview_Click(null, null);
        }

        void ShowCreateArchive(object sender, ExecutedRoutedEventArgs e)
        {
            this.cmCreateArchive_Click(null, null);
        }

        private void btnSlideShow_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleSlideShow();
        }

        private void btnLast_Click(object sender, RoutedEventArgs e)
        {
            // On an empty list this gives -1, which leaves nothing selected.
            this.GoToIndex(this.lbFiles.Items.Count - 1);
        }

        private void btnNext10_Click(object sender, RoutedEventArgs e)
        {
            this.SelectOtherIndex(10);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.SelectOtherIndex(1);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            this.SelectOtherIndex(-1);
        }

        private void btnPrev10_Click(object sender, RoutedEventArgs e)
        {
            this.SelectOtherIndex(-10);
        }

        private void btnFirst_Click(object sender, RoutedEventArgs e)
        {
            this.GoToIndex(0);
        }

        /// <summary>
        /// Moves by delta and wraps instead of clamping. With 20 pages, 15 plus 10 gives 25, which
        /// becomes 0, and 3 minus 10 gives -7, which becomes 19, the last page; with no selection
        /// (-1), a step of 1 gives page 0.
        /// </summary>
        private void SelectOtherIndex(int delta)
        {
            int index = this.lbFiles.SelectedIndex;

            int newIndex = index + delta;

            if (newIndex < 0)
            {
                newIndex = this.lbFiles.Items.Count - 1;
            }

            if (newIndex >= this.lbFiles.Items.Count)
            {
                newIndex = 0;
            }

            this.GoToIndex(newIndex);
        }

        private void GoToIndex(int index)
        {
            // Setting the index raises SelectionChanged, which loads the page into the main image;
            // scrolling keeps the matching thumbnail in view.
            this.lbFiles.SelectedIndex = index;
            this.lbFiles.ScrollIntoView(this.lbFiles.SelectedItem);
        }

        /// <summary>
        /// The slideshow step, run on the dispatcher; at the last page it wraps to the first, then
        /// plays the slide animation.
        /// </summary>
        private void GoToNext()
        {
            this.SelectOtherIndex(1);
            Storyboard sb = (Storyboard)this.Resources["strMoveRightOnce"];            
            sb.Begin();
        }

        private void btnRotateClockWise_Click(object sender, RoutedEventArgs e)
        {
            // Turns the displayed image by a quarter; the angle keeps growing past 360 rather than
            // being reduced.
            this.mRotateImage.Angle += 90;
        }

        private void btnRotateCounterClockWise_Click(object sender, RoutedEventArgs e)
        {
            this.mRotateImage.Angle -= 90;
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.CheckFileExists = true;
            openFileDialog.Filter = "ComicBookArchives (*.cbr; *.cbz)|*.cbr;*.cbz|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.Multiselect = false;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Title = "Select ComicBookArchive";

            // ShowDialog returns a nullable bool that is true only when the user confirmed a file.
            if ((bool)openFileDialog.ShowDialog())
            {
                this.OpenFile(openFileDialog.FileName);
            }

        }

        /// <summary>
        /// Runs on a pool thread with the file name as its state, so the archive is read off the UI
        /// thread. The controls are then filled on the dispatcher while this thread blocks on the
        /// event, and only after that is the cursor reset queued, so the wait cursor lasts until
        /// the pages are in place.
        /// </summary>
        private void AsyncOpenFile(object obj)
        {
            string fileName = obj.ToString();
            try
            {
                this.mCurrentArchive = new ComicBookArchive(fileName);
            }
            catch (Exception ex)
            {
                // A damaged or unreadable file leaves no book; the steps below still give the
                // window back, with no pages.
                this.Dispatcher.BeginInvoke(new EmptyHandler(delegate
                {
                    MessageBox.Show(this, "Unable to open Comic Book Archive, exception occurred:" + Environment.NewLine + Environment.NewLine + ex.Message, "Comic Book Archive Reader", MessageBoxButton.OK, MessageBoxImage.Warning);
                }));
            }
            // Reset before queuing, so a signal left over from an earlier open cannot release the
            // wait early.
            this.mItemsAdded.Reset();
            this.Dispatcher.BeginInvoke(new EmptyHandler(this.AddItemsToWindow));
            this.mItemsAdded.WaitOne();
            // Restoring the arrow cursor also ends the guard in OpenFile that refuses a new open.
            this.Dispatcher.BeginInvoke(new EmptyHandler(this.FilesOpened));
        }

        private void FilesOpened()
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Requires that the file exists and that no open is running. Order matters here: the old
        /// book is disposed and the list cleared on the UI thread before the worker replaces the
        /// archive.
        /// </summary>
        private void OpenFile(string fileName)
        {
            // The wait cursor stays until the worker of an earlier open has finished, so no
            // second book is read over it.
            if (!File.Exists(fileName) || (this.Cursor == Cursors.Wait))
            {
                return;
            }

            this.Cursor = Cursors.Wait;

            // With this setting on, the book opens to the overview instead of the main image.
            if (App.Settings.ShowOverviewAfterOpen)
            {
                this.imMain.Visibility = Visibility.Collapsed;
                this.svwWrapContainer.Visibility = Visibility.Visible;
            }

            if (this.mCurrentArchive != null)
            {
                this.CloseCurrentBook();
            }

            this.btnOpen.IsEnabled = false;
            Storyboard sb = (Storyboard)this.Resources["OpenButtonOpening"];
            sb.Begin();
            // Clearing the list raises SelectionChanged, whose handler returns at once on the
            // empty list.
            this.imMain.Source = null;
            this.lbFiles.Items.Clear();
            this.Title = "Comic Book Archive Reader - " + fileName;
            // The file name travels as the work item's state and is read back with ToString.
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.AsyncOpenFile), fileName);
        }

        /// <summary>
        /// Runs on the dispatcher, queued by the worker. Each page gets two Image controls that
        /// share its thumbnail. The small one goes in the list, tagged with the PageItem; the large
        /// one goes in the overview, tagged with the small one, so a click in the overview selects
        /// the matching list entry.
        /// </summary>
        private void AddItemsToWindow()
        {
            this.wrpPagesOverview.Children.RemoveRange(0, this.wrpPagesOverview.Children.Count);
            // The overview width is read once per open; a later slider change applies from the
            // next open.
            int desiredWidth = App.Settings.OverviewItemWidth;

            // No book is left when the open failed.
            if (this.mCurrentArchive != null)
            {
                foreach (PageItem item in this.mCurrentArchive.Pages)
                {
                    Image imSmall = new Image();
                    imSmall.Margin = new Thickness(0, 0, 0, 5);
                    // Reading ThumbnailImage decodes the page here if it is not cached yet.
                    imSmall.Source = item.ThumbnailImage;
                    imSmall.Width = 100;
                    imSmall.Tag = item;
                    this.lbFiles.Items.Add(imSmall);

                    Image imLarge = new Image();
                    imLarge.Margin = new Thickness(2);
                    imLarge.Source = item.ThumbnailImage;
                    imLarge.Tag = imSmall;
                    imLarge.Width = desiredWidth;
                    imLarge.MouseDown += delegate(object o, MouseButtonEventArgs args)
                    {
                        Image im = (Image)o;
                        object objSmall = im.Tag;
                        this.svwWrapContainer.Visibility = Visibility.Collapsed;
                        this.imMain.Visibility = Visibility.Visible;
                        this.lbFiles.ScrollIntoView(objSmall);
                        // Selecting the small image runs SelectionChanged, which loads the full
                        // page into the main image.
                        this.lbFiles.SelectedItem = objSmall;
                    };
                    this.wrpPagesOverview.Children.Add(imLarge);
                }
            }

            // These last steps also run after a failed open, so the Open button comes back and the
            // waiting worker is released.
            Storyboard sb = (Storyboard)this.Resources["OpenButtonOpening"];
            sb.Stop();
            this.btnOpen.IsEnabled = true;
            this.mItemsAdded.Set();
        }

        private void CloseCurrentBook()
        {
            // The field is cleared so that later opens and window closing do not dispose the same
            // archive twice.
            this.mCurrentArchive.Dispose();
            this.mCurrentArchive = null;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases the open book when the window closes.
            if (this.mCurrentArchive != null)
            {
                this.mCurrentArchive.Dispose();
                this.mCurrentArchive = null;
            }
        }

        /// <summary>
        /// Shows the selected page and drops the full image of the page just left, so that image is
        /// decoded again when next shown.
        /// </summary>
        private void lbFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Was a reset
            if (this.lbFiles.Items.Count == 0)
            {
                return;
            }

            if (this.imMain.Visibility != Visibility.Visible)
            {
                this.imMain.Visibility = Visibility.Visible;
            }

            if (this.svwWrapContainer.Visibility != Visibility.Hidden)
            {
                this.svwWrapContainer.Visibility = Visibility.Collapsed;
            }

            //Delete image from cache, because it is no longer displayed.
            foreach (Image im in e.RemovedItems)
            {
                // The list's Tag holds the PageItem set in AddItemsToWindow.
                PageItem item = (PageItem)im.Tag;
                item.DeleteCache();
            }

            if (e.AddedItems.Count > 0)
            {
                Image imSmall = (Image)e.AddedItems[0];
                // Half opacity marks the current page in the list; entries that lose the selection
                // are set back to full opacity below.
                imSmall.Opacity = 0.5;
                PageItem item = (PageItem)imSmall.Tag;
                this.imMain.Source = item.FullImage;
            }

            if (e.RemovedItems.Count > 0)
            {
                foreach (Image im in e.RemovedItems)
                {
                    im.Opacity = 1;
                }
            }

        }

        //Called once the opening animation is completed.
        private void OpenButtonOpening_Completed(object sender, EventArgs e)
        {
            // Stops the animation once it finishes and keeps the Open button disabled.
            Storyboard sb = (Storyboard)this.Resources["OpenButtonOpening"];
            sb.Stop();
            this.btnOpen.IsEnabled = false;
        }

        /// <summary>
        /// Starts a slideshow when none runs and pages are loaded; otherwise stops any running one.
        /// The slider value in seconds serves as both first delay and period, so 2.5 gives a new
        /// page every 2.5 seconds. Starting also swaps the overview for the main image, and the
        /// start and stop icons show the state.
        /// </summary>
        private void ToggleSlideShow()
        {
            if ((this.mSlideShowTimer == null) && (this.lbFiles.Items.Count != 0))
            {
                this.mSlideShowTimer = new Timer(this.TimerTick, null, TimeSpan.FromSeconds(this.sldSlideshowTimeout.Value), TimeSpan.FromSeconds(this.sldSlideshowTimeout.Value));

                if (this.imMain.Visibility != Visibility.Visible)
                {
                    this.imMain.Visibility = Visibility.Visible;
                }

                if (this.svwWrapContainer.Visibility != Visibility.Hidden)
                {
                    this.svwWrapContainer.Visibility = Visibility.Collapsed;
                }
                this.imSlideShowStop.Visibility = Visibility.Visible;
                this.imSlideShowStart.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (this.mSlideShowTimer != null)
                {
                    // Pushes the next tick a minute out before disposal.
                    this.mSlideShowTimer.Change(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
                    this.mSlideShowTimer.Dispose();
                }
                this.mSlideShowTimer = null;

                this.imSlideShowStart.Visibility = Visibility.Visible;
                this.imSlideShowStop.Visibility = Visibility.Collapsed;
            }
        }

        private delegate void EmptyHandler();

        /// <summary>
        /// Timer callbacks run on a pool thread, so the page change is posted to the dispatcher.
        /// </summary>
        private void TimerTick(object ignored)
        {
            this.Dispatcher.BeginInvoke(new EmptyHandler(this.GoToNext));
        }

        private void sldSlideshowTimeout_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Guards against the handler running before the text block field is set.
            if (this.txtSlideshowTimePerFrame == null)
            {
                return;
            }

            this.txtSlideshowTimePerFrame.Text = e.NewValue.ToString();
            // For example, 1.5 seconds becomes 1500 ms; the cast drops any fraction of a
            // millisecond.
            int newValueInMilliSec = (int)(e.NewValue * 1000);
            if (this.mSlideShowTimer != null)
            {
                // A running slideshow picks up the new time as both its next delay and its period.
                this.mSlideShowTimer.Change(newValueInMilliSec, newValueInMilliSec);
            }
            // Stored in milliseconds; the constructor divides by 1000 to put the slider back in
            // seconds.
            App.Settings.SlideshowTimePerSlideMilliSeconds = newValueInMilliSec;
        }

        /// <summary>
        /// Wheel up goes back a page and wheel down goes forward, each with a slide animation;
        /// while the overview is shown, the wheel is left alone.
        /// </summary>
        private void Window_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.svwWrapContainer.Visibility == Visibility.Visible)
            {
                return;
            }

            Storyboard toBeStarted = null;

            if (e.Delta > 0)
            {
                this.SelectOtherIndex(-1);
                toBeStarted = (Storyboard)this.Resources["strMoveLeftOnce"];
            }
            else
            {
                this.SelectOtherIndex(1);
                toBeStarted = (Storyboard)this.Resources["strMoveRightOnce"];
            }

            toBeStarted.Begin();
        }

        /// <summary>
        /// A preview handler, so keys reach it before the focused control does. Arrows move one
        /// page with animation, Page Up and Page Down move ten, and Home and End jump to the ends,
        /// all three without animation; nothing happens while the overview is shown.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.svwWrapContainer.Visibility == Visibility.Visible)
            {
                return;
            }

            Storyboard toBeStarted = null;

            switch (e.Key)
            {
                case Key.Up:
                    this.SelectOtherIndex(-1);
                    toBeStarted = (Storyboard)this.Resources["strMoveLeftOnce"];
                    break;
                case Key.Left:
                    this.SelectOtherIndex(-1);
                    toBeStarted = (Storyboard)this.Resources["strMoveLeftOnce"];
                    break;
                case Key.Down:
                    this.SelectOtherIndex(1);
                    toBeStarted = (Storyboard)this.Resources["strMoveRightOnce"];
                    break;
                case Key.Right:
                    this.SelectOtherIndex(1);
                    toBeStarted = (Storyboard)this.Resources["strMoveRightOnce"];
                    break;
                case Key.PageUp:
                    this.SelectOtherIndex(-10);
                    break;
                case Key.PageDown:
                    this.SelectOtherIndex(10);
                    break;
                case Key.F1:
                    this.cmHelp_Click(null, null);
                    break;
                case Key.Home:
                    this.GoToIndex(0);
                    break;
                case Key.End:
                    this.GoToIndex(this.lbFiles.Items.Count - 1);
                    break;
            }
            if (toBeStarted != null)
            {
                toBeStarted.Begin();
            }
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            AboutBox ab = new AboutBox(this);
            ab.ShowDialog();
        }

        private void btnTools_Click(object sender, RoutedEventArgs e)
        {
            this.cmTools.IsOpen = true;
        }

        /// <summary>
        /// Opens the archive creation window as a modal child of this window.
        /// </summary>
        private void cmCreateArchive_Click(object sender, RoutedEventArgs e)
        {
            CreateArchive ca = new CreateArchive();
            ca.Owner = this;
            ca.ShowDialog();
        }

        /// <summary>
        /// Ends any slideshow the same way ToggleSlideShow does, then swaps the main image for the
        /// overview.
        /// </summary>
        private void cmShowOverview_Click(object sender, RoutedEventArgs e)
        {
             if (this.mSlideShowTimer != null)
                {
                    this.mSlideShowTimer.Change(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
                    this.mSlideShowTimer.Dispose();
                }
                this.mSlideShowTimer = null;

                this.imSlideShowStart.Visibility = Visibility.Visible;
                this.imSlideShowStop.Visibility = Visibility.Collapsed;

                this.svwWrapContainer.Visibility = Visibility.Visible;
                this.imMain.Visibility = Visibility.Collapsed;
        }

        private void sldOverviewWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.txtSettingsOverviewWidth == null)
            {
                return;
            }

            // Stored as whole pixels; thumbnails and overview images already built keep their
            // width.
            App.Settings.OverviewItemWidth = (int)e.NewValue;
            this.txtSettingsOverviewWidth.Text = App.Settings.OverviewItemWidth.ToString();
        }

        private void mnuSettingsShowOverviewAfterOpeningFile_Checked(object sender, RoutedEventArgs e)
        {
            App.Settings.ShowOverviewAfterOpen = true;
        }

        private void mnuSettingsShowOverviewAfterOpeningFile_Unchecked(object sender, RoutedEventArgs e)
        {
            App.Settings.ShowOverviewAfterOpen = false;
        }

        /// <summary>
        /// Works out the mode from which button is checked, not from the sender, and stores its
        /// enum name, the form the constructor parses.
        /// </summary>
        private void rbArchiveMethodAsk_Checked(object sender, RoutedEventArgs e)
        {
            if (this.rbArchiveMethodAsk.IsChecked.Value)
            {
                App.Settings.CreateArchiveMode = CreateArchiveMode.Ask.ToString();
            }
            else if (this.rbArchiveMethodFolder.IsChecked.Value)
            {
                App.Settings.CreateArchiveMode = CreateArchiveMode.Folder.ToString();
            }
            else
            {
                App.Settings.CreateArchiveMode = CreateArchiveMode.Manual.ToString();
            }
        }

        private void cmHelp_Click(object sender, RoutedEventArgs e)
        {
            string help = "Open a book with Open..., by dropping a .cbr or .cbz file on the window, or by giving its path on the command line." + Environment.NewLine + Environment.NewLine
                + "Arrow keys and mouse wheel: previous and next page" + Environment.NewLine
                + "Page Up and Page Down: ten pages back and forward" + Environment.NewLine
                + "Home and End: first and last page" + Environment.NewLine
                + "Ctrl+O: show the overview" + Environment.NewLine
                + "Ctrl+A: create an archive" + Environment.NewLine
                + "F1: show this help";
            MessageBox.Show(this, help, "Help", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            CheckDragParameters(e);
        }

        private void Window_DragOver(object sender, DragEventArgs e)
        {
            CheckDragParameters(e);
        }

        /// <summary>
        /// Allows a copy only when at least one dropped path ends in .cbr or .cbz, in any case.
        /// </summary>
        private static void CheckDragParameters(DragEventArgs e)
        {
            bool allowDrop = false;

            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];

                foreach (string fileName in files)
                {
                    FileInfo fi = new FileInfo(fileName);
                    string ext = fi.Extension.ToLower();
                    if (ext == ".cbr" || (ext == ".cbz"))
                    {
                        allowDrop = true;
                    }
                }
            }
            // Marking the event handled keeps the chosen effect for this drag.
            e.Effects = allowDrop ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Of several matching files, the last one wins: dropping a.cbz and c.CBR opens c.CBR. With
        /// no match the name stays empty, File.Exists fails in OpenFile, and nothing opens.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e)
        {
            string fileName = "";

            string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];

            foreach (string f in files)
            {
                FileInfo fi = new FileInfo(f);
                string ext = fi.Extension.ToLower();
                if (ext == ".cbr" || (ext == ".cbz"))
                {
                    fileName = f;
                }
            }

            this.OpenFile(fileName);
        }
    }
}
