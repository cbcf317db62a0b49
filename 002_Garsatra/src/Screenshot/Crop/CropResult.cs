using System.Windows;

namespace Garsatra.Screenshot.Crop {
    /// <summary>
    /// Receives the outcome of one selection run.
    /// </summary>
    public delegate void CropResultCallback(CropResult result);
}
