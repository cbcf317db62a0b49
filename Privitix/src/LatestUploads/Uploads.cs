/*
 * Keeps the latest uploads in memory and on disk. The shared instance reads latest.json once, when
 * the class is first used. Each added picture or file is put first, the list is cut to MaxItems,
 * the miniature files of dropped entries are deleted, the JSON is rewritten and an Items change is
 * raised. Disk errors are logged and do not stop an entry from being added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using Garsatra.Logs;
using Newtonsoft.Json;

namespace Garsatra.LatestUploads
{
    /// <summary>
    /// The latest uploads of the tray menu, newest first, kept with their miniatures in
    /// %LOCALAPPDATA%\Garsatra\LatestUploads between runs.
    /// </summary>
    public class Uploads : IUploadStorage, INotifyPropertyChanged
    {
        /// <summary>
        /// Add keeps at most this many entries; a list read from disk is taken as it is and only
        /// cut at the next Add.
        /// </summary>
        private const int MaxItems = 10;
        private const int MiniatureSize = 32;

        private static readonly Uploads instance = new Uploads();

        private readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Garsatra", "LatestUploads");
        private List<UploadItem> items = new List<UploadItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        private Uploads()
        {
            try
            {
                // A missing file, or one holding JSON null, leaves the empty list; a read or parse
                // error is logged, so building the shared instance never throws and it starts
                // empty.
                if (File.Exists(ListPath))
                {
                    items = JsonConvert.DeserializeObject<List<UploadItem>>(File.ReadAllText(ListPath)) ?? items;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("Uploads", ex);
            }
        }

        public static Uploads Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The number of real uploads in the list.
        /// </summary>
        public int ItemsCount
        {
            get { return items.Count; }
        }

        /// <summary>
        /// The uploads, then the entry of the account storage: ItemsCount + 1 entries.
        /// </summary>
        public IEnumerable<UploadItem> Items
        {
            // A new list with a fresh blank UploadItem is built on each read, so with no uploads
            // it still yields one entry, and a binding refreshed by the Items notice gets the
            // current contents.
            get { return items.Concat(new[] { new UploadItem() }).ToList(); }
        }

        private string ListPath
        {
            get { return Path.Combine(folder, "latest.json"); }
        }

        public void AddRecentPicture(string title, DateTime uploadDateTime, byte[] imageBuffer, string imageExtension, string link = "")
        {
            string miniature = null;
            try
            {
                Directory.CreateDirectory(folder);
                // A new GUID for each picture gives every entry its own file, so deleting a
                // dropped entry's miniature never removes another entry's.
                miniature = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".png");
                SaveMiniature(imageBuffer, miniature);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("Uploads.AddRecentPicture", ex);
                miniature = null;
            }
            Add(new UploadItem(title, FormatDate(uploadDateTime), miniature, link));
        }

        public void AddRecentFile(string title, DateTime uploadDateTime, string link = "")
        {
            Add(new UploadItem(title, FormatDate(uploadDateTime), null, link));
        }

        private static string FormatDate(DateTime dateTime)
        {
            // Stored as text in the current culture's short date and time format, fixed at the
            // moment of the upload.
            return dateTime.ToString("g");
        }

        /// <summary>
        /// Writes the picture scaled down to fit MiniatureSize, as PNG.
        /// </summary>
        private static void SaveMiniature(byte[] imageBuffer, string path)
        {
            using (var stream = new MemoryStream(imageBuffer))
            using (var image = Image.FromStream(stream))
            {
                // Examples: 1920×1080 gives a scale of 32/1920, so 32×18; 20×10 keeps a scale of 1
                // and its size; 3000×20 gives a height of 0.2, which Math.Max raises to 1.
                double scale = Math.Min(1.0, (double)MiniatureSize / Math.Max(image.Width, image.Height));
                int width = Math.Max(1, (int)(image.Width * scale));
                int height = Math.Max(1, (int)(image.Height * scale));
                using (var miniature = new Bitmap(image, width, height))
                {
                    miniature.Save(path, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Puts the item first, drops the oldest beyond MaxItems with their miniatures, and saves
        /// the list.
        /// </summary>
        private void Add(UploadItem item)
        {
            items.Insert(0, item);
            // Miniatures are deleted before the cut because Skip still sees the entries past
            // MaxItems: with 10 items, inserting one makes the old tenth entry the eleventh, and
            // its file goes. A failed delete is logged and the entry is dropped anyway.
            foreach (var old in items.Skip(MaxItems).Where(i => i.MiniaturePath != null))
            {
                try
                {
                    File.Delete(old.MiniaturePath);
                }
                catch (Exception ex)
                {
                    Logger.Instance.WriteExceptionToLog("Uploads.Add", ex);
                }
            }
            items = items.Take(MaxItems).ToList();
            try
            {
                Directory.CreateDirectory(folder);
                // If saving fails, the list in memory is still updated, so the entry shows during
                // this run but is not found on the next start.
                File.WriteAllText(ListPath, JsonConvert.SerializeObject(items));
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteExceptionToLog("Uploads.Add", ex);
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Items"));
            }
        }
    }
}
