using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
	/// <summary>
	/// Edits the database filters that pick the files to check from the file-tracking table: a
	/// column of the table equal to a value (joined to the others by AND or OR), or a date range
	/// on Date_Time. Each filter is listed as its ComposeFilterString text. Cancel gives back the
	/// filters the dialog was opened with.
	/// </summary>
	public class FilterEntries : Form
	{
		/// <summary>
		/// The column of a date filter, which the file query takes as its date condition.
		/// </summary>
		public const string DateColumn = "Date_Time";

		private static readonly string[] columns =
		{
			"file_name", "path", "dataset_name", "user_name", "full_name", "computer_name", "application_name", "comments", "file_status"
		};

		private DBFilterCollection m_filterArr = new DBFilterCollection();
		private DBFilterCollection m_originalFilters = new DBFilterCollection();
		private ArrayList filterValues = new ArrayList();

		private ComboBox cmbAnd = new ComboBox();
		private ComboBox cmbDBColumns = new ComboBox();
		private TextBox txtValue = new TextBox();
		private Button btnAddNonDate = new Button();
		private DateTimePicker dateFrom = new DateTimePicker();
		private DateTimePicker dateTo = new DateTimePicker();
		private Button btnAddDate = new Button();
		private ListBox lstFilterConditions = new ListBox();
		private Button btnRemoveFilter = new Button();
		private Button btnOk = new Button();
		private Button btnCancel = new Button();

		public FilterEntries()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The filters being edited.
		/// </summary>
		public DBFilterCollection Filter
		{
			get { return m_filterArr; }
		}

		/// <summary>
		/// The filters as the dialog closed.
		/// </summary>
		public DBFilterCollection DBFilterList
		{
			get { return m_filterArr; }
		}

		/// <summary>
		/// The text of each filter, in the order of the filters.
		/// </summary>
		public ArrayList FilterValues
		{
			get { return filterValues; }
		}

		public void SetListOfFilterValues(ArrayList item)
		{
			filterValues.Clear();
			filterValues.AddRange(item);
			ShowFilters();
		}

		/// <summary>
		/// Copies the filters in (the caller's collection is left as it is) and lists each one's
		/// text.
		/// </summary>
		public void SetFilterArray(DBFilterCollection item)
		{
			DatabaseFilter[] filters = item.ToArray();
			m_originalFilters.Clear();
			m_originalFilters.AddRange(filters);
			m_filterArr.Clear();
			m_filterArr.AddRange(filters);
			filterValues.Clear();
			string holdString = string.Empty;
			foreach (DatabaseFilter filter in m_filterArr)
			{
				filterValues.Add(filter.ComposeFilterString(ref holdString));
			}
			ShowFilters();
		}

		private void AddFilter(DatabaseFilter filter)
		{
			string holdString = string.Empty;
			m_filterArr.Add(filter);
			filterValues.Add(filter.ComposeFilterString(ref holdString));
			ShowFilters();
		}

		/// <summary>
		/// A filter of a column equal to a value; the first filter's AND or OR joins nothing.
		/// </summary>
		public static DatabaseFilter ColumnFilter(string andOr, string column, string value)
		{
			return new DatabaseFilter(" " + andOr + " ", column, value);
		}

		/// <summary>
		/// A filter of files tracked from the start of one day to the end of another.
		/// </summary>
		public static DatabaseFilter DateFilter(DateTime from, DateTime to)
		{
			return new DatabaseFilter(DateColumn, from.Date, to.Date.AddDays(1).AddSeconds(-1));
		}

		private void ShowFilters()
		{
			lstFilterConditions.Items.Clear();
			lstFilterConditions.Items.AddRange(filterValues.ToArray());
			btnRemoveFilter.Enabled = lstFilterConditions.Items.Count > 0;
		}

		private void btnAddNonDate_Click(object sender, EventArgs e)
		{
			if (txtValue.Text.Trim().Length == 0)
			{
				MessageBox.Show("Enter a value to filter on.", "CRCValidation", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			AddFilter(ColumnFilter(cmbAnd.Text, cmbDBColumns.Text, txtValue.Text.Trim()));
			txtValue.Clear();
		}

		private void btnAddDate_Click(object sender, EventArgs e)
		{
			if (dateFrom.Value.Date > dateTo.Value.Date)
			{
				MessageBox.Show("The From date is after the To date.", "CRCValidation", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			AddFilter(DateFilter(dateFrom.Value, dateTo.Value));
		}

		private void btnRemoveFilter_Click(object sender, EventArgs e)
		{
			int index = lstFilterConditions.SelectedIndex;
			if (index < 0)
			{
				index = lstFilterConditions.Items.Count - 1;
			}
			m_filterArr.RemoveAt(index);
			filterValues.RemoveAt(index);
			ShowFilters();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
			{
				SetFilterArray(m_originalFilters);
			}
			base.OnFormClosing(e);
		}

		private void InitializeComponent()
		{
			GroupBox gbxNonDate = new GroupBox();
			GroupBox gbxDate = new GroupBox();
			Label lblEquals = new Label();
			Label lblFrom = new Label();
			Label lblTo = new Label();

			cmbAnd.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbAnd.Items.AddRange(new object[] { "AND", "OR" });
			cmbAnd.SelectedIndex = 0;
			cmbAnd.SetBounds(10, 22, 60, 21);
			cmbDBColumns.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbDBColumns.Items.AddRange(columns);
			cmbDBColumns.SelectedIndex = 0;
			cmbDBColumns.SetBounds(76, 22, 130, 21);
			lblEquals.Text = "EQUALS";
			lblEquals.SetBounds(212, 25, 55, 18);
			txtValue.Name = "txtValue";
			txtValue.SetBounds(270, 22, 140, 21);
			btnAddNonDate.Text = "Add";
			btnAddNonDate.SetBounds(416, 21, 60, 23);
			btnAddNonDate.Click += btnAddNonDate_Click;
			gbxNonDate.Text = "Column filter";
			gbxNonDate.SetBounds(8, 8, 486, 56);
			gbxNonDate.Controls.AddRange(new Control[] { cmbAnd, cmbDBColumns, lblEquals, txtValue, btnAddNonDate });

			lblFrom.Text = "From";
			lblFrom.SetBounds(10, 25, 40, 18);
			dateFrom.Format = DateTimePickerFormat.Short;
			dateFrom.SetBounds(52, 22, 130, 21);
			lblTo.Text = "To";
			lblTo.SetBounds(194, 25, 30, 18);
			dateTo.Format = DateTimePickerFormat.Short;
			dateTo.SetBounds(226, 22, 130, 21);
			btnAddDate.Text = "Add";
			btnAddDate.SetBounds(416, 21, 60, 23);
			btnAddDate.Click += btnAddDate_Click;
			gbxDate.Text = "Date filter (Date_Time)";
			gbxDate.SetBounds(8, 70, 486, 56);
			gbxDate.Controls.AddRange(new Control[] { lblFrom, dateFrom, lblTo, dateTo, btnAddDate });

			lstFilterConditions.SetBounds(8, 134, 400, 108);
			btnRemoveFilter.Text = "Remove";
			btnRemoveFilter.SetBounds(416, 134, 78, 23);
			btnRemoveFilter.Click += btnRemoveFilter_Click;
			btnOk.Text = "OK";
			btnOk.DialogResult = DialogResult.OK;
			btnOk.SetBounds(336, 252, 75, 23);
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(419, 252, 75, 23);
			btnCancel.DialogResult = DialogResult.Cancel;

			Text = "Database Filter";
			ClientSize = new Size(502, 284);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { gbxNonDate, gbxDate, lstFilterConditions, btnRemoveFilter, btnOk, btnCancel });
		}
	}
}
