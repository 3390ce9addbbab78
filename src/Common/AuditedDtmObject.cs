/*
 * Holds the audit result for one application DTM compared against the computer. The second
 * constructor copies only the device name, DTM name, vendor and ProgId from an IAppDtmObject. Both
 * version strings and the comment stay empty, and all four status flags stay Unknown until they
 * are filled in later.
 */
using DtmAuditTool.Common;
using System;

namespace DtmAuditTool.Common
{
    public class AuditedDtmObject : DtmBase, IAuditedDtmObject
    {
        public AuditedDtmObject()
        {
            this.DtmVersionInApp = this.DtmVersionInPC = this.Comment = String.Empty;            
            this.DtmIsInstalled = this.AppCanBeOpen = this.AppCanBeBuilt = this.BackwardSupported = CBoolStatus.Unknown;
        }

        public AuditedDtmObject(IAppDtmObject dtmObj) : this()
        {
            this.CopyFromIDtmObject(dtmObj);
        }

        public string DtmVersionInApp { get; set; }
        public string DtmVersionInPC { get; set; }
        public CBoolStatus DtmIsInstalled { get; set; }
        public CBoolStatus AppCanBeOpen { get; set; }
        public CBoolStatus AppCanBeBuilt { get; set; }
        public CBoolStatus BackwardSupported { get; set; }
        public string Comment { get; set; }

        private void CopyFromIDtmObject(IAppDtmObject dtmObj)
        {
            this.DeviceName = dtmObj.DeviceName;
            this.DtmName = dtmObj.DtmName;
            this.Vendor = dtmObj.Vendor;
            this.ProgId = dtmObj.ProgId;
        }
    }
}
