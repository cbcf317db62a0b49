using System.Collections.Generic;

namespace Garsatra.VideoShare
{
    public partial class VideoShareWindow
    {
        /// <summary>
        /// The YouTube video categories: tag and shown name, indexed as CategoryConverter reads them.
        /// </summary>
        public static readonly List<VideoCategory> YoutubeCategories = new List<VideoCategory>
        {
            new VideoCategory("Film", "Film & Animation"),
            new VideoCategory("Autos", "Autos & Vehicles"),
            new VideoCategory("Music", "Music"),
            new VideoCategory("Animals", "Pets & Animals"),
            new VideoCategory("Sports", "Sports"),
            new VideoCategory("Travel", "Travel & Events"),
            new VideoCategory("Games", "Gaming"),
            new VideoCategory("Comedy", "Comedy"),
            new VideoCategory("People", "People & Blogs"),
            new VideoCategory("News", "News & Politics"),
            new VideoCategory("Entertainment", "Entertainment"),
            new VideoCategory("Education", "Education"),
            new VideoCategory("Howto", "Howto & Style"),
            new VideoCategory("Nonprofit", "Nonprofits & Activism"),
            new VideoCategory("Tech", "Science & Technology")
        };
    }
}
