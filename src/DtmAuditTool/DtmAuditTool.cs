/*
 * Audits an application's DTMs against the DTMs installed on the PC. The AuditApplication
 * overloads create default readers for any that are not passed in. The core overload then fetches
 * the application's DTM list, runs Audit, and stores one audited entry per device name, which
 * GetAuditedDtmObjectList hands out. Audit gives every entry the PC version "?" when the catalog
 * is missing. Otherwise it loads the catalog, looks up each DTM's PC counterpart by progId and
 * device name, and sets the open, build and backward flags by comparing versions with
 * DtmVersionComparator.
 */
using DtmAuditTool.ApplicationReader;
using DtmAuditTool.ComputerReader;
using System.Collections.Generic;
using System.Linq;
using System;
using DtmAuditTool.Common;
using DtmAuditTool.Helpers;
using DtmAuditTool.Properties;

namespace DtmAuditTool.DtmAuditTool
{
    /// <summary>
    /// Result of comparing two version strings; DtmVersionComparator never returns Unknown.
    /// </summary>
    public enum DtmComparatorResult
    {
        Unknown = 0,
        LeftLowerThanRight = 1,
        LeftEqualToRight = 2,
        LeftGreaterThanRight = 3,
    }

    public interface IDtmAuditTool
    {
        void AuditApplication(string appPath);
        void AuditApplication(IApplicationReader applicationReader, IComputerReader computerReader);
        void CompareDtmVersions(string dtmVersionLeft, string dtmVersionRight, out DtmComparatorResult dtmComparatorRes);
        void DtmCatalogIsInstalled(out bool dtmCatalogIsInstalled);
        void DtmCatalogIsUpToDate(out bool dtmCatalogIsUpToDate);
        void GetAuditedDtmObjectList(out List<IAuditedDtmObject> auditedDtmObjectList);
    }

    public class DtmAuditTool : IDtmAuditTool
    {
        /// <summary>
        /// Shared instance exposed by Instance; the public constructor still allows separate
        /// instances, each with its own result list.
        /// </summary>
        private static readonly DtmAuditTool InstanceValue = new DtmAuditTool();

        /// <summary>
        /// Result of the last audit; each AuditApplication call replaces it, and
        /// GetAuditedDtmObjectList returns this same list object rather than a copy.
        /// </summary>
        private List<IAuditedDtmObject> auditedDtmObjectList;

        public DtmAuditTool()
        {
            auditedDtmObjectList = new List<IAuditedDtmObject>();
        }

        public static DtmAuditTool Instance
        {
            get { return InstanceValue; }
        }

        public void AuditApplication(string appPath)
        {
            var appReader = new ApplicationReader.ApplicationReader();
            appReader.ApplicationPath = appPath;
            var computerReader = new ComputerReader.ComputerReader();
            AuditApplication(appReader, computerReader);
        }

        public void AuditApplication(IApplicationReader applicationReader)
        {
            var computerReader = new ComputerReader.ComputerReader();
            AuditApplication(applicationReader, computerReader);
        }

        public void AuditApplication(string appPath, IComputerReader computerReader)
        {
            var appReader = new ApplicationReader.ApplicationReader();
            appReader.ApplicationPath = appPath;
            AuditApplication(appReader, computerReader);
        }

        public void AuditApplication(IApplicationReader applicationReader, IComputerReader computerReader)
        {
            // A null reader raises ArgumentException before the previous result is touched.
            if (computerReader == null || applicationReader == null)
            {
                throw new ArgumentException();
            }
            // Clear empties the list object that earlier GetAuditedDtmObjectList callers still
            // hold; if the audit below throws, the field is left empty.
            auditedDtmObjectList.Clear();

            List<IAppDtmObject> dtmObjInAppList = null;
            applicationReader.GetDtmList(out dtmObjInAppList);
            List<IAuditedDtmObject> auditedDtmList = Audit(dtmObjInAppList, computerReader);
            // Keeps only the first audited entry for each DeviceName, in first-seen order; for
            // example, two DTMs with device name X give one row, built from the earlier one.
            auditedDtmObjectList = auditedDtmList.GroupBy(x => x.DeviceName).Select(y => y.First()).ToList();
        }

        public void CompareDtmVersions(string dtmVersionLeft, string dtmVersionRight, out DtmComparatorResult dtmComparatorRes)
        {
            var comparator = new DtmVersionComparator();
            dtmComparatorRes = comparator.CompareDtmVersions(dtmVersionLeft, dtmVersionRight);
        }

