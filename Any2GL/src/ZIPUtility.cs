/*
 * Gzip helpers that decompress a whole file into an in-memory string or byte array, compress a
 * string into a file, or return an open writer that compresses into a new file.
 */
using System.IO;
using System.IO.Compression;

public static class ZIPUtility
{
    public static string UnzipToString(string path)
    {
        // unzip a gzip file content into a string
        var fs = new FileStream(path, FileMode.Open);
        // The file is read in 4096-byte chunks until Read returns zero, then decoded in one go.
        var gzip = new GZipStream(fs, CompressionMode.Decompress);

        MemoryStream ms = new MemoryStream();

        int count = 0;
        byte[] buffer = new byte[4096];

        while (true)
        {
            count = gzip.Read(buffer, 0, buffer.Length);
            if (count == 0)
            {
                break;
            }
            ms.Write(buffer, 0, count);
        }

        MemoryStream MS2 = new MemoryStream(ms.ToArray());
        // StreamReader decodes as UTF-8 unless a byte-order mark says otherwise, and one char slot
        // per byte plus one is enough for that decoding.
        StreamReader sr = new StreamReader(MS2);
        char[] CA2 = new char[MS2.Length + 1];
        int readChar = sr.Read(CA2, 0, CA2.Length);
        string STT = new string(CA2, 0, readChar);

        fs.Close();
        return STT;
    }

    public static void Zip(string File, string TextToCompress)
    {
        FileStream fs = new FileStream(File, System.IO.FileMode.Create, System.IO.FileAccess.Write);
        GZipStream GZS = new GZipStream(fs, CompressionMode.Compress);
        StreamWriter FileWrite = new StreamWriter(GZS);
        FileWrite.Write(TextToCompress);
        // Closing the writer closes the gzip and file streams it wraps, which writes the gzip
        // trailer.
        FileWrite.Close();
        fs.Close();
    }

    /// <summary>
    /// The caller owns both streams and must close FileWrite to finish the compressed output.
    /// </summary>
    public static void ReturnStreams(string File, out FileStream fs, out StreamWriter FileWrite)
    {
        fs = new FileStream(File, System.IO.FileMode.Create, System.IO.FileAccess.Write); ;
        GZipStream GZS = new GZipStream(fs, CompressionMode.Compress);
        FileWrite = new StreamWriter(GZS);
    }
    
    public static byte[] UnzipToCharArray(string path)
    {
        // unzip a gzip file content into a byte array
        var fs = new FileStream(path, FileMode.Open);
        var gzip = new GZipStream(fs, CompressionMode.Decompress);

        MemoryStream ms = new MemoryStream();

        int count = 0;
        byte[] buffer = new byte[4096];

        while (true)
        {
            count = gzip.Read(buffer, 0, buffer.Length);
            if (count == 0)
            {
                break;
            }
            ms.Write(buffer, 0, count);
        }

        MemoryStream MS2 = new MemoryStream(ms.ToArray());
        byte[] CA2 = MS2.ToArray();

        fs.Close();
        return CA2;
    }
}
