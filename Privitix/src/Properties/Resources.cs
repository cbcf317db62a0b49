/*
 * Reads the library's embedded files on demand: each property passes one file name to Read, which
 * loads the manifest resource under a fixed prefix into a new byte array. Nothing is cached, so
 * every property read opens the resource again.
 */
using System.IO;

namespace Garsatra.Properties
{
    /// <summary>
    /// The library's binary resources, embedded from Properties/Resources: the editor's fonts, the
    /// pen-size cursors and the tray icon (placeholders: blank cursors, empty font files, a plain
    /// square icon).
    /// </summary>
    internal static class Resources
    {
        internal static byte[] DroidSans_Bold { get { return Read("DroidSans-Bold.ttf"); } }
        internal static byte[] DroidSansFallback { get { return Read("DroidSansFallback.ttf"); } }
        internal static byte[] cur4 { get { return Read("cur4.cur"); } }
        internal static byte[] cur6 { get { return Read("cur6.cur"); } }
        internal static byte[] cur8 { get { return Read("cur8.cur"); } }
        internal static byte[] cur10 { get { return Read("cur10.cur"); } }
        internal static byte[] cur12 { get { return Read("cur12.cur"); } }
        internal static byte[] cur14 { get { return Read("cur14.cur"); } }
        internal static byte[] cur16 { get { return Read("cur16.cur"); } }
        internal static byte[] cur20 { get { return Read("cur20.cur"); } }
        internal static byte[] cur24 { get { return Read("cur24.cur"); } }
        internal static byte[] cur28 { get { return Read("cur28.cur"); } }
        internal static byte[] ProgramIcon { get { return Read("Garsatra.ico"); } }

        private static byte[] Read(string name)
        {
            // The manifest name is the prefix joined to the file name, e.g. cur4 reads
            // Garsatra.Properties.Resources.cur4.cur; a name that is not embedded gives a null
            // stream, and CopyTo then throws.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("Garsatra.Properties.Resources." + name))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                // ToArray returns a new copy, so each caller owns its array and changing it does
                // not affect later reads.
                return memory.ToArray();
            }
        }
    }
}
