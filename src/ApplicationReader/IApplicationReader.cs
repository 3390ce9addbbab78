/*
 * Declares the application-type enum and the contract for reading an application's DTM list
 * through an out parameter.
 */
using DtmAuditTool.Common;
using System.Collections.Generic;

namespace DtmAuditTool.ApplicationReader
{
    public enum AppType
    {
        Unknown = 0,
        ZEF = 1,
        STA = 2,
        STU = 3
    }

    public interface IApplicationReader
    {
        string ApplicationPath { get; set; }

        void GetDtmList(out List<IAppDtmObject> dtmObjects);
    }
}
