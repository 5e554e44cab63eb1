/*
 * Packs a folder, or a list of files, into one custom binary file, and unpacks archives. Pack
 * writes a four-byte file count, then for each non-.meta file its size, its name length, its UTF-8
 * relative path and its content. Unpacking goes through UnPackZip, which extracts a zip next to
 * the output path and then reports completion once.
 */
using UnityEngine;
using System.IO;
using System;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using ICSharpCode.SharpZipLib.Zip.Compression;

public class TTPack
{
    /// <summary>
    /// 压缩文件
    /// </summary>
    /// <param name="inPath"></param>
    /// <param name="outPath"></param>
    /// <param name="pattern"></param>
    public static void PackFolder(string inPath, string outPath, string pattern = "*.*")
    {
        // Backslashes become slashes and a trailing slash is dropped, so Pack can strip inPath +
        // "/" from each full path to get the relative name.
        inPath = inPath.Replace("\\", "/");
        if (inPath.EndsWith("/")) inPath = inPath.Substring(0, inPath.LastIndexOf('/'));

        DirectoryInfo rootInfo = new DirectoryInfo(inPath);
        // The search includes all subdirectories.
        FileInfo[] fileInfos = rootInfo.GetFiles(pattern, System.IO.SearchOption.AllDirectories);

        // 忽略记录.meta文件数量
        int count = 0;
        foreach (FileInfo info in fileInfos)
        {
            if (info.Extension.Equals(".meta")) continue;

            count++;
        }
        Pack(inPath, outPath, count, fileInfos);
    }

    /// <summary>
    /// 压缩文件
    /// </summary>
    /// <param name="inPath"></param>
    /// <param name="outPath"></param>
    /// <param name="list"></param>
    public static void PackFiles(string inPath, string outPath, FileInfo[] list)
    {
        inPath = inPath.Replace("\\", "/");
        if (inPath.EndsWith("/")) inPath = inPath.Substring(0, inPath.LastIndexOf('/'));

        // .meta files are skipped by Pack, so they are left out of the count too.
        Pack(inPath, outPath, Array.FindAll(list, info => !info.Extension.Equals(".meta")).Length, list);
    }

    #region 解压文件

    public delegate void ProgressDelegate(int count, int cur, long fileSize, long processSize);


    /// <summary>
    /// Bundles the arguments for UnPackThread, which receives them as a single object.
    /// </summary>
    public class ThreadUnPack
    {
        public string outPath;
        public byte[] bytes;
        public ProgressDelegate process;

        public ThreadUnPack(string path, byte[] b, ProgressDelegate p)
        {
            outPath = path;
            bytes = b;
            process = p;
        }
    }
    /// <summary>
    /// 解压
    /// </summary>
    /// <param name="inPath"></param>
    /// <param name="outPath"></param>
    /// <param name="progress"></param>
    public static void UnPack(string inPath, string outPath, ProgressDelegate progress)
    {
        UnPackZip(inPath, outPath, progress);
    }

    /// <summary>
    /// ftp 使用，直接传入byte[] 解压
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="outPath"></param>
    /// <param name="progress"></param>
    public static void UnPack(byte[] bytes, string outPath, ProgressDelegate progress)
    {
        UnPackZip(string.Empty, outPath, progress, bytes);
    }
   

    /// <summary>
    /// The single object parameter matches ParameterizedThreadStart, so this method can serve as a
    /// thread's entry point with a ThreadUnPack argument.
    /// </summary>
    public static void UnPackThread(object o)
    {
        ThreadUnPack param = o as ThreadUnPack;
        UnPackZip(string.Empty, param.outPath, param.process, param.bytes);
    }

    #endregion

    private static void Pack(string inPath, string outPath, int count, FileInfo[] list)
    {
        // BitConverter writes in the machine's byte order, so a reader must use the same order.
        byte[] cbytes = System.BitConverter.GetBytes(count);
        FileStream fileStream = new FileStream(outPath, FileMode.Create, FileAccess.Write);
        fileStream.Write(cbytes, 0, cbytes.Length);

        for (int i = 0; i < list.Length; ++i)
        {
            if (list[i].Extension.Equals(".meta")) continue;

            string fullPath = list[i].FullName.Replace("\\", "/");
            // For inPath "C:/data" and the file "C:/data/ui/a.png", the stored name is "ui/a.png".
            string assetPath = fullPath.Replace(inPath + "/", string.Empty);

            int fileSize = (int)list[i].Length;
            int assetLength = System.Text.Encoding.UTF8.GetBytes(assetPath).Length;


            FileStream file = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
            // A zero-length file stops the whole pack: the output is closed with only the earlier
            // records, while its header still holds the full count.
            if (file.Length == 0L)
            {
                Debug.LogError("read file failed:" + fullPath);
                file.Close();
                fileStream.Close();
                return;
            }

            byte[] fileBytes = new byte[fileSize];
            file.Read(fileBytes, 0, fileSize);

            file.Flush();
            file.Close();

            // 写入文件大小
            cbytes = System.BitConverter.GetBytes(fileSize);
            // Each record takes 4 + 4 + name bytes + content bytes; "ui/a.png" with 100 bytes of
            // data takes 4 + 4 + 8 + 100 = 116 bytes.
            fileStream.Write(cbytes, 0, cbytes.Length);
            // 写入文件名长度
            cbytes = System.BitConverter.GetBytes(assetLength);
            fileStream.Write(cbytes, 0, cbytes.Length);
            // 写入文件名
            cbytes = System.Text.Encoding.UTF8.GetBytes(assetPath);
            fileStream.Write(cbytes, 0, cbytes.Length);
            // 写入文件内容
            cbytes = fileBytes;
            fileStream.Write(cbytes, 0, cbytes.Length);
        }
        Debug.Log(string.Format("文件数量:{0}，总大小:{1}", count, fileStream.Length));
        fileStream.Flush();
        fileStream.Close();
    }
    private static void UnPackZip(string inPath, string outPath, ProgressDelegate progress, byte[] bytes = null)
    {
        Debug.Log(outPath);
        // outPath must contain '/', because its last segment is cut off to get the extraction
        // directory. For example, "a/b/pkg" extracts "a/b/pkg.zip" into "a/b".
        int index = outPath.LastIndexOf('/');
        string dirPath = outPath.Substring(0, index);
        Debug.Log(dirPath);
        UnzipCallback.UnzipFile(outPath + ".zip", dirPath, null, null);
        // Progress is reported once, with 100 for every argument, after extraction returns.
        if (progress != null)
            progress(100, 100, 100L, 100L);
    }
}
