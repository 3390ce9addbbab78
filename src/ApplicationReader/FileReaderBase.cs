/*
 * Provides shared steps for the format readers: checking a path, unpacking an application archive
 * into the temporary directory that FileHelper manages, loading XML from it, and deleting that
 * directory. Readers call Clear before UnzipApplication so that files left from an earlier run do
 * not mix with the new ones.
 */
using System;
using DtmAuditTool.Helpers;
using System.Xml;
using DtmAuditTool.Exceptions;
using System.Diagnostics.CodeAnalysis;

namespace DtmAuditTool.ApplicationReader
{
    [ExcludeFromCodeCoverage]
    public abstract class FileReaderBase
    {
        public void CheckFile(string path)
        {
            if (string.IsNullOrEmpty(path)
               || !System.IO.File.Exists(path))
            {
                throw new ArgumentException();
            }
        }

        public void UnzipApplication(string appPath)
        {
            string tempDir;

            try
            {
                tempDir = FileHelper.CreateAppTempDirectory();
                FileHelper.UnzipDirectory(tempDir, appPath);
            }
            catch (Exception)
            {
                throw new WrongAppFormatException();
            }
        }

        public XmlDocument LoadXmlFile(string xmlFilePath)
        {
            try
            {
                var doc = new XmlDocument();
                // With XmlResolver set to null, the document does not resolve external entities or
                // DTDs while it loads.
                doc.XmlResolver = null;
                doc.Load(xmlFilePath);
                return doc;
            }
            catch(Exception)
            {
                throw new WrongAppFormatException();
            }
        }

        public void Clear()
        {
            FileHelper.DeleteAppTempDirectory();
        }


    }
}
