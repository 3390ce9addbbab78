/*
 * Reads the DTM catalog XML on the local computer and answers three questions: whether it loads,
 * whether a DTM with a given ProgId and device name is listed, and whether it matches the registry
 * update flag. LoadDtmCatalog, called directly or through DtmCatalogIsInstalled, must run before
 * TryToGetRelatedDtmViaProgId or DtmIsInstalled, because those read the document it stores.
 * DtmCatalogPath defaults to a location under the common application data folder and can be
 * changed before loading.
 */
namespace DtmAuditTool.ComputerReader
{
    using Common;    
    using System;
    using System.IO;
    using System.Xml;
    using Properties;
    using Microsoft.Win32;
    using Helpers;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class ComputerReader : IComputerReader
    {
        private XmlDocument xmlRepositoryDoc;

        /// <summary>
        /// Combines the machine-wide CommonApplicationData folder with the relative catalog path
        /// taken from the resources.
        /// </summary>
        private string defaultDtmRepositoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), 
                                                               Resources.DTMCatalogPath);

        public ComputerReader()
        {
            this.DtmCatalogPath = this.defaultDtmRepositoryPath;
        }

        public string DtmCatalogPath { get; set; }

        public void LoadDtmCatalog()
        {
            FileHelper.CheckPath(this.DtmCatalogPath);
            this.xmlRepositoryDoc = new XmlDocument();
            this.xmlRepositoryDoc.Load(this.DtmCatalogPath);
        }

        public void TryToGetRelatedDtmViaProgId(string progId, string deviceName, out IPcDtmObject dtmObj)
        {
            // If LoadDtmCatalog has not run, the document is null and the lookup throws
            // ArgumentNullException.
            if (this.xmlRepositoryDoc == null)
            {
                throw new ArgumentNullException();
            }

            dtmObj = null;
            // The lookup returns the first DTMInfo whose ProgID matches ignoring case and that has
            // a DeviceType child whose Name also matches. If nothing matches, dtmObj stays null.
            // Attribute names keep the d2p1 prefix as written in the catalog.
            foreach (XmlNode node in this.xmlRepositoryDoc.GetElementsByTagName("DTMInfo"))
            {
                string currentProgId = XmlHelper.TryToGetAttribute(node, "d2p1:ProgID");                

                if (!String.IsNullOrEmpty(currentProgId) && currentProgId.Equals(progId, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (XmlNode deviceNameNode in node.ChildNodes)
                    {
                        if (deviceNameNode.Name.Equals("DeviceType", StringComparison.OrdinalIgnoreCase))
                        {
                            string currentDeviceName = XmlHelper.TryToGetAttribute(deviceNameNode, "d2p1:Name");
                            if (!String.IsNullOrEmpty(currentDeviceName) && currentDeviceName.Equals(deviceName, StringComparison.OrdinalIgnoreCase))
                            {
                                dtmObj = this.FillDtmObject(node, deviceNameNode);
                                return;
                            }                            
                        }                        
                    }
                }
            }            
        }
        
        /// <summary>
        /// Installation is judged from the catalog alone: the DTM counts as installed when the
        /// ProgId and device name lookup finds an entry. The versions in dtmObj play no part.
        /// </summary>
        public void DtmIsInstalled(IPcDtmObject dtmObj, out bool dtmIsInstalled)
        {
            dtmIsInstalled = false;

            IPcDtmObject relatedDtmObj = null;
            this.TryToGetRelatedDtmViaProgId(dtmObj.ProgId, dtmObj.DeviceName, out relatedDtmObj);

            if (relatedDtmObj != null)
            {
                dtmIsInstalled = true;
            }
        }

        /// <summary>
        /// Any exception from checking or loading the catalog is swallowed and reported as false.
        /// On success, the loaded document is kept for later lookups.
        /// </summary>
        public void DtmCatalogIsInstalled(out bool dtmCatalogIsInstalled)
        {
            dtmCatalogIsInstalled = false;
            try
            {
                this.LoadDtmCatalog();
                dtmCatalogIsInstalled = true;
            }
            catch (Exception)
            {
            }
        }

        public void DtmCatalogIsUpToDate(out bool dtmCatalogIsUpToDate)
        {
            dtmCatalogIsUpToDate = false;
            var updateFromRegistry = this.GetDtmCatalogUpdatesFromRegistry();            
            var updateFromUPFiles = this.GetDtmCatalogUpdatesFromUPFiles();

            // The catalog counts as up to date when the registry ModificationFlag equals the
            // catalog's LastUUID attribute, ignoring case. When neither registry key exists, the
            // registry side is empty, and it then equals a catalog that has no LastUUID.
            dtmCatalogIsUpToDate = updateFromRegistry.Equals(updateFromUPFiles, StringComparison.CurrentCultureIgnoreCase);
            
        }

        private IPcDtmObject FillDtmObject(XmlNode xmlDtmInfoNode, XmlNode xmlDeviceTypeNode)
        {
            IPcDtmObject dtmObj = new PcDtmObject();
            dtmObj.DtmName = XmlHelper.TryToGetAttribute(xmlDtmInfoNode, "d2p1:Name");
            dtmObj.Vendor = XmlHelper.TryToGetAttribute(xmlDtmInfoNode, "d2p1:Vendor");
            dtmObj.DtmVersion = XmlHelper.TryToGetAttribute(xmlDtmInfoNode, "d2p1:Version");
            dtmObj.ProgId = XmlHelper.TryToGetAttribute(xmlDtmInfoNode, "d2p1:ProgID");
            dtmObj.DeviceName = XmlHelper.TryToGetAttribute(xmlDeviceTypeNode, "d2p1:Name");
            dtmObj.DeviceVersion = XmlHelper.TryToGetAttribute(xmlDeviceTypeNode, "d2p1:Version");

            // The dataset level and format IDs come from the SupportedDataSetFormats child of the
            // matched DeviceType. Without that child, the level stays empty and the list stays
            // empty.
            var dataSetFormatNode = XmlHelper.GetXmlChildNodeByName(xmlDeviceTypeNode, "SupportedDataSetFormats");

            if (dataSetFormatNode != null)
            {
                dtmObj.SupportedDatasetLevel = XmlHelper.TryToGetAttribute(dataSetFormatNode, "d2p1:SupportLevel");

                foreach (XmlNode formatNode in dataSetFormatNode.ChildNodes)
                {
                    if (formatNode.Name.Equals("FormatID", StringComparison.OrdinalIgnoreCase))
                    {
                        dtmObj.SupportedDatasetId.Add(formatNode.InnerText);
                    }
                }
            }

            return dtmObj;
        }

        private string GetDtmCatalogUpdatesFromRegistry()
        {
            var result = String.Empty;
            // The key under Wow6432Node is tried first and the plain SOFTWARE key second. The
            // result stays empty only when neither key opens.
            RegistryKey FDTCatalogKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\FDT\\DTMCatalogUpdates");

            if (FDTCatalogKey != null)
            {
                result = (string)FDTCatalogKey.GetValue("ModificationFlag");
            }
            else
            {
                FDTCatalogKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\FDT\\DTMCatalogUpdates");
                if (FDTCatalogKey != null)
                {
                    result = (string)FDTCatalogKey.GetValue("ModificationFlag");
                }
            }

            return result;
        }

        private string GetDtmCatalogUpdatesFromUPFiles()
        {
            var result = String.Empty;
            FileHelper.CheckPath(this.DtmCatalogPath);

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(this.DtmCatalogPath);            
            // The catalog is reloaded from disk rather than taken from the stored document. Only
            // the first DTMModificationFlag element is read, and its first attribute named
            // d2p1:LastUUID, compared ignoring case, supplies the value.
            var nodeModification = xmlDoc.GetElementsByTagName("DTMModificationFlag")[0];

            if (nodeModification != null)
            {                
                foreach (XmlAttribute attrib in nodeModification.Attributes)
                {
                    if (attrib.Name.Equals("d2p1:LastUUID", StringComparison.CurrentCultureIgnoreCase))
                    {
                        result = attrib.Value;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
