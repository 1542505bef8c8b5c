using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.AuditViewer;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using Xunit;

namespace AuditViewer.Tests
{
    /// <summary>
    /// The rules the viewer's jobs rest on: the filter entries it turns into query conditions,
    /// the pages the buttons move to, the sort fields it accepts and its arguments.
    /// </summary>
    public class ViewerRuleTests
    {
        [Fact]
        public void FilterEntriesBecomeColumnFiltersAndDateRangesWithNamesAsNumbers()
        {
            DateTime from = new DateTime(2024, 1, 2, 10, 0, 0), to = new DateTime(2024, 1, 3, 11, 30, 5);
            string range = "AND FROM " + from.ToString("MM/dd/yy @ HH:mm:ss", CultureInfo.CurrentCulture) + " TO " + to.ToString("MM/dd/yy @ HH:mm:ss", CultureInfo.CurrentCulture);
            var filters = new DBFilterCollection();
            var dates = new DBFilterCollection();
            AuditViewerForm.ToDatabaseFilters(new[] { " AND item_changed EQUALS \"O''Brien\"", " OR user_name EQUALS \"ann\"", range,
                " AND inst_error_severity EQUALS \"Warning\"", " AND acquire_mode EQUALS \"Running\"" }, filters, dates);

            Assert.Equal(new[] { " AND |item_changed|O'Brien", " OR |user_name|ann", " AND |inst_error_severity|1 AND 1", " AND |acquire_mode|6" },
                filters.Select(f => f.LogicalOperator + "|" + f.DBColumn + "|" + f.FilterValue));
            Assert.True(dates.Single().IsDateFilter());
            Assert.Equal(new[] { from, to }, new[] { dates[0].FromDateTime, dates[0].ToDateTime });
            Assert.Throws<AuditViewerException>(() => AuditViewerForm.ToDatabaseFilters(new[] { "user_name = 'ann'" }, filters, dates));
            Assert.Throws<ArgumentException>(() => AuditViewerForm.ToDatabaseFilters(new[] { " AND inst_error_severity EQUALS \"Loud\"" }, filters, dates));

            Assert.Equal(" AND (date_time >= #01/02/24  10:00:00# AND date_time <= #01/03/24  11:30:05# )",
                AuditViewerForm.ToPrintFilter(" AND (FROM 01/02/24  10:00:00 TO 01/03/24  11:30:05 )"));
        }

        [Fact]
        public void AFilterWhoseValueHoldsFromAndToIsListedInTheFilterDialog()
        {
            string entry = " AND item_changed EQUALS \"FROM A TO B\"";
            using (var filter = new FilterEntries())
            {
                filter.SetFiltersList(new ArrayList { entry });
                var list = (ListBox)typeof(FilterEntries).GetField("lstFilterConditions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filter);
                Assert.Equal(new[] { entry }, list.Items.Cast<object>().Select(i => i.ToString()));
            }
        }

        [Fact]
        public void ADateFilterAddedAndThenCancelledLeavesTheHeaderAndTheDateFilters()
        {
            string entry = " AND item_changed EQUALS \"pump\"";
            using (var filter = new FilterEntries())
            {
                filter.SetFiltersList(new ArrayList { entry });
                Func<string, object> field = name => typeof(FilterEntries).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(filter);
                ((DateTimePicker)field("dateFrom")).Value = DateTime.Now.AddDays(-2);
                Action<string> click = name => typeof(FilterEntries).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(filter, new object[] { filter, EventArgs.Empty });
                click("btnAddDate_Click");
                Assert.Single(filter.ExposeDateFilters);
                click("btnCancel_Click");
                Assert.True(filter.ISCancelled);
                Assert.Empty(filter.ExposeDateFilters);
                Assert.Equal(entry, filter.PrintFilterConditions);
            }
        }

        [Fact]
        public void PagingStaysWithinTheRecords()
        {
            int page = AuditViewerForm.RecordsPerPage;
            Assert.Equal(0, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Last, 0, 0));
            Assert.Equal(0, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Next, 0, 0));
            Assert.Equal(0, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Previous, 0, 125));
            Assert.Equal(2 * page, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Last, 0, 2 * page + 1));
            Assert.Equal(page, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Last, 0, 2 * page));
            Assert.Equal(page, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Next, page, 2 * page));
            Assert.Equal(0, AuditViewerForm.PageStart(AuditViewerForm.PageMove.Previous, 5 * page, page));
        }

        [Fact]
        public void SortFieldsMustBeChosenInOrderAndTheApplicationFollowsApp()
        {
            Assert.Null(SortEntries.CheckSortFields(0, 0, 0));
            Assert.Null(SortEntries.CheckSortFields(3, 1, 2));
            Assert.Equal("The first sort field cannot be empty.", SortEntries.CheckSortFields(0, 2, 0));
            Assert.Equal("The first / second sort field cannot be empty.", SortEntries.CheckSortFields(1, 0, 2));

            Assert.Equal("Authorization Manager", AuditViewerForm.ApplicationArgument(new[] { "/App ", "Authorization Manager" }));
            Assert.Equal("Tests", AuditViewerForm.ApplicationArgument(new[] { "-x", "/app", "Tests" }));
            Assert.Null(AuditViewerForm.ApplicationArgument(new[] { "/App" }));
        }
    }
}
