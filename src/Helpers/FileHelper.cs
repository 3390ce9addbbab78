/*
 * Static file-system helpers built around one shared temp directory path, which defaults to a
 * DtmAuditTool folder under the system temp path and can be changed through TempPath.
 * CreateAppTempDirectory and DeleteAppTempDirectory act on whatever that path is when they are
 * called. The other helpers check paths or XML nodes by throwing, zip or unzip directories, and
 * copy or inspect files once CheckPath has confirmed the file exists.
 */
using DtmAuditTool.Exceptions;
using System;
using System.IO;

namespace DtmAuditTool.Helpers
{
    public class FileHelper
    {
        /// <summary>
        /// Static and settable, so any change is seen by every later caller in the process.
        /// </summary>
        private static string tempPath = Path.Combine(Path.GetTempPath(), "DtmAuditTool");
        public static string TempPath
        {
            get { return tempPath; }
            set { tempPath = value; }
        }

        public static string CreateAppTempDirectory()
        {
            CreateTempDirectory(TempPath);
            return TempPath;
        }

        /// <summary>
        /// Skips the delete when TempPath has been set to null or empty.
        /// </summary>
        public static void DeleteAppTempDirectory()
        {
            if (!string.IsNullOrEmpty(TempPath))
            {
                DeleteTempDirectory(TempPath);
            }
        }

        /// <summary>
        /// Throws ArgumentException when TempPath is null or empty, then FileNotFoundException when
        /// no file exists at filePath; a directory path also fails, because FileInfo.Exists is
        /// false for directories.
        /// </summary>
        public static void CheckPath(string filePath)
        {
            if (string.IsNullOrEmpty(TempPath))
            {
                throw new ArgumentException();
            }
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists)
            {
                throw new FileNotFoundException();
            }
        }

        public static void CheckXmlNode(System.Xml.XmlNode xmlNode, string id = "")
        {
            // The message names the node only when an id is given.
            string errorMessage = !string.IsNullOrEmpty(id) ? $"The Xml Node \"{id}\" has not been found" : "The Xml Node has not been found";
            if (xmlNode == null)
            {
                throw new System.Xml.XmlException(errorMessage);
            }
        }

        /// <summary>
        /// Takes the target first and the source second, the reverse of ZipFile.ExtractToDirectory.
        /// </summary>
        public static void UnzipDirectory(string sTargetDirectoryPath, string sSourceZipFilePath)
        {
            System.IO.Compression.ZipFile.ExtractToDirectory(sSourceZipFilePath, sTargetDirectoryPath);
        }

        public static void ZipDirectory(string sSourceDirectoryPath, string sTargetZipFilePath)
        {
            System.IO.Compression.ZipFile.CreateFromDirectory(sSourceDirectoryPath, sTargetZipFilePath);
        }

        public static void CopyFile(string sSrcFilePath, string sDestFilePath)
        {
            CheckPath(sSrcFilePath);
            // File.Copy with no overwrite flag throws if the destination file already exists.
            File.Copy(sSrcFilePath, sDestFilePath);
        }

        public static string GetFileNameFromPath(string path)
        {
            CheckPath(path);
            var fileInfo = new FileInfo(path);
            return fileInfo.Name;
        }

        public static string GetDirectoryPathFromFile(string filePath)
        {
            CheckPath(filePath);
            var fileInfo = new FileInfo(filePath);
            return fileInfo.DirectoryName;
        }

        private static void CreateTempDirectory(string sTempDirectoryPath)
        {
            if (!Directory.Exists(sTempDirectoryPath))
            {
                Directory.CreateDirectory(sTempDirectoryPath);
            }
        }

        private static void DeleteTempDirectory(string sTempDirectoryPath)
        {
            if (Directory.Exists(sTempDirectoryPath))
            {
                // The recursive delete removes everything under the temp folder.
                Directory.Delete(sTempDirectoryPath, true);
            }
        }
    }
}
