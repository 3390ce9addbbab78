/*
 * Shared enum and interfaces that describe a DTM three ways: as recorded in an application, as
 * installed on the PC, and as the audit result that merges the two.
 */
using System.Collections.Generic;

namespace DtmAuditTool.Common
{
    /// <summary>
    /// Tri-state flag in which Unknown (0) is the default value of an unset field, kept apart from
    /// Yes and No.
    /// </summary>
    public enum CBoolStatus
    {
        Unknown = 0,
        Yes = 1,
        No = 2
    }

    public interface IDtmBase
    {
        string DtmName { get; set; }
        string DeviceName { get; set; }
        string Vendor { get; set; }
        string ProgId { get; set; }
    }

    public interface IAppDtmObject : IDtmBase
    {
        string DtmVersion { get; set; }
        string DeviceVersion { get; set; }
        bool SupportDatasetCompat { get; set; }
        string CurrentDataSetId { get; set; }
    }

    // DTM Object in PC
    public interface IPcDtmObject : IDtmBase
    {
        string DtmVersion { get; set; }
        string DeviceVersion { get; set; }
        string SupportedDatasetLevel { get; set; }
        List<string> SupportedDatasetId { get; set; }
    }

    /// <summary>
    /// Audit outcome for one DTM; the auditor fills its two version strings, its CBoolStatus flags
    /// and an explanatory comment.
    /// </summary>
    public interface IAuditedDtmObject : IDtmBase
    {
        string DtmVersionInApp { get; set; }
        string DtmVersionInPC { get; set; }
        CBoolStatus DtmIsInstalled { get; set; }
        CBoolStatus AppCanBeOpen { get; set; }
        CBoolStatus AppCanBeBuilt { get; set; }
        CBoolStatus BackwardSupported { get; set; }
        string Comment { get; set; }
    }
}
