/*
 * Reads DTM entries from a .zef application by unpacking it and loading unitpro.xef from the
 * temporary directory. The DTM tree under DTMTopology is walked to a fixed depth of three levels.
 * Each root node, its DTMSubNodes children and their DTMSubNodes children each yield one
 * AppDtmObject through FillDtmObject, in document order with each parent ahead of its children.
 * Unlike the other readers, there is no separate existence check for the xef file; a load failure
 * surfaces as WrongAppFormatException from LoadXmlFile.
 */
using DtmAuditTool.Common;
using DtmAuditTool.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DtmAuditTool.ApplicationReader
{
    public class ZefFileReader : FileReaderBase, IFileReader
    {
        public List<IAppDtmObject> GetDtmList(string path)
        {
            var dtmList = new List<IAppDtmObject>();
            this.Clear();
            this.UnzipApplication(path);
            var xefPath = this.GetXefFilePath();
            var doc = this.LoadXmlFile(xefPath);

            var dtmTopologyNode = doc.GetElementsByTagName("DTMTopology")[0];
            FileHelper.CheckXmlNode(dtmTopologyNode, "DTMTopology");
            // DTMRootSubNodes is found by position, as the first child of DTMTopology's first
            // child, and not by name; CheckXmlNode then receives it together with the expected
            // name.
            var dtmRootNodesNode = dtmTopologyNode.FirstChild.FirstChild;
            FileHelper.CheckXmlNode(dtmRootNodesNode, "DTMRootSubNodes");

            foreach (XmlNode node in dtmRootNodesNode)
            {
                dtmList.Add(this.FillDtmObject(node));
                var subNode = XmlHelper.GetXmlChildNodeByName(node, "DTMSubNodes");
                if (subNode != null)
                {
                    foreach (XmlNode subsubNode in subNode)
                    {
                        dtmList.Add(this.FillDtmObject(subsubNode));
                        var secondSubSubNode = XmlHelper.GetXmlChildNodeByName(subsubNode, "DTMSubNodes");

                        if (secondSubSubNode != null)
                        {
                            // This is the deepest level read. DTMSubNodes below a third-level node
                            // are not visited.
                            foreach (XmlNode thirdLevelNode in secondSubSubNode)
                            {

                                dtmList.Add(this.FillDtmObject(thirdLevelNode));
                            }
                        }

                    }
                }
            }

            return dtmList;
        }

        public string GetXefFilePath()
        {
            return Path.Combine(FileHelper.TempPath, "unitpro.xef");
        }


        /// <summary>
        /// Attribute names here start in lowercase, unlike those in the STA and STU records.
        /// Dataset compatibility is set only when DataSetFormats has supportDataSetCompat equal to
        /// "1" and also contains a CurrentDataSetID child. If either is missing, the flag stays
        /// false and the ID stays empty.
        /// </summary>
        public IAppDtmObject FillDtmObject(XmlNode xmlDtmNode)
        {
            IAppDtmObject dtmObj = new AppDtmObject();
            dtmObj.DtmName = XmlHelper.TryToGetAttribute(xmlDtmNode, "dtmName");
            dtmObj.Vendor = XmlHelper.TryToGetAttribute(xmlDtmNode, "dtmVendor");
            dtmObj.DtmVersion = XmlHelper.TryToGetAttribute(xmlDtmNode, "dtmVersion");
            dtmObj.ProgId = XmlHelper.TryToGetAttribute(xmlDtmNode, "progId");
            dtmObj.DeviceName = XmlHelper.TryToGetAttribute(xmlDtmNode, "deviceName");
            dtmObj.DeviceVersion = XmlHelper.TryToGetAttribute(xmlDtmNode, "deviceVersion");
            var dtmDatasetNode = XmlHelper.GetXmlChildNodeByName(xmlDtmNode, "DataSetFormats");

            if (dtmDatasetNode != null)
            {
                bool supportDataset = XmlHelper.TryToGetAttribute(dtmDatasetNode, "supportDataSetCompat") == "1";

                if (supportDataset)
                {
                    var currentDatasetNode = XmlHelper.GetXmlChildNodeByName(dtmDatasetNode,
                        "CurrentDataSetID");

                    if (currentDatasetNode != null)
                    {
                        dtmObj.SupportDatasetCompat = true;
                        dtmObj.CurrentDataSetId = XmlHelper.TryToGetAttribute(currentDatasetNode, "dataSetID");
                    }
                }
            }

            return dtmObj;
        }
    }
}
