/*
 * Holds an image and a name as one item; the constructor sets both, and getter-only properties
 * return the same values as the public fields.
 */
using System.Windows.Media;




namespace Garsatra.AppSettings
{
    public class OpenWithComboItem
    {
        public ImageSource picture;
        public string friendlyName;
        public ImageSource Picture { get { return picture; } }
        public string FriendlyName { get { return friendlyName; } }
        public OpenWithComboItem(ImageSource pic, string frname)
        {
            picture = pic;
            friendlyName = frname;
        }
    }
}
