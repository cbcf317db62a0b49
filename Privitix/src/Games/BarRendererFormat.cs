/*
 * Image file format choice, BMP or PNG, for the bar renderer.
 */
namespace Garsatra.Games
{
    public enum BarRendererFormat
    {
        FormatBMP, FormatPNG
    }
}
