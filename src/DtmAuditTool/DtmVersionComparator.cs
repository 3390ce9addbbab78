/*
 * Compares two version strings number by number. Each string is trimmed of spaces and split on
 * '.', ',', '/' or '\\'. Every piece becomes an int, or 0 when it does not parse. The shorter list
 * is padded with zeros, and the first position that differs decides the result.
 */
using System;
using System.Collections.Generic;

namespace DtmAuditTool.DtmAuditTool
{
    public class DtmVersionComparator
    {
        public DtmComparatorResult CompareDtmVersions(string dtmVersionLeft, string dtmVersionRight)
        {
            var versionLeftList = ParseDtmVersion(dtmVersionLeft);
            var versionRightList = ParseDtmVersion(dtmVersionRight);
            return Compare(versionLeftList, versionRightList);
        }

        private List<int> ParseDtmVersion(string version)
        {
            var versionList = new List<int>();
            // Only spaces are trimmed, not tabs; a null version throws here.
            string trimmedVersion = version.Trim(' ');
            string[] subVersions = trimmedVersion.Split('.', ',', '/', '\\');
            int versionDigit = 0;
            foreach (var subVersion in subVersions)
            {
                versionDigit = 0;
                // TryParse gives 0 on failure, so "1.2b" becomes [1, 0] and an empty string
                // becomes [0].
                int.TryParse(subVersion, out versionDigit);
                versionList.Add(versionDigit);
            }
            return versionList;
        }

        private DtmComparatorResult Compare(List<int> versionLeftList, List<int> versionRightList)
        {
            if (versionLeftList.Count < versionRightList.Count)
            {
                int missingCount = versionRightList.Count - versionLeftList.Count;
                for (int i = 0; i < missingCount; i++)
                {
                    versionLeftList.Add(0);
                }
            }
            if (versionRightList.Count < versionLeftList.Count)
            {
                int missingCount = versionLeftList.Count - versionRightList.Count;
                for (int i = 0; i < missingCount; i++)
                {
                    versionRightList.Add(0);
                }
            }

            for (int i = 0; i < versionLeftList.Count; i++)
            {
                if (versionLeftList[i] < versionRightList[i])
                {
                    return DtmComparatorResult.LeftLowerThanRight;
                }
                if (versionLeftList[i] > versionRightList[i])
                {
                    return DtmComparatorResult.LeftGreaterThanRight;
                }
            }
            return DtmComparatorResult.LeftEqualToRight;
        }
    }
}
