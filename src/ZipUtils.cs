/*
 * Extracts a zip archive held in memory into a folder, replacing files already there.
 */
using System.IO;
using System.IO.Compression;

public static class ZipUtils
{
    /// <summary>
    /// 把zip包解压到目录，覆盖已有文件
    /// </summary>
    public static void DecompressFileGZipBytes(byte[] bytes, string dir)
    {
        using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes)))
        {
            zip.ExtractToDirectory(dir, true);
        }
    }
}
