/*
 * Progress callback receiving upload completion as a double percentage.
 */
namespace Garsatra.Transport.MultipartUpload {
    public delegate void UploadPercentDelegate(double percent);
}
