/*
 * Describes a DTM entry as listed in the computer's DTM catalog, including its dataset support
 * level and supported dataset format IDs. The strings start empty and the ID list starts as an
 * empty list rather than null.
 */
using System.Collections.Generic;

namespace DtmAuditTool.Common
{
    public class PcDtmObject : DtmBase, IPcDtmObject
    {
        public PcDtmObject()
        {
            this.DtmVersion = this.DeviceVersion = this.SupportedDatasetLevel = string.Empty;
            this.SupportedDatasetId = new List<string>();
        }

        public string DtmVersion { get; set; }

        public string DeviceVersion { get; set; }

        public string SupportedDatasetLevel { get; set; }

        public List<string> SupportedDatasetId { get; set; }
    }
}
