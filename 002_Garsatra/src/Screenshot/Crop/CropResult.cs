using System.Windows;
using com.privevia.FRTHelpers;
using com.privevia.Extensions.WPF;

namespace Garsatra.Screenshot.Crop {
    /// <summary>
    /// Receives the outcome of one selection run.
    /// </summary>
    public delegate void CropResultCallback(CropResult result);
}
