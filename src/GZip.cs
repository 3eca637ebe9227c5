/*
 * Compresses a byte array to gzip bytes and decompresses it back, entirely in memory, through
 * SharpZipLib's gzip streams. Compress copies the input into a new array and writes it through a
 * GZipOutputStream. Decompress drains a GZipInputStream in 1024-byte chunks into a growing
 * MemoryStream. Neither method keeps any state between calls.
 */
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

/// <summary>
/// GZip 압축/해제 유틸.
/// </summary>
public class GZip
{
    private const int STREAM_BUFFER_SIZE = 1024;

    // 압축
    public static byte[] Compress(byte[] byteData)
    {
        var ms = new System.IO.MemoryStream(byteData);
        var uncompressed = new byte[ms.Length];
        
        ms.Read(uncompressed, 0, uncompressed.Length);
        ms.Close();
        
        var zipped = new MemoryStream();
        var compressed = new GZipOutputStream(zipped);
        
        compressed.Write(uncompressed, 0, uncompressed.Length);
        // Close writes the gzip trailer into zipped, so it has to come before ToArray or the
        // returned bytes would be incomplete.
        compressed.Close();
        
        return zipped.ToArray();
    }

    // 압축해제
    public static byte[] Decompress(byte[] byteData)
    {
        var zipStream = new GZipInputStream(new System.IO.MemoryStream(byteData));
        var ms = new MemoryStream();
        var buffer = new byte[STREAM_BUFFER_SIZE];
        
        while (true)
        {
            int read = zipStream.Read(buffer, 0, buffer.Length);

            // Read returns 0 only at the end of the gzip data; a read shorter than the buffer does
            // not end the loop.
            if (read == 0)
            {
                break;
            }

            ms.Write(buffer, 0, read);
        }

        zipStream.Close();
        ms.Close();
        
        // ToArray still works on a closed MemoryStream, so the result can be read after Close.
        return ms.ToArray();
    }
}
