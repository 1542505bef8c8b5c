using BrimerelFisher.Foundation.IO;
using Xunit;

namespace DataIO.Tests
{
    public class GenericDataItemTests
    {
        [Fact]
        public void AFlagItemPrintsItsTypesTextForTrueAndFalse()
        {
            foreach (var (type, yes, no) in new[] { (GenericDataTypes.TRUEFALSE, "True", "False"), (GenericDataTypes.ONOFF, "On", "Off"), (GenericDataTypes.YESNO, "Yes", "No") })
            {
                Assert.Equal((yes, no), (new BooleanDataItem { DataType = type, ItemValue = true }.ToString(), new BooleanDataItem { DataType = type, ItemValue = false }.ToString()));
            }
        }
    }
}
