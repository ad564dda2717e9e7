/*
 * Extends BinaryReader with an end-of-stream test and an Int32 read that yields 0 at the end.
 */
using System;
using System.IO;

public static class BinaryReaderExtension
{
    public static bool IsEndOfStream(this BinaryReader reader)
    {
        return reader.BaseStream.Position == reader.BaseStream.Length;
    }

    public static int ReadInt32(this BinaryReader reader)
    {
        int value = 0;
        if (IsEndOfStream(reader))
        {
            return value;
        }
        byte[] bytes = reader.ReadBytes(4);
        // When only 1 to 3 bytes remain, ReadBytes returns fewer than four, so 0 is returned.
        if (bytes.Length >= 4)
        {
            value = BitConverter.ToInt32(bytes, 0);
        }
        return value;
    }
}
