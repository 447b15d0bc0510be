/*
 * File and folder helpers for backup and restore: creating, copying, emptying and deleting files
 * and folders, zipping a folder or a single file, and unzipping an archive. Compress names each
 * entry with the zipped folder's own name in front, so unzipping into that folder's parent puts
 * the files back in place. DeCompress passes every entry path through InFolder, which throws for
 * any path outside the target folder.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Lorririx.API.Common
{
    /// <summary>
    /// 文件、目录操作及压缩(zip)。压缩包内的条目名以 '/' 分隔，相对于被压缩目录的上一级，
    /// 如备份 AppPath\data 得到 "data/NetExam.db"，解压到 AppPath 即还原。
    /// </summary>
    public static class FileSystemHelper
    {
        public static void DelTree(string path)
        {
            Func.DelTree(path);
        }

        //清空目录中的文件及子目录，保留目录本身
        public static void EmptyFolder(string path)
        {
            // Files are deleted first and then each subfolder recursively; the folder itself
            // stays.
            foreach (string f in Directory.GetFiles(path)) File.Delete(f);
            foreach (string d in Directory.GetDirectories(path)) Directory.Delete(d, true);
        }

        //path 须在 folder 之内(含 ..\ 的路径按其实际位置判断)，否则抛出异常；返回 path
        public static string InFolder(string folder, string path)
        {
            // The trailing separator stops sibling names from matching: root C:\data\ is not a
            // prefix of C:\data2\x. The comparison ignores case.
            string root = Path.GetFullPath(folder.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves .. before the check, so data\..\x is judged by where x actually
            // lies.
            if (!Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException(path);
            return path;
        }

        public static void CreateDir(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static void CreateFile(string path)
        {
            // Parent folders are created first. Closing the stream releases the handle, so the
            // empty file can be opened again at once.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.Create(path).Close();
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }

        //递归复制目录
        public static void CopyDir(string src, string dest)
        {
            Directory.CreateDirectory(dest);
            // Existing files in dest are overwritten; subfolders are copied by recursion.
            foreach (string f in Directory.GetFiles(src))
                File.Copy(f, Path.Combine(dest, Path.GetFileName(f)), true);
            foreach (string d in Directory.GetDirectories(src))
                CopyDir(d, Path.Combine(dest, Path.GetFileName(d)));
        }

        //压缩整个目录，条目保留目录名(如 data/...)
        public static bool Compress(string sourceFolder, string destFile)
        {
            try
            {
                // Trailing separators are trimmed so that GetFileName returns the folder name:
                // C:\App\data\ gives data, and a file inside becomes the entry data/NetExam.db.
                string folder = Path.GetFullPath(sourceFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string name = Path.GetFileName(folder);
                using (ZipArchive zip = new ZipArchive(new FileStream(destFile, FileMode.Create), ZipArchiveMode.Create))
                {
                    // folder.Length + 1 skips the folder path and its separator, which leaves the
                    // path relative to the folder.
                    foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                        AddEntry(zip, f, name + "/" + f.Substring(folder.Length + 1).Replace('\\', '/'));
                }
                return true;
            }
            catch
            {
                // Any error is reported as false instead of being thrown.
                return false;
            }
        }

        //压缩单个文件，条目为文件名
        public static void CompressFile(string sourceFile, string destFile)
        {
            using (ZipArchive zip = new ZipArchive(new FileStream(destFile, FileMode.Create), ZipArchiveMode.Create))
                AddEntry(zip, sourceFile, Path.GetFileName(Path.GetFullPath(sourceFile)));
        }

        //解压到指定目录，覆盖已有文件
        public static void DeCompress(string archive, string destDir)
        {
            using (ZipArchive zip = new ZipArchive(File.OpenRead(archive), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    // An entry with an empty Name is a folder entry and has no content to write.
                    if (entry.Name == string.Empty) continue;
                    // InFolder throws before anything is written outside destDir.
                    string target = InFolder(destDir, Path.Combine(destDir, entry.FullName.Replace('/', Path.DirectorySeparatorChar)));
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
                    // FileMode.Create overwrites an existing file.
                    using (Stream input = entry.Open())
                    using (FileStream output = new FileStream(target, FileMode.Create))
                        input.CopyTo(output);
                }
            }
        }

        //数据库文件可能正被打开，以共享方式读取
        private static void AddEntry(ZipArchive zip, string file, string entryName)
        {
            using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (Stream output = zip.CreateEntry(entryName).Open())
                input.CopyTo(output);
        }
    }
}
