/*
 * Tests the audit end to end. Each test gets a fresh temp directory holding a small DTM catalog
 * and zips XML content into an application archive. It then runs the singleton's AuditApplication
 * and GetAuditedDtmObjectList and compares the rows, joined with ';'. The catalog reader points
 * either at the test catalog or at an absent file. One test writes a key under HKEY_LOCAL_MACHINE,
 * which needs the rights to write that hive, and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DtmAuditTool.Common;
using DtmAuditTool.Exceptions;
using DtmAuditTool.Helpers;
using DtmAuditTool.Properties;
using Microsoft.Win32;
using Xunit;

namespace DtmAuditTool.Tests
{
    // The readers all extract into FileHelper.TempPath and the facade is a singleton: these tests stay in one class.
    public class AuditTests : IDisposable
    {
        /// <summary>
        /// CompatDtm lists data set formats DS0 and DS1, while IncompatDtm lists only DS1. This
        /// difference decides the build result for their 3.0 entries in the application. LastUUID
        /// 'uuid-1' is the value the registry test matches.
        /// </summary>
        private const string Catalog =
            "<DTMCatalog xmlns:d2p1='urn:fdt'>" +
            "<DTMModificationFlag d2p1:LastUUID='uuid-1' />" +
            "<DTMInfo d2p1:Name='SameDtm' d2p1:Vendor='V' d2p1:Version='1.0' d2p1:ProgID='Same.Prog'><DeviceType d2p1:Name='SameDevice' d2p1:Version='1' /></DTMInfo>" +
            "<DTMInfo d2p1:Name='OlderDtm' d2p1:Vendor='V' d2p1:Version='2.0' d2p1:ProgID='Older.Prog'><DeviceType d2p1:Name='OlderDevice' d2p1:Version='1' /></DTMInfo>" +
            "<DTMInfo d2p1:Name='CompatDtm' d2p1:Vendor='V' d2p1:Version='2.0' d2p1:ProgID='Compat.Prog'><DeviceType d2p1:Name='CompatDevice' d2p1:Version='1'>" +
            "<SupportedDataSetFormats d2p1:SupportLevel='full'><FormatID>DS0</FormatID><FormatID>DS1</FormatID></SupportedDataSetFormats></DeviceType></DTMInfo>" +
            "<DTMInfo d2p1:Name='IncompatDtm' d2p1:Vendor='V' d2p1:Version='2.0' d2p1:ProgID='Incompat.Prog'><DeviceType d2p1:Name='IncompatDevice' d2p1:Version='1'>" +
            "<SupportedDataSetFormats d2p1:SupportLevel='full'><FormatID>DS1</FormatID></SupportedDataSetFormats></DeviceType></DTMInfo>" +
            "</DTMCatalog>";

        // Three levels of DTMs; OtherDtm shares SameDevice with SameDtm.
        private const string Xef =
            "<FEFExchangeFile><DTMTopology><DTMRoot><DTMRootSubNodes>" +
            "<DTMNode dtmName='SameDtm' dtmVersion='1.0' progId='Same.Prog' deviceName='SameDevice'><DTMSubNodes>" +
            "<DTMNode dtmName='OlderDtm' dtmVersion='1.0' progId='Older.Prog' deviceName='OlderDevice'><DTMSubNodes>" +
            "<DTMNode dtmName='CompatDtm' dtmVersion='3.0' progId='Compat.Prog' deviceName='CompatDevice'>" +
            "<DataSetFormats supportDataSetCompat='1'><CurrentDataSetID dataSetID='DS1' /></DataSetFormats></DTMNode>" +
            "<DTMNode dtmName='OtherDtm' dtmVersion='1.0' progId='Other.Prog' deviceName='SameDevice' />" +
            "</DTMSubNodes></DTMNode>" +
            "<DTMNode dtmName='IncompatDtm' dtmVersion='3.0' progId='Incompat.Prog' deviceName='IncompatDevice'>" +
            "<DataSetFormats supportDataSetCompat='1'><CurrentDataSetID dataSetID='DS9' /></DataSetFormats></DTMNode>" +
            "</DTMSubNodes></DTMNode>" +
            "<DTMNode dtmName='MissingDtm' dtmVersion='1.0' progId='Missing.Prog' deviceName='MissingDevice' />" +
            "<DTMNode dtmName='BMENOC0301' dtmVersion='1.0' progId='Core.Prog' deviceName='CoreDevice' />" +
            "</DTMRootSubNodes></DTMRoot></DTMTopology></FEFExchangeFile>";

        /// <summary>
        /// The record describes CompatDtm exactly as the Xef does, so the .sta and .stu audits
        /// should give the same row as the .zef audit gives for CompatDtm.
        /// </summary>
        private const string Record =
            "<DtmAuditRecorder><Dtm DtmName='CompatDtm' DtmVendor='V' DtmVersion='3.0' DeviceName='CompatDevice' DeviceVersion='1' ProgId='Compat.Prog' " +
            "SupportDatasetCompatibility='1' CurrentDatasetID='DS1' /></DtmAuditRecorder>";

        /// <summary>
        /// The GUID suffix keeps parallel or leftover runs from sharing a directory.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "DtmAuditTool.Tests." + Guid.NewGuid().ToString("N"));

        public AuditTests()
        {
            Directory.CreateDirectory(this.dir);
            // The catalog is rewritten for every test, because xUnit builds a new instance per
            // test.
            File.WriteAllText(Path.Combine(this.dir, "DTMCatalog.xml"), Catalog);
        }

        public void Dispose()
        {
            // The recursive delete also removes the archives and their .content staging folders.
            Directory.Delete(this.dir, true);
        }

        [Fact]
        public void AuditApplication_Zef_AppliesEachRuleOncePerDevice()
        {
            // The rows follow the topology depth first. OtherDtm gives no row because SameDevice
            // already has one, so six DTMs appear for seven nodes.
            var rows = this.Audit(this.MakeArchive("app.zef", "unitpro.xef", Xef), this.CatalogReader());

            // Worked cases: OlderDtm at 1.0 in the app against 2.0 on the PC still builds but is
            // not backward supported. CompatDtm and IncompatDtm are both 3.0 against 2.0; DS1 is
            // in the catalog list and builds, while DS9 is not and fails. MissingDtm can still be
            // opened; BMENOC0301, though equally missing, cannot.
            Assert.Equal(new[]
            {
                "SameDevice;SameDtm;1.0;1.0;Yes;Yes;Yes;Yes;",
                "OlderDevice;OlderDtm;1.0;2.0;Yes;Yes;Yes;No;" + Resources.Info_DtmNotBackwardCompatible,
                "CompatDevice;CompatDtm;3.0;2.0;Yes;Yes;Yes;Yes;",
                "IncompatDevice;IncompatDtm;3.0;2.0;Yes;Yes;No;No;" + Resources.Info_NewDtmVersionMustBeInstalled,
                "MissingDevice;MissingDtm;1.0;" + Resources.Info_DtmNotInstalled + ";No;Yes;No;No;" + Resources.Info_DtmMustBeInstalled,
                "CoreDevice;BMENOC0301;1.0;" + Resources.Info_DtmNotInstalled + ";No;No;No;No;" + Resources.Info_DtmMustBeInstalled,
            }, rows);
        }

        [Theory]
        [InlineData("app.sta", "ThirdParty/DtmAuditRecord.xml")]
        [InlineData("app.stu", "DtmAuditRecord.xml")]
        public void AuditApplication_StaStu_ReadsTheDtmAuditRecord(string appName, string recordEntry)
        {
            // The .sta record lives under ThirdParty while the .stu record sits at the archive
            // root; both must give the CompatDtm row.
            var rows = this.Audit(this.MakeArchive(appName, recordEntry, Record), this.CatalogReader());

            Assert.Equal(new[] { "CompatDevice;CompatDtm;3.0;2.0;Yes;Yes;Yes;Yes;" }, rows);
        }

        [Fact]
        public void AuditApplication_WithoutCatalog_GivesUnknownVersionInPc()
        {
            var computerReader = new ComputerReader.ComputerReader();
            // Pointing at a file that does not exist makes the catalog absent without touching the
            // real one.
            computerReader.DtmCatalogPath = Path.Combine(this.dir, "absent.xml");

            var rows = this.Audit(this.MakeArchive("app.zef", "unitpro.xef", Xef), computerReader);

            // A missing catalog does not stop the audit: all six rows still appear.
            Assert.Equal(6, rows.Count);
            // Column 3 is DtmVersionInPC, which every row reports as "?".
            Assert.All(rows, row => Assert.Equal("?", row.Split(';')[3]));
        }

        [Fact]
        public void AuditApplication_RefusesBadApplications()
        {
            var computerReader = this.CatalogReader();
            var textFile = Path.Combine(this.dir, "app.txt");
            File.WriteAllText(textFile, "text");
            var notZip = Path.Combine(this.dir, "notzip.zef");
            File.WriteAllText(notZip, "text");

            // An unknown extension is refused even though the file exists.
            Assert.Throws<AppTypeUnknownException>(() => this.Audit(textFile, computerReader));
            // A .zef path that does not exist gives ArgumentException rather than one of the
            // audit's own exceptions.
            Assert.Throws<ArgumentException>(() => this.Audit(Path.Combine(this.dir, "absent.zef"), computerReader));
            // A text file with a .zef name fails as a wrong format.
            Assert.Throws<WrongAppFormatException>(() => this.Audit(notZip, computerReader));
            // The record is placed under another name, so neither archive type finds it.
            Assert.Throws<DtmAuditRecordMissingException>(() => this.Audit(this.MakeArchive("norecord.sta", "other.xml", Record), computerReader));
            Assert.Throws<DtmAuditRecordMissingException>(() => this.Audit(this.MakeArchive("norecord.stu", "other.xml", Record), computerReader));
            var emptyTopology = this.MakeArchive("empty.zef", "unitpro.xef", "<FEFExchangeFile><DTMTopology><DTMRoot /></DTMTopology></FEFExchangeFile>");
            // A topology whose DTMRoot lacks DTMRootSubNodes raises XmlException with this exact
            // message.
            var error = Assert.Throws<XmlException>(() => this.Audit(emptyTopology, computerReader));
            Assert.Equal("The Xml Node \"DTMRootSubNodes\" has not been found", error.Message);
        }

        [Fact]
        public void DtmIsInstalled_MatchesProgIdAndDeviceName()
        {
            var computerReader = this.CatalogReader();
            // The catalog is loaded explicitly before DtmIsInstalled is queried.
            computerReader.LoadDtmCatalog();

            // The ProgId match ignores case ("same.prog" finds Same.Prog), but the device name
            // must also match the catalog's DeviceType.
            Assert.True(this.IsInstalled(computerReader, "same.prog", "SameDevice"));
            Assert.False(this.IsInstalled(computerReader, "Same.Prog", "OlderDevice"));
            Assert.False(this.IsInstalled(computerReader, "Absent.Prog", "SameDevice"));
        }

        [Fact]
        public void DtmCatalogIsUpToDate_ComparesRegistryFlagWithLastUuid()
        {
            const string keyPath = @"SOFTWARE\FDT\DTMCatalogUpdates";
            var computerReader = this.CatalogReader();
            bool upToDate;
            try
            {
                // The catalog's LastUUID is 'uuid-1', so writing that value as ModificationFlag
                // should read as up to date, and 'uuid-2' should not.
                using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
                {
                    key.SetValue("ModificationFlag", "uuid-1");
                }
                computerReader.DtmCatalogIsUpToDate(out upToDate);
                Assert.True(upToDate);

                using (var key = Registry.LocalMachine.CreateSubKey(keyPath))
                {
                    key.SetValue("ModificationFlag", "uuid-2");
                }
                computerReader.DtmCatalogIsUpToDate(out upToDate);
                Assert.False(upToDate);
            }
            finally
            {
                // Passing false means cleanup does not throw if the key was never created.
                Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
            }
        }

        private ComputerReader.ComputerReader CatalogReader()
        {
            var computerReader = new ComputerReader.ComputerReader();
            computerReader.DtmCatalogPath = Path.Combine(this.dir, "DTMCatalog.xml");
            return computerReader;
        }

        /// <summary>
        /// Only ProgId and DeviceName are set, which are the two fields this test shows the lookup
        /// using.
        /// </summary>
        private bool IsInstalled(ComputerReader.ComputerReader computerReader, string progId, string deviceName)
        {
            bool installed;
            computerReader.DtmIsInstalled(new PcDtmObject { ProgId = progId, DeviceName = deviceName }, out installed);
            return installed;
        }

        /// <summary>
        /// The application is staged in an "&lt;appName&gt;.content" folder and then zipped into
        /// the test directory under appName. The entry may include a subfolder, as with
        /// ThirdParty/DtmAuditRecord.xml, so its parent folder is created first.
        /// </summary>
        private string MakeArchive(string appName, string entry, string content)
        {
            var contentDir = Path.Combine(this.dir, appName + ".content");
            var entryPath = Path.Combine(contentDir, entry);
            Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
            File.WriteAllText(entryPath, content);
            var appPath = Path.Combine(this.dir, appName);
            FileHelper.ZipDirectory(contentDir, appPath);
            return appPath;
        }

        /// <summary>
        /// This uses the same two-call order and column order as the console example.
        /// </summary>
        private List<string> Audit(string appPath, ComputerReader.ComputerReader computerReader)
        {
            List<IAuditedDtmObject> audited;
            DtmAuditTool.DtmAuditTool.Instance.AuditApplication(appPath, computerReader);
            DtmAuditTool.DtmAuditTool.Instance.GetAuditedDtmObjectList(out audited);
            return audited.Select(x => string.Join(";", x.DeviceName, x.DtmName, x.DtmVersionInApp, x.DtmVersionInPC, x.DtmIsInstalled,
                x.AppCanBeOpen, x.AppCanBeBuilt, x.BackwardSupported, x.Comment)).ToList();
        }
    }
}
