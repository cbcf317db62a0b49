/*
 * Declares the contracts for screen selection: outcome kinds, a run started with a result
 * callback, pointer and one-unit move input, callback registration, cancelling and square forcing.
 */
using System.Windows;

namespace Garsatra.Screenshot.Crop
{
    /// <summary>
    /// NoPicture comes first, so it is the enum's default value and matches the initial type in
    /// CropResult.
    /// </summary>
    public enum CropResultType { NoPicture, Error, Area, AreaWithCursor, Point }

    internal interface IPictureBufferARGB
    {
        void copyFromBitmapSource(System.Windows.Media.Imaging.BitmapSource bsource, Int32Rect sourceRect);
        /// <summary>
        /// One overload returns a buffer; the other writes into the one passed by reference.
        /// </summary>
        PictureBufferARGB enlarge(int factor);
        void enlarge(int factor, ref PictureBufferARGB result);
        System.Windows.Media.Imaging.BitmapSource toBitmapSource(double DpiX, double DpiY, System.Windows.Media.PixelFormat format);
    }

    public interface ICrop
    {
        void InitRun();
        void Start(CropResultCallback resultCallback);
    }

    public interface ICancellable
    {
        void CancelSelecting();
    }

    /// <summary>
    /// Positions are screen coordinates, like the screen-pixel positions in CropResult.
    /// </summary>
    public interface IFormManager
    {
        void MouseMove(System.Windows.Point screenPosition);
        void LeftButtonDown(System.Windows.Point screenPosition);
        void LeftButtonUp(System.Windows.Point screenPosition);
        void RightButtonUp(System.Windows.Point screenPosition);
        void MoveOneUnitLeft();
        void MoveOneUnitRight();
        void MoveOneUnitUp();
        void MoveOneUnitDown();
    }

    public interface ICropResponsible
    {
        void SendResponse(CropResult result);
        void RegisterCallback(CropResultCallback result);
        void FreeCallback();
    }

    public interface IForceSquare
    {
        void ForceSquare();
        void ReleaseForceSquare();
        void QuietlyReleaseForceSquare();
    }
}
