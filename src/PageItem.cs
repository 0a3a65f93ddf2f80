/*
 * Holds one page of an archive as an in-memory stream, together with its entry file name, and
 * decodes it into bitmaps on demand. The thumbnail, decoded at the overview width, and the full
 * image are both built from the same stream, which is rewound before each decode, and each is
 * cached until cleared.
 */
using System.Windows.Media.Imaging;
using System.IO;

namespace PelsaNo.ComicBookArchiveReader
{
    class PageItem
    {
        /// <summary>
        /// One lock shared by every instance, so decodes run one at a time across all pages.
        /// </summary>
        private static object LockMe = typeof(PageItem);
        private BitmapImage mThumbnail;
        private BitmapImage mFullImage;
        private MemoryStream mSource;
        private string mFileName;

        public PageItem(MemoryStream stream, string fileName)
        {
            this.mSource = stream;
            this.mFileName = fileName;
        }

        public BitmapImage ThumbnailImage
        {
            get
            {
                if (this.mThumbnail == null)
                {
                    lock (LockMe)
                    {
                        this.mSource.Seek(0, SeekOrigin.Begin);
                        this.mThumbnail = new BitmapImage();
                        this.mThumbnail.BeginInit();
                        // Decoding at the overview width keeps thumbnails small; the width in
                        // force at first access stays until DeleteThumbnail.
                        this.mThumbnail.DecodePixelWidth = App.Settings.OverviewItemWidth;
                        this.mThumbnail.StreamSource = this.mSource;
                        this.mThumbnail.EndInit();
                    }
                }
                return this.mThumbnail;
            }
        }

        public BitmapImage FullImage
        {
            get
            {
                if (this.mFullImage == null)
                {
                    lock (LockMe)
                    {
                        this.mSource.Seek(0, SeekOrigin.Begin);
                        this.mFullImage = new BitmapImage();
                        this.mFullImage.BeginInit();
                        this.mFullImage.StreamSource = this.mSource;
                        this.mFullImage.EndInit();
                    }
                }
                return this.mFullImage;
            }
        }

        public void DeleteCache()
        {
            // Only the full image is dropped; the next FullImage read decodes it again from the
            // stream.
            this.mFullImage = null;
        }

        public void DeleteThumbnail()
        {
            this.mThumbnail = null;
        }

        public string FileName
        {
            get { return this.mFileName; }
        }

        /// <summary>
        /// Matches Comparison of PageItem and orders by file name with string.CompareTo, which is
        /// culture-sensitive.
        /// </summary>
        public static int ComparePageItems(PageItem x, PageItem y)
        {
            return x.FileName.CompareTo(y.FileName);
        }
    }
}
