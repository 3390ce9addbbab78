/*
 * Contract that returns the DTM objects read from the file at a given path.
 */
using System.Collections.Generic;
using DtmAuditTool.Common;

namespace DtmAuditTool.ApplicationReader
{
    public interface IFileReader
    {
        List<IAppDtmObject> GetDtmList(string path);
    }
}
