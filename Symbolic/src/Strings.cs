/*
 * Static fields shared by the partial Strings class: a reader, byte buffer, key, offset and an
 * int-to-string cache pre-sized for 62.
 */
using System.Collections.Generic;
using System.IO;

internal static partial class Strings {
    private static BinaryReader reader;
    private static byte[] data;
    private static short header;
    private static int tag;
    private static byte[] key;
    private static int offset;
    private static readonly Dictionary<int, string> cache =
        new Dictionary<int, string>(62);
}
