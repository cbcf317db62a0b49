/*
 * Hotkey identifiers with explicit values 10 to 17, so reordering members keeps each number.
 */
namespace Garsatra.AppSettings
{
    public enum HotKey
    {
        KeyCrop = 10,
        KeyFullscreen = 11,
        KeyCropNUpload = 12,
        KeyGlobalEsc = 13,
        KeyDropzone = 14,
        KeyFullscreen10 = 15,
        KeyOpenEditor = 16,
        KeyFrozenCropped = 17
    }
}
