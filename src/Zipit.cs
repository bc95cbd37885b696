/*
 * Zip helpers built on SharpZipLib. ExtractZipFile and UnZip unpack archives, using IsInsideFolder
 * to keep each entry's resolved path under the target folder. CreateSample and Zip build archives,
 * with CreateSample walking a folder tree through CompressFolder. ExtractZipFile, Zip and UnZip
 * are static, while CreateSample and CompressFolder need an instance.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Zipit : MonoBehaviour
{
    public static void ExtractZipFile(string archiveFilenameIn,string password, string outFolder) {
        // This sets a library-wide static, so it affects how entry names are decoded in every
        // later zip operation in the process, not just this call.
        ZipConstants.DefaultCodePage = 0;
        ZipFile zf = null;
        try
        {
            FileStream fs = File.OpenRead(archiveFilenameIn);
            zf = new ZipFile(fs);
            // The password is applied only when one is given.
            if (!String.IsNullOrEmpty(password)) {
                zf.Password = password;
            }
            // The prefix ends with a separator so the folder check is exact. A bare "out" would
            // match "out2/file", but "out/" does not.
            string folderPrefix = String.IsNullOrEmpty(outFolder) ? "." : outFolder;
            if (!folderPrefix.EndsWith(Path.DirectorySeparatorChar.ToString()) && !folderPrefix.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                folderPrefix += Path.DirectorySeparatorChar;
            foreach (ZipEntry zipEntry in zf) {
                // Directory entries are skipped, because folders are created from the file paths
                // below.
                if (!zipEntry.IsFile) {
                    continue;
                }
                var entryFileName = zipEntry.Name;
                var buffer = new byte[4096];     
                var zipStream = zf.GetInputStream(zipEntry);

                var fullZipToPath = Path.Combine(outFolder, entryFileName);
                // Entries that resolve outside the output folder, such as a name containing "../",
                // are skipped without error.
                if (!IsInsideFolder(folderPrefix, fullZipToPath)) {
                    continue;
                }
                var directoryName = Path.GetDirectoryName(fullZipToPath);
                if (directoryName.Length > 0)
                    Directory.CreateDirectory(directoryName);
              
                using (FileStream streamWriter = File.Create(fullZipToPath)){
                    StreamUtils.Copy(zipStream, streamWriter, buffer);
                }
            }
        }
        finally {
            if (zf != null)
            {
                // IsStreamOwner makes Close also close the FileStream opened above.
                zf.IsStreamOwner = true;
                zf.Close();
            }
        }
    }

    public void CreateSample(string outPathname,string password,string folderName) {
        FileStream fsOut = File.Create(outPathname);
        ZipOutputStream zipStream = new ZipOutputStream(fsOut);
        // Compression level on SharpZipLib's 0 to 9 scale.
        zipStream.SetLevel(3);
        zipStream.Password = password;
        // Number of characters to strip from each file path so entry names are relative. "C:\data"
        // has 7 characters, giving 8, which turns "C:\data\a\b.txt" into "a\b.txt".
        int folderOffset = folderName.Length + (folderName.EndsWith("\\") ? 0 : 1);

        try {
            CompressFolder(folderName, zipStream, folderOffset);
        }
        finally {
            zipStream.IsStreamOwner = true;
            zipStream.Close();
        }
    }

    private void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset) {
        foreach (string filename in Directory.GetFiles(path)) {                          
            FileInfo fi = new FileInfo(filename);
            // The same offset is used at every depth, so entries keep their path below the root
            // folder before CleanName turns it into a zip entry name.
            string entryName = filename.Substring(folderOffset);
            entryName = ZipEntry.CleanName(entryName);
            ZipEntry newEntry = new ZipEntry(entryName);
            // Entry time and size come from the file on disk.
            newEntry.DateTime = fi.LastWriteTime;
            newEntry.Size = fi.Length;

            zipStream.PutNextEntry(newEntry);

            byte[] buffer = new byte[4096];
            using (FileStream streamReader = File.OpenRead(filename)) {
                StreamUtils.Copy(streamReader, zipStream, buffer);
            }
            zipStream.CloseEntry();
        }
        // The files of a folder are added before its subfolders are walked recursively.
        foreach (string folder in Directory.GetDirectories(path)) {
            CompressFolder(folder, zipStream, folderOffset);
        }
    }

    public static void Zip(string SrcFile, string DstFile)
    {
        FileStream SrcStream = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
        FileStream DstStream = new FileStream(DstFile, FileMode.Create, FileAccess.Write);
        ZipOutputStream ZipStream = new ZipOutputStream(DstStream);
        byte[] Buffer = new byte[4096];

        // A single entry, named after the source file without its folders.
        ZipEntry ZipEntry = new ZipEntry(Path.GetFileName(SrcFile));
        ZipStream.PutNextEntry(ZipEntry);

        int Readed;
        // Copies in 4096-byte blocks until Read returns 0; the last, empty write adds nothing.
        do
        {
            Readed = SrcStream.Read(Buffer, 0, Buffer.Length);
            ZipStream.Write(Buffer, 0, Readed);
        }
        while (Readed > 0);

        // Closing the zip stream finishes the archive.
        ZipStream.Close();
        DstStream.Close();
        SrcStream.Close();

    }

    /// <summary>
    /// Extracts only the first entry of the archive into the folder DstFile. It throws if that
    /// entry would land outside the folder, closing both streams first.
    /// </summary>
    public static void UnZip(string SrcFile, string DstFile)
    {
        ZipConstants.DefaultCodePage = 0;
        FileStream SrcStream = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
        ZipInputStream ZipStream = new ZipInputStream(SrcStream);
        ZipEntry ZipEntry = ZipStream.GetNextEntry();
        if (!IsInsideFolder(DstFile + "/", DstFile + "/" + ZipEntry.Name))
        {
            ZipStream.Close();
            SrcStream.Close();
            throw new IOException("Zip entry points outside the destination folder: " + ZipEntry.Name);
        }
        FileStream DstStream = new FileStream(DstFile+"/" + ZipEntry.Name, FileMode.Create, FileAccess.Write);

        int Readed;
        byte[] Buffer = new byte[4096];
        do
        {
            Readed = ZipStream.Read(Buffer, 0, Buffer.Length);
            DstStream.Write(Buffer, 0, Readed);
        }
        while (Readed > 0);

        ZipStream.Close();
        DstStream.Close();
        SrcStream.Close();
    }

    /// <summary>
    /// Resolves both paths to absolute form, collapsing ".." parts, and compares them as ordinal
    /// prefixes. For folder "/data/out/", the entry path "/data/out/../x" becomes "/data/x" and
    /// fails.
    /// </summary>
    private static bool IsInsideFolder(string folderPrefix, string path)
    {
        return Path.GetFullPath(path).StartsWith(Path.GetFullPath(folderPrefix), StringComparison.Ordinal);
    }

}
