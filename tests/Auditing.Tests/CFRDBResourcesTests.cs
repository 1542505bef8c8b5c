using System;
using System.Linq;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using Xunit;

namespace Auditing.Tests
{
    public class CFRDBResourcesTests
    {
        [Fact]
        public void FilterValuesAreQuotedSoTheyCannotEndTheLiteral()
        {
            Assert.Equal(" AND user_name ='O''Brien'", CFRDBDeclarations.AndEquals("user_name", "O'Brien"));
            Assert.Equal(" a,b,c ", CFRDBDeclarations.Csv("a", "b", "c"));
            Assert.Equal(string.Empty, CFRDBDeclarations.Csv("a", "b", "c", "d", "e", "f"));
        }

        [Fact]
        public void FiltersAndSortKeysCrossTheClientServerBoundaryAsArrays()
        {
            var sent = new object[] { new DatabaseFilter(" AND ", "user_name", "analyst", " = "), new DatabaseFilter(" OR ", "computer_name", "lab1", " = ") };
            var received = new DBFilterCollection { new DatabaseFilter(), new DatabaseFilter() };
            CFRDBServiceResources.CopyToFilterArrayFreeSafeArray(sent, ref received);
            Assert.Equal(new[] { "user_name", "computer_name" }, received.Select(f => f.DBColumn));
            string text = null;
            Assert.Equal(" OR  computer_name EQUALS \"lab1\"", received[1].ComposeFilterString(ref text));

            var from = new DateTime(2024, 5, 6);
            object[] dates = null;
            CFRDBServiceResources.CopyDateTimeFiltersToSafeArray(new DBFilterCollection { new DatabaseFilter("date_time", from, from.AddDays(1)), new DatabaseFilter("date_time", from.AddDays(7), from.AddDays(8)) }, ref dates);
            Assert.Equal(new object[] { from, from.AddDays(1), from.AddDays(7), from.AddDays(8) }, new[] { dates[2], dates[5], dates[8], dates[11] });

            var sort = new SortCriteriaCollection { new SortCriteria("Date", false), new SortCriteria("User", true) };
            sort[0].SetDBSortField("date_time");
            sort[1].SetDBSortField("user_name");
            object[] keys = null;
            CFRDBServiceResources.CopySortCriteriaToSafeArray(sort, ref keys);
            Assert.Equal(new object[] { "date_time", " DESC ", "user_name", " ASC " }, keys);
        }

        [Fact]
        public void ValidFileCodesAreTheStatusesOfFilesThatStillExistUnderTheirName()
        {
            var valid = CFRDBDeclarations.ValidFileCodes.Trim('(', ')').Split(',').Select(long.Parse)
                .Select(DBFileTrackingRecord.LookupFileStatusAction);
            Assert.Equal(new[] { "File Is Created", "File Is Locked", "File Was Copied", "File Was Modified", "Result of Rename", "New Folder Name", "Result of File Move" }, valid);
            Assert.Equal((long)XcaliburFileStatus.FlagFileDeleted, DBFileTrackingRecord.LookupFileStatus(" file was deleted "));
            Assert.Equal(-1, DBFileTrackingRecord.LookupFileStatus("File Was Eaten"));
        }

        [Fact]
        public void RecordsCopiedFromASafeArrayTakeTheUserAndTimeOfTheRecordsInIt()
        {
            var when = new DateTime(2024, 5, 6, 7, 8, 9);
            var source = new DBHistoryRecord { DateTime = when, UserName = "analyst", ComputerName = "LAB1", ItemChanged = "oven" };
            var copy = new DBHistoryRecord();
            copy.CopyFromSafeArray(new object[] { source }, null);
            Assert.Equal(new object[] { when, "analyst", "LAB1", "oven" }, new object[] { copy.DateTime, copy.UserName, copy.ComputerName, copy.ItemChanged });
        }

        [Fact]
        public void RecordsCopiedToASafeArrayKeepTheirCommonFieldsBeforeTheirOwn()
        {
            var record = new DBFileTrackingRecord { UserName = "analyst", CRC = 1234, FileName = "run1.raw", FilePath = "/data/", FileRefNumber = "7" };
            object[] fields = null;
            CFRDBServiceResources.CopyToSafeArrayRelativePath(ref fields, record);
            Assert.Equal(14, fields.Length);
            Assert.Equal("analyst", fields[4]);
            Assert.Equal(new object[] { 1234L, "run1.raw", "/data/", "7" }, new[] { fields[8], fields[10], fields[11], fields[13] });

            var error = new DBInstErrorRecord { UserName = "analyst", ErrorCode = 5, Comments = "checked" };
            object[] end = null;
            error.CopyToSafeArray(ref fields, ref end);
            Assert.Equal(18, fields.Length);
            Assert.Equal(new object[] { "analyst", 5L, "checked" }, new[] { fields[4], fields[8], fields[17] });
        }

        [Fact]
        public void RemovingAnItemThatIsInTheListOnceReportsItRemoved()
        {
            var list = new BrimerelXcaliburList { "a", "b" };
            Assert.True(list.Remove("a"));
            Assert.False(list.Remove("a"));
            Assert.Equal(new object[] { "b" }, list);
        }
    }
}
