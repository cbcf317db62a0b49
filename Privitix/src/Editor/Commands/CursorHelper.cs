using System;
using System.IO;
using System.Windows.Input;

namespace Garsatra.Editor.Commands
{
    /// <summary>
    /// Makes mouse cursors from the .cur files among the resources.
    /// </summary>
    public static class CursorHelper
    {
        /// <summary>
        /// The cursor's click point becomes (hotX, hotY) in every image of the file; the resource
        /// itself is left as it is.
        /// </summary>
        public static Cursor CreateCursor(byte[] curFile, int hotX, int hotY)
        {
            byte[] data = (byte[])curFile.Clone();
            // Header: reserved, type (2 = cursor), image count; then one 16-byte entry per image,
            // whose bytes 4-7 hold the hotspot.
            int count = BitConverter.ToUInt16(data, 4);
            for (int i = 0; i < count; i++)
            {
                int entry = 6 + 16 * i;
                BitConverter.GetBytes((ushort)hotX).CopyTo(data, entry + 4);
                BitConverter.GetBytes((ushort)hotY).CopyTo(data, entry + 6);
            }
            return new Cursor(new MemoryStream(data));
        }
    }
}
