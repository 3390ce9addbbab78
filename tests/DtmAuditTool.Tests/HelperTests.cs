/*
 * Checks the XML and file helpers directly. XmlHelper reads, writes and finds nodes: a missing
 * attribute gives an empty string from the Try form and an exception from the strict form. Child
 * lookup ignores case, returns null when nothing matches and throws on a null parent. FileHelper
 * copies files and splits their paths, but only names files that exist.
 */
using System;
using System.IO;
using System.Xml;
using DtmAuditTool.Exceptions;
using DtmAuditTool.Helpers;
using Xunit;

namespace DtmAuditTool.Tests
{
    public class HelperTests
    {
        [Fact]
        public void XmlHelper_SetsGetsAndFindsNodes()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Root a='1'><Child /></Root>");
            var root = doc.DocumentElement;

            XmlHelper.SetAttribute(root, "a", "2");

            Assert.Equal("2", XmlHelper.GetAttribute(root, "a"));
            Assert.Equal(string.Empty, XmlHelper.TryToGetAttribute(root, "b"));
            Assert.Throws<XmlHelperException>(() => XmlHelper.GetAttribute(root, "b"));
            // "child" finds <Child />, which shows that the name comparison ignores case.
            Assert.Same(root.FirstChild, XmlHelper.GetXmlChildNodeByName(root, "child"));
            Assert.Null(XmlHelper.GetXmlChildNodeByName(root, "Other"));
            // A null parent raises XmlHelperException instead of returning null.
            Assert.Throws<XmlHelperException>(() => XmlHelper.GetXmlChildNodeByName(null, "Child"));
        }

        [Fact]
        public void FileHelper_CopiesAndNamesExistingFilesOnly()
        {
            var dir = Path.Combine(Path.GetTempPath(), "DtmAuditTool.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var source = Path.Combine(dir, "source.txt");
                var copy = Path.Combine(dir, "copy.txt");
                File.WriteAllText(source, "text");

                FileHelper.CopyFile(source, copy);

                Assert.Equal("text", File.ReadAllText(copy));
                Assert.Equal("copy.txt", FileHelper.GetFileNameFromPath(copy));
                // The directory comes back exactly as Path.Combine took it, without a trailing
                // separator.
                Assert.Equal(dir, FileHelper.GetDirectoryPathFromFile(copy));
                // Naming a file that does not exist throws FileNotFoundException instead of
                // returning its name.
                Assert.Throws<FileNotFoundException>(() => FileHelper.GetFileNameFromPath(Path.Combine(dir, "absent.txt")));
            }
            finally
            {
                // The temp directory is removed even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
