namespace Garsatra.VideoShare
{
    /// <summary>
    /// Видеокатегория.
    /// </summary>
    public class VideoCategory
    {
        /// <summary>
        /// Выводимое название.
        /// </summary>
        public string ShownName { get; private set; }

        /// <summary>
        /// Тэг.
        /// </summary>
        public string Tag { get; private set; }

        /// <summary>
        /// Конструктор видеокатегории.
        /// </summary>
        /// <param name="theTag">Тэг.</param>
        /// <param name="theShownName">Выводимое имя.</param>
        public VideoCategory(string theTag, string theShownName)
        {
            // Both values are stored as given, and null is accepted.
            Tag = theTag;
            ShownName = theShownName;
        }
    }
}
