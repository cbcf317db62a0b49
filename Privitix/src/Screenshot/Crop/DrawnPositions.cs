/*
 * Names the four selection corners, with None for no corner.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garsatra.Screenshot.Crop {
    public enum DrawnPositions { NorthWest, NorthEast, SouthWest, SouthEast, None }

}