        /// <summary>
        /// Uses a fresh ComputerReader on every call, separate from any reader passed to
        /// AuditApplication.
        /// </summary>
        public void DtmCatalogIsInstalled(out bool dtmCatalogIsInstalled)
        {
            var computerReader = new ComputerReader.ComputerReader();
            computerReader.DtmCatalogIsInstalled(out dtmCatalogIsInstalled);
        }

        public void DtmCatalogIsUpToDate(out bool dtmCatalogIsUpToDate)
        {
            var computerReader = new ComputerReader.ComputerReader();
            computerReader.DtmCatalogIsUpToDate(out dtmCatalogIsUpToDate);
        }

        public void GetAuditedDtmObjectList(out List<IAuditedDtmObject> auditedDtmObjectList)
        {
            auditedDtmObjectList = this.auditedDtmObjectList;
        }

        /// <summary>
        /// Builds one audited entry per application DTM, in input order and including duplicates;
        /// the caller removes the duplicates.
        /// </summary>
        private List<IAuditedDtmObject> Audit(List<IAppDtmObject> dtmObjInAppList, IComputerReader computerReader)
        {
            var auditedDtmList = new List<IAuditedDtmObject>();
            bool dtmCatalogIsInstalled = false;
            computerReader.DtmCatalogIsInstalled(out dtmCatalogIsInstalled);
            // Without a catalog no lookup is tried; entries get only the app version and the PC
            // version "?", and no flag is set here.
            if (!dtmCatalogIsInstalled)
            {
                ApplyDtmCatalogNotInstalledOnDtmObjects(dtmObjInAppList, ref auditedDtmList);
                return auditedDtmList;
            }
            // The catalog must be loaded before TryToGetRelatedDtmViaProgId is called in the loop
            // below.
            computerReader.LoadDtmCatalog();

            foreach (var dtmObj in dtmObjInAppList)
            {
                IAuditedDtmObject auditedDtmObj = new AuditedDtmObject(dtmObj);
                auditedDtmObj.DtmVersionInApp = dtmObj.DtmVersion;
                IPcDtmObject dtmObjInPc = null;
                computerReader.TryToGetRelatedDtmViaProgId(dtmObj.ProgId, dtmObj.DeviceName, out dtmObjInPc);
                if (dtmObjInPc == null)
                {
                    ApplyDtmNotInstalledOnDtmObject(ref auditedDtmObj);
                }
                else
                {
                    ApplyDtmInstalledOnDtmObject(dtmObj, dtmObjInPc, ref auditedDtmObj);
                }
                auditedDtmList.Add(auditedDtmObj);
            }
            return auditedDtmList;
        }

        private void ApplyDtmCatalogNotInstalledOnDtmObjects(List<IAppDtmObject> dtmObjInAppList, ref List<IAuditedDtmObject> auditedDtmList)
        {
            foreach (var dtmObj in dtmObjInAppList)
            {
                var auditedDtmObj = new AuditedDtmObject(dtmObj);
                auditedDtmObj.DtmVersionInApp = dtmObj.DtmVersion;
                auditedDtmObj.DtmVersionInPC = "?";
                auditedDtmList.Add(auditedDtmObj);
            }
        }

        // DTM is not installed
        private void ApplyDtmNotInstalledOnDtmObject(ref IAuditedDtmObject auditedDtm)
        {
            // Opening is allowed unless the DTM name is in the core exception list; installed,
            // build and backward support are always No on this path.
            auditedDtm.AppCanBeOpen = CBoolStatus.Yes;
            if (IsPartOfCoreDtmException(auditedDtm.DtmName))
            {
                auditedDtm.AppCanBeOpen = CBoolStatus.No;
            }
            auditedDtm.DtmVersionInPC = Resources.Info_DtmNotInstalled;
            auditedDtm.DtmIsInstalled = auditedDtm.AppCanBeBuilt = auditedDtm.BackwardSupported = CBoolStatus.No;
            auditedDtm.Comment = Resources.Info_DtmMustBeInstalled;
        }

