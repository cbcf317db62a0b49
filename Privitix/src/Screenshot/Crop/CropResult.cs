using System;
using System.Windows;

namespace Garsatra.Screenshot.Crop {
    /// <summary>
    /// Receives the outcome of one selection run.
    /// </summary>
    public delegate void CropResultCallback(CropResult result);

    /// <summary>
    /// The outcome of one selection run: an area between two corners, a point (a click on a
    /// window), or no picture. Positions are screen pixels.
    /// </summary>
    public class CropResult
    {
        public CropResultType type = CropResultType.NoPicture;
        public Point position;
        public Point secondPosition;

        /// <summary>
        /// A new result with no picture.
        /// </summary>
        public static CropResult EmptyResult
        {
            get { return new CropResult(); }
        }

        /// <summary>
        /// The area between the two corners, both inside it: (160,130) and (100,100) give 61 x 31
        /// pixels at (100,100).
        /// </summary>
        public System.Drawing.Rectangle ToPixelArea()
        {
            int x1 = (int)Math.Round(position.X), y1 = (int)Math.Round(position.Y);
            int x2 = (int)Math.Round(secondPosition.X), y2 = (int)Math.Round(secondPosition.Y);
            return new System.Drawing.Rectangle(Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1) + 1, Math.Abs(y2 - y1) + 1);
        }
    }
}
