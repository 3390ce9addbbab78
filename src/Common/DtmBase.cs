/*
 * Holds the identifying fields shared by application, computer and audited DTM objects. All four
 * fields start as empty strings rather than null.
 */
using System;

namespace DtmAuditTool.Common
{
    public abstract class DtmBase : IDtmBase
    {
        public DtmBase()
        {
            this.DtmName = this.DeviceName = this.Vendor = this.ProgId = String.Empty;
        }

        public string DtmName { get; set; }
        public string DeviceName { get; set; }
        public string Vendor { get; set; }
        public string ProgId { get; set; }
    }
}
