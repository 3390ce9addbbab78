/*
 * Contract for querying the PC's DTM catalog; the auditor checks that the catalog is installed,
 * then calls LoadDtmCatalog, then does the progId lookups.
 */
using DtmAuditTool.Common;

namespace DtmAuditTool.ComputerReader
{
    public interface IComputerReader
    {
        string DtmCatalogPath { get; set; }

        void LoadDtmCatalog();

        /// <summary>
        /// The auditor treats a null dtmObj as meaning the DTM is not installed.
        /// </summary>
        void TryToGetRelatedDtmViaProgId(string progId, string deviceName, out IPcDtmObject dtmObj);

        // true if found
        void DtmIsInstalled(IPcDtmObject dtmObj, out bool dtmIsInstalled);

        void DtmCatalogIsInstalled(out bool dtmCatalogIsInstalled);

        void DtmCatalogIsUpToDate(out bool dtmCatalogIsUpToDate);
    }
}
