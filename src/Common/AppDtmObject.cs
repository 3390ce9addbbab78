/*
 * Describes a DTM entry read from an application file, adding version and dataset-compatibility
 * data to the shared identifying fields. Every string starts empty and compatibility starts false.
 */
using System;

namespace DtmAuditTool.Common
{
    public class AppDtmObject : DtmBase, IAppDtmObject
    {
        public AppDtmObject()
        {
            this.DtmVersion = this.DeviceVersion = this.CurrentDataSetId = String.Empty;
            this.SupportDatasetCompat = false;
        }

        public string DtmVersion { get; set; }

        public string DeviceVersion { get; set; }

        public bool SupportDatasetCompat { get; set; }

        public string CurrentDataSetId { get; set; }
    }
}
