/*
 * Stores the title, date, miniature path and link of one upload entry. The four-argument
 * constructor sets IsRealItem true, and the parameterless one sets it false.
 */
namespace Garsatra.LatestUploads
{
    public class UploadItem
    {
        private string title;

        public UploadItem(string theTitle, string theDate, string theMiniaturePath, string theLink)
        {
            Title = theTitle;
            Date = theDate;
            MiniaturePath = theMiniaturePath;
            Link = theLink;
            IsRealItem = true;
        }

        /// <summary>
        /// Sets MiniaturePath to null and IsRealItem to false.
        /// </summary>
        public UploadItem()
        {
            Title = string.Empty;
            Date = string.Empty;
            MiniaturePath = null;
            Link = "LinkLink";
            IsRealItem = false;
        }

        public string Title 
        {
            // Truncation happens only on read, and the field keeps the full text. A 75-character
            // title returns its first 60 characters plus "...", 63 in all. A title of 60
            // characters or fewer returns unchanged.
            get
            {
                if (title.Length > 60)
                    return title.Substring(0, 60) + "...";
                else
                    return title;
            }
            set
            {
                title = value;            
            }
        }

        public string Date { get; set; }

        public string MiniaturePath { get; set; }

        public string Link { get; set; }

        public bool IsRealItem { get; set; }
    }
}
