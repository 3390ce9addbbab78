using DtmAuditTool.DtmAuditTool;
using Xunit;

namespace DtmAuditTool.Tests
{
    public class DtmVersionComparatorTests
    {
        [Fact]
        public void CompareDtmVersions_ComparesEachPartAsANumber()
        {
            // Parts compare as numbers, and missing trailing parts count as zero. ',', '/' and '\'
            // separate parts just like '.'.
            Assert.Equal(DtmComparatorResult.LeftEqualToRight, Compare("1.2", "1.2.0"));
            Assert.Equal(DtmComparatorResult.LeftLowerThanRight, Compare("1.9", "1.10"));
            Assert.Equal(DtmComparatorResult.LeftEqualToRight, Compare("2,1/3\\4", "2.1.3.4"));
            Assert.Equal(DtmComparatorResult.LeftGreaterThanRight, Compare("1.3.0.1", "1.3"));
        }

        private static DtmComparatorResult Compare(string left, string right)
        {
            DtmComparatorResult result;
            DtmAuditTool.DtmAuditTool.Instance.CompareDtmVersions(left, right, out result);
            return result;
        }
    }
}
