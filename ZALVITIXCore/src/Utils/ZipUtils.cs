/*
 * Extracts zip archives, from a file path or from an in-memory buffer, into a folder. Each public
 * overload deletes the output folder with all its contents, recreates it empty and hands a
 * ZipInputStream to the shared private extractor. The extractor walks the entries in order and
 * skips macOS metadata and any entry whose path resolves outside the output folder. It creates the
 * subfolders it needs and copies file data in 2048-byte chunks.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ZALVITIX.Core.Utils
{
    public static class ZipUtils
    {
        public static void Unzip(string zipPath, string outputPath)
        {
            // Anything already in outputPath is lost before extraction starts.
            if (Directory.Exists(outputPath))
            {
                Directory.Delete(outputPath, recursive: true);
            }

            Directory.CreateDirectory(outputPath);
            using (ZipInputStream s = new ZipInputStream(new FileStream(zipPath, FileMode.Open)))
            {
                Unzip(outputPath, s);
            }
        }

        public static void Unzip(byte[] zipBuffer, string outputPath)
        {
            if (Directory.Exists(outputPath))
            {
                Directory.Delete(outputPath, recursive: true);
            }

            Directory.CreateDirectory(outputPath);
            using (ZipInputStream s = new ZipInputStream(new MemoryStream(zipBuffer)))
            {
                Unzip(outputPath, s);
            }
        }

        private static void Unzip(string outputPath, ZipInputStream s)
        {
            ZipEntry myEntry;
            while ((myEntry = s.GetNextEntry()) != null)
            {
                System.Console.WriteLine(myEntry.Name);

                // Matches the folder name anywhere in the entry path.
                if(myEntry.Name.Contains("__MACOSX"))
                    continue;

                // Example: with outputPath "out", an entry named "../x.txt" resolves beside "out"
                // rather than inside it, so it is skipped.
                if (!IsInsideFolder(outputPath, Path.Combine(outputPath, myEntry.Name)))
                    continue;
                
                string directoryName = Path.GetDirectoryName(myEntry.Name);
                string fileName = Path.GetFileName(myEntry.Name);
                CreateDirectory(directoryName, outputPath);

                // Folder entries have an empty file name, so only the directory step above applies
                // to them.
                if (fileName != string.Empty)
                {
                    string filePath = Path.Combine(outputPath, myEntry.Name);

                    // The folder starts empty, so a file already present came from an earlier
                    // entry with the same path, and that first one is kept.
                    if (File.Exists(filePath))
                        continue;
                    
                    using (FileStream streamWriter = File.Create(filePath))
                    {
                        int size = 2048;
                        byte[] data = new byte[2048];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry, which ends the copy
                            // for this file.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        private static bool IsInsideFolder(string rootPath, string path)
        {
            // The trailing separator stops a sibling such as "out2" from matching a root of "out";
            // the comparison is ordinal and so case-sensitive.
            string root = Path.GetFullPath(rootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(root, System.StringComparison.Ordinal);
        }

        private static void CreateDirectory(string directoryName, string rootPath)
        {
            // Entries at the archive root have an empty directory name and need no folder.
            if (directoryName.Length > 0)
            {
                string path = Path.Combine(rootPath, directoryName);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
        }
    }
}
