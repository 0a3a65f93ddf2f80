/*
 * Loads the image pages of a .cbr, .cbz or .cbt archive into memory; any other extension yields no
 * pages. The constructor extracts each distinct image entry into a MemoryStream wrapped in a
 * PageItem and counts the requests. The FileExtractionFinished handler counts completions and
 * signals an event that the constructor waits on before sorting the pages. Dispose drops each
 * page's caches and closes the event.
 */
using System;
using System.Collections.Generic;
using SharpSevenZip;
using SharpSevenZip.EventArguments;
using System.IO;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using System.Windows;

namespace PelsaNo.ComicBookArchiveReader
{
    public enum CreateArchiveMode
    {
        Ask = 0,
        Folder = 1,
        Manual = 2
    }
    internal class ComicBookArchive : IDisposable
    {
        /// <summary>
        /// Both counters are shared between the constructor and the extraction-finished handler.
        /// </summary>
        private volatile int mNumberOfFilesToExtract;
        private volatile int mNumberOfFilesExtracted;

        private List<PageItem> mPages = new List<PageItem>();
        private List<string> mFiles = new List<string>();
        /// <summary>
        /// Starts signalled, so the wait at the end of the constructor returns at once when no
        /// image is extracted.
        /// </summary>
        private ManualResetEvent mAllFilesExtracted = new ManualResetEvent(true);
        private string mFolder = "";

        public ComicBookArchive(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // Lowercased so that ".CBZ" matches as well.
            string ext = fi.Extension.ToLower();
            mFolder = GetDestinationFolder();

            if ((ext == ".cbr") || (ext == ".cbz") || (ext == ".cbt"))
            {
                using (SharpSevenZipExtractor arch = new SharpSevenZipExtractor(fileName))
                {
                    arch.FileExtractionFinished += new EventHandler<FileInfoEventArgs>(arch_FileExtractionFinished);

                    foreach (string s in arch.ArchiveFileNames)
                    {
                        fi = new FileInfo(s);
                        ext = fi.Extension.ToLower();

                        if ((ext == ".png") || (ext == ".jpg") || (ext == ".bmp") || (ext == ".gif"))
                        {
                            // A repeated entry name yields only one page.
                            if (!mFiles.Contains(s))
                            {
                                mAllFilesExtracted.Reset();

                                // Extract the image to a memory stream.
                                MemoryStream memOut = new MemoryStream();
                                mNumberOfFilesToExtract++;
                                arch.ExtractFile(s, memOut);

                                // Create a new PageItem based on the zip image.
                                PageItem pg = new PageItem(memOut, s);
                                mPages.Add(pg);

                                mFiles.Add(s);
                            }
                        }
                    }
                }
            }

            // Pages are sorted only after every extraction has reported finishing, so their order
            // comes from ComparePageItems and not from completion order.
            mAllFilesExtracted.WaitOne();
            mPages.Sort(PageItem.ComparePageItems);
        }

        void arch_FileExtractionFinished(object sender, FileInfoEventArgs e)
        {
            mNumberOfFilesExtracted++;

            // In a solid archive each extraction also reports the entries before it, so the count
            // can pass the total.
            if (mNumberOfFilesExtracted >= mNumberOfFilesToExtract)
            {
                mAllFilesExtracted.Set();
            }
            else
            {
                // For example, with 3 extractions requested and 2 reported, the event stays
                // unsignalled.
                mAllFilesExtracted.Reset();
            }
        }

        private string GetDestinationFolder()
        {
            Uri u = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            FileInfo fi = new FileInfo(u.LocalPath);

            // Gives a randomly named subfolder of a Temp folder beside the assembly's location;
            // nothing here creates that folder.
            return Path.Combine(Path.Combine(fi.DirectoryName, "Temp"), Path.GetRandomFileName());
        }

        public ReadOnlyCollection<PageItem> Pages
        {
            get
            {
                // Callers get a read-only view of the internal list, not a copy.
                return mPages.AsReadOnly();
            }
        }

        public void Dispose()
        {
            // Drops every page's cached full image and thumbnail.
            foreach (PageItem pg in mPages)
            {
                pg.DeleteCache();
                pg.DeleteThumbnail();
            }
            mAllFilesExtracted.Close();
        }
    }
}