        private void ApplyDtmInstalledOnDtmObject(IAppDtmObject dtmObjInApp, IPcDtmObject dtmObjInPc, ref IAuditedDtmObject auditedDtmObj)
        {
            auditedDtmObj.DtmVersionInPC = dtmObjInPc.DtmVersion;
            auditedDtmObj.DtmIsInstalled = CBoolStatus.Yes;
            // DTM compare in PC & App Dtm version
            var dtmComparator = new DtmVersionComparator();
            // The app version is the left operand, so LeftLowerThanRight means the PC has a newer
            // DTM, for example app 1.2 against PC 1.3.
            var comparatorResult = dtmComparator.CompareDtmVersions(auditedDtmObj.DtmVersionInApp, auditedDtmObj.DtmVersionInPC);
            // DTM Vnew = Vold
            if (comparatorResult == DtmComparatorResult.LeftEqualToRight)
            {
                auditedDtmObj.AppCanBeOpen = CBoolStatus.Yes;
                auditedDtmObj.AppCanBeBuilt = CBoolStatus.Yes;
                auditedDtmObj.BackwardSupported = CBoolStatus.Yes;
            }
            // DTM Vnew < Vold
            else if (comparatorResult == DtmComparatorResult.LeftLowerThanRight)
            {
                // When the PC DTM is newer, open and build are always Yes; only the dataset
                // compatibility check decides BackwardSupported and its comment.
                auditedDtmObj.AppCanBeOpen = CBoolStatus.Yes;
                auditedDtmObj.AppCanBeBuilt = CBoolStatus.Yes;
                auditedDtmObj.BackwardSupported = BackwardCompatibilityIsSupported(dtmObjInApp, dtmObjInPc) ? CBoolStatus.Yes : CBoolStatus.No;
                if (auditedDtmObj.BackwardSupported == CBoolStatus.No)
                {
                    auditedDtmObj.Comment = Resources.Info_DtmNotBackwardCompatible;
                }
            }
            // DTM Vnew > Vold
            else
            {
                // Reached when the app's DTM is newer than the PC's, for example app 2.0 against
                // PC 1.5.
                auditedDtmObj.BackwardSupported = BackwardCompatibilityIsSupported(dtmObjInApp, dtmObjInPc) ? CBoolStatus.Yes : CBoolStatus.No;
                if (auditedDtmObj.BackwardSupported == CBoolStatus.No)
                {
                    auditedDtmObj.Comment = Resources.Info_DtmNotBackwardCompatible;
                }
                auditedDtmObj.AppCanBeOpen = CBoolStatus.Yes;
                // Opening is refused only for a core-exception DTM that also lacks backward
                // support.
                if (IsPartOfCoreDtmException(auditedDtmObj.DtmName) && auditedDtmObj.BackwardSupported == CBoolStatus.No)
                {
                    auditedDtmObj.AppCanBeOpen = CBoolStatus.No;
                }
                auditedDtmObj.AppCanBeBuilt = CBoolStatus.No;
                // Building needs both open and backward support to be Yes.
                if (auditedDtmObj.AppCanBeOpen == CBoolStatus.Yes && auditedDtmObj.BackwardSupported == CBoolStatus.Yes)
                {
                    auditedDtmObj.AppCanBeBuilt = CBoolStatus.Yes;
                }
                // A No for backward support always makes build No, so this comment always replaces
                // the not-backward-compatible comment set above.
                if (auditedDtmObj.AppCanBeOpen == CBoolStatus.No || auditedDtmObj.AppCanBeBuilt == CBoolStatus.No)
                {
                    auditedDtmObj.Comment = Resources.Info_NewDtmVersionMustBeInstalled;
                }
            }
        }

        // return true if the given string is part of the list
        private bool IsPartOfCoreDtmException(string value)
        {
            // The resource holds names separated by ';'; the match is exact and case-sensitive,
            // and the list is split again on every call.
            string[] coreExceptionList = Resources.DTMCoreExceptionList.Split(';');
            return coreExceptionList.Contains(value);
        }

        private bool BackwardCompatibilityIsSupported(IAppDtmObject appDtmObj, IPcDtmObject pcDtmObj)
        {
            // True only when the app DTM supports dataset compatibility, the PC DTM's level is
            // "full" in any case, and its supported ids include the app's current dataset id,
            // ignoring case; when the first test fails, the PC fields are not read.
            return appDtmObj.SupportDatasetCompat &&
                   pcDtmObj.SupportedDatasetLevel.Equals("full", StringComparison.OrdinalIgnoreCase) &&
                   pcDtmObj.SupportedDatasetId.Any(str => str.Equals(appDtmObj.CurrentDataSetId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
