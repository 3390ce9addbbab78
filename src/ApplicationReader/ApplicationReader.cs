/*
 * Holds the path to an application file and checks that the file exists. It derives the
 * application type from the file extension and passes the path to AppDispatcher to get the DTM
 * list. ApplicationPath must be set before GetDtmList is called, because the constructor leaves it
 * empty and an empty path throws ArgumentException.
 */
namespace DtmAuditTool.ApplicationReader
{
    using Common;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Exceptions;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class ApplicationReader : IApplicationReader
    {
        private string applicationPath;

        public ApplicationReader()
        {
            this.applicationPath = string.Empty;
        }

        public string ApplicationPath
        {
            get
            {
                return this.applicationPath;
            }

            set
            {
                this.applicationPath = value;
            }
        }

        public void GetDtmList(out List<IAppDtmObject> dtmObjects)
        {
            if (string.IsNullOrEmpty(this.applicationPath)
                || !File.Exists(this.applicationPath))
            {
                throw new ArgumentException();
            }

            var appType = this.RetrieveAppType();
            dtmObjects = AppDispatcher.GetDtmList(appType, this.applicationPath);
        }

        public AppType RetrieveAppType()
        {
            FileInfo fileInfo = new FileInfo(this.applicationPath);
            // The extension match ignores case through ToLower, so "Project.STU" gives
            // AppType.STU. Any other extension gives Unknown, which AppDispatcher then rejects.
            switch (fileInfo.Extension.ToLower())
            {
                case ".sta":
                    return AppType.STA;
                case ".zef":
                    return AppType.ZEF;
                case ".stu":
                    return AppType.STU;
            }

            return AppType.Unknown;
        }
    }
}
