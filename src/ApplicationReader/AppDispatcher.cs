/*
 * Maps an application type to the matching file reader and returns that reader's DTM list for the
 * given path. An unrecognised type raises AppTypeUnknownException before any file is touched.
 */
using DtmAuditTool.Common;
using DtmAuditTool.Exceptions;
using System.Collections.Generic;

namespace DtmAuditTool.ApplicationReader
{
    public static class AppDispatcher
    {
        public static List<IAppDtmObject> GetDtmList(AppType appType, string path)
        {
            IFileReader reader = null;

            switch (appType)
            {
                case AppType.STA:
                    reader = new StaFileReader();
                    break;
                case AppType.STU:
                    reader = new StuFileReader();
                    break;
                case AppType.ZEF:
                    reader = new ZefFileReader();
                    break;
                default:
                    throw new AppTypeUnknownException();
            }

            // The reader is never null here, because the default branch throws.
            return reader.GetDtmList(path);
        }
    }
}
