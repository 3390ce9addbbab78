/*
 * Reads the DTM audit record stored inside a .sta application. The archive is unpacked to the
 * temporary directory and the record XML in its ThirdParty folder is loaded. Each child of the
 * first DtmAuditRecorder element then becomes one AppDtmObject. Clear and UnzipApplication must
 * run before GetXmlFilePath is used, because that path points into FileHelper.TempPath.
 */
using DtmAuditTool.Common;
using DtmAuditTool.Exceptions;
using DtmAuditTool.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DtmAuditTool.ApplicationReader
{
    public class StaFileReader : FileReaderBase, IFileReader
    {
        public List<IAppDtmObject> GetDtmList(string path)
        {
            var dtmList = new List<IAppDtmObject>();
            this.Clear();
            this.UnzipApplication(path);

            var xmlFilePath = this.GetXmlFilePath();
            if (!File.Exists(xmlFilePath))
            {
                throw new DtmAuditRecordMissingException();
            }

            var doc = this.LoadXmlFile(xmlFilePath);
            // When no DtmAuditRecorder element exists, indexing an empty XmlNodeList gives null
            // rather than throwing, so the null reaches CheckXmlNode.
            var recorderNode = doc.GetElementsByTagName("DtmAuditRecorder")[0];

            FileHelper.CheckXmlNode(recorderNode, "DtmAuditRecorder");

            foreach (XmlNode dtmNode in recorderNode.ChildNodes)
            {
                IAppDtmObject dtmObj = new AppDtmObject();
                dtmObj.DtmName = XmlHelper.TryToGetAttribute(dtmNode, "DtmName");
                dtmObj.Vendor = XmlHelper.TryToGetAttribute(dtmNode, "DtmVendor");
                dtmObj.DtmVersion = XmlHelper.TryToGetAttribute(dtmNode, "DtmVersion");
                dtmObj.DeviceName = XmlHelper.TryToGetAttribute(dtmNode, "DeviceName");
                dtmObj.DeviceVersion = XmlHelper.TryToGetAttribute(dtmNode, "DeviceVersion");
                dtmObj.ProgId = XmlHelper.TryToGetAttribute(dtmNode, "ProgId");

                // Dataset compatibility is set only when the attribute is exactly "1". Otherwise
                // the constructor defaults stay: false and an empty CurrentDataSetId.
                if (XmlHelper.TryToGetAttribute(dtmNode, "SupportDatasetCompatibility") == "1")
                {
                    dtmObj.SupportDatasetCompat = true;
                    dtmObj.CurrentDataSetId = XmlHelper.TryToGetAttribute(dtmNode, "CurrentDatasetID");
                }

                dtmList.Add(dtmObj);
            }

            return dtmList;
        }

        public string GetXmlFilePath()
        {
            return Path.Combine(FileHelper.TempPath, "ThirdParty", "DtmAuditRecord.xml");
        }
    }
}
