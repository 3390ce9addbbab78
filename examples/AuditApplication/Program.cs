/*
 * Runs one command-line audit. It builds a ComputerReader, optionally points it at a catalog file
 * from the second argument, and reports whether the DTM catalog is installed and, if so, up to
 * date. It then has the shared DtmAuditTool instance audit the application named by the first
 * argument and prints one semicolon-separated line per audited DTM. Exit codes are 0 on success, 1
 * on any exception and 2 for usage.
 */
using System;
using System.Collections.Generic;
using DtmAuditTool.Common;
using DtmAuditTool.ComputerReader;

namespace AuditApplication
{
    // Audits an application archive against the DTM catalog of this PC (or the given catalog file).
    public static class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments, print usage and return 2, which is distinct from the failure code
            // 1.
            if (args.Length == 0)
            {
                Console.WriteLine("AuditApplication <application file (.zef, .sta or .stu)> [<DTM catalog file>]");
                return 2;
            }

            try
            {
                var computerReader = new ComputerReader();
                if (args.Length > 1)
                {
                    // The path is set before any catalog query, so the checks below and the audit
                    // all read the same file.
                    computerReader.DtmCatalogPath = args[1];
                }

                bool catalogIsInstalled;
                computerReader.DtmCatalogIsInstalled(out catalogIsInstalled);
                Console.WriteLine("DTM catalog installed: " + catalogIsInstalled);
                // The up-to-date check is only made when the catalog is present.
                if (catalogIsInstalled)
                {
                    bool catalogIsUpToDate;
                    computerReader.DtmCatalogIsUpToDate(out catalogIsUpToDate);
                    Console.WriteLine("DTM catalog up to date: " + catalogIsUpToDate);
                }

                List<IAuditedDtmObject> auditedDtmObjects;
                // AuditApplication fills state in the singleton that GetAuditedDtmObjectList then
                // reads back, so these two calls must stay in this order.
                DtmAuditTool.DtmAuditTool.DtmAuditTool.Instance.AuditApplication(args[0], computerReader);
                DtmAuditTool.DtmAuditTool.DtmAuditTool.Instance.GetAuditedDtmObjectList(out auditedDtmObjects);
                foreach (var dtm in auditedDtmObjects)
                {
                    // The column order matches the rows compared by the tests.
                    Console.WriteLine(string.Join(";", dtm.DeviceName, dtm.DtmName, dtm.DtmVersionInApp, dtm.DtmVersionInPC, dtm.DtmIsInstalled,
                        dtm.AppCanBeOpen, dtm.AppCanBeBuilt, dtm.BackwardSupported, dtm.Comment));
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Every exception, including the audit's own types, is reduced to its type name
                // and message on stderr.
                Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
        }
    }
}
