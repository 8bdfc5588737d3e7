/*
 * Shows a table from a caller-supplied loader in a grid, lets the user narrow its rows by a text
 * search over one column or all of them, and hands the visible rows to the export service. The
 * constructor stores the loader and builds the controls, and the form's Load event runs the first
 * RefreshData. RefreshData swaps in a new table and its default view, rebuilds the column list,
 * then reapplies the current search. The grid, the column combo and the count label all follow the
 * same _dataView, and exports receive a copy of that filtered view.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01.Forms
{
    public class frm_DataBrowser : Form
    {
        /// <summary>
        /// Called on every refresh; when null an empty table is shown instead.
        /// </summary>
        private readonly Func<DataTable> _dataLoader;
        private readonly string _description;
        /// <summary>
        /// Replaced on each successful refresh; _dataView is always its DefaultView and stays null
        /// until the first load succeeds, which ApplyFilters and GetCurrentViewTable check for.
        /// </summary>
        private DataTable _dataTable;
        private DataView _dataView;

        private Label lblTitle;
        private Label lblDescription;
        private Label lblRecordCount;
        private Label lblSearch;
        private Label lblFilter;
        private DataGridView dgvData;
        private TextBox txtSearch;
        private ComboBox cmbFilterColumn;
        private Button btnRefresh;
        private Button btnExportExcel;
        private Button btnExportPdf;
        private Button btnClose;

        /// <summary>
        /// Text must be set before BuildLayout because the header title is created from it; the
        /// same title is later used for export names and error captions.
        /// </summary>
        public frm_DataBrowser(string formKey, string title, string description, Func<DataTable> dataLoader)
        {
            Name = formKey;
            Text = title;
            _description = description;
            _dataLoader = dataLoader;
            BuildLayout();
            // Data is loaded on Load rather than here, so a loader failure is reported as the form
            // opens.
            Load += frm_DataBrowser_Load;
        }

        private void frm_DataBrowser_Load(object sender, EventArgs e)
        {
            RefreshData();
        }

        private void BuildLayout()
        {
            RoomRentalUiTheme.ApplyBaseFormStyle(this);
            MinimumSize = new Size(900, 550);

            Panel headerPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 95,
                BackColor = RoomRentalUiTheme.ReportHeaderBlue
            };

            lblTitle = RoomRentalUiTheme.CreateHeaderTitle(Text);
            lblDescription = RoomRentalUiTheme.CreateHeaderDescription(_description);
            headerPanel.Controls.Add(lblDescription);
            headerPanel.Controls.Add(lblTitle);

            Panel toolbarPanel = new Panel
            {
                Dock = DockStyle.Top,
                Height = 76,
                Padding = new Padding(14, 10, 14, 8),
                BackColor = RoomRentalUiTheme.SurfaceWhite
            };

            lblSearch = new Label
            {
                AutoSize = true,
                Location = new Point(14, 16),
                Text = "ค้นหา :"
            };

            txtSearch = new TextBox
            {
                Width = 230,
                Location = new Point(70, 12)
            };
            // Both the search box and the column choice route to ApplyFilters, so every keystroke
            // refilters the view.
            txtSearch.TextChanged += SearchCriteriaChanged;

            lblFilter = new Label
            {
                AutoSize = true,
                Location = new Point(316, 16),
                Text = "กรองคอลัมน์ :"
            };

            cmbFilterColumn = new ComboBox
            {
                DropDownStyle = ComboBoxStyle.DropDownList,
                Width = 180,
                Location = new Point(404, 12)
            };
            // Rebinding the combo in LoadFilterColumns also raises this event; by then RefreshData
            // has already set _dataView, so the extra filter pass runs against the new data.
            cmbFilterColumn.SelectedIndexChanged += SearchCriteriaChanged;

            btnRefresh = new Button
            {
                Text = "รีเฟรชข้อมูล",
                Width = 110,
                Height = 30,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Left = 14,
                Top = 40
            };
            RoomRentalUiTheme.ApplyToolbarButtonStyle(btnRefresh, RoomRentalUiTheme.PrimaryButtonColor);
            btnRefresh.Click += btnRefresh_Click;

            btnExportExcel = new Button
            {
                Text = "ส่งออก Excel",
                Width = 120,
                Height = 30,
                Left = 132,
                Top = 40
            };
            RoomRentalUiTheme.ApplyToolbarButtonStyle(btnExportExcel, RoomRentalUiTheme.ExcelButtonColor);
            btnExportExcel.Click += btnExportExcel_Click;

            btnExportPdf = new Button
            {
                Text = "ส่งออก PDF",
                Width = 120,
                Height = 30,
                Left = 260,
                Top = 40
            };
            RoomRentalUiTheme.ApplyToolbarButtonStyle(btnExportPdf, RoomRentalUiTheme.PdfButtonColor);
            btnExportPdf.Click += btnExportPdf_Click;

            btnClose = new Button
            {
                Text = "ปิดหน้าต่าง",
                Width = 120,
                Height = 30,
                Anchor = AnchorStyles.Top | AnchorStyles.Left,
                Left = 388,
                Top = 40
            };
            RoomRentalUiTheme.ApplyToolbarButtonStyle(btnClose, RoomRentalUiTheme.NeutralButtonColor);
            btnClose.Click += btnClose_Click;

            // Shows zero until the first ApplyFilters call updates it.
            lblRecordCount = new Label
            {
                AutoSize = false,
                Width = 280,
                Height = 30,
                Top = 42,
                Left = 520,
                ForeColor = RoomRentalUiTheme.ReportHeaderBlue,
                Font = RoomRentalUiTheme.DefaultFont(10F, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = "จำนวนรายการ: 0"
            };

            toolbarPanel.Controls.Add(lblSearch);
            toolbarPanel.Controls.Add(txtSearch);
            toolbarPanel.Controls.Add(lblFilter);
            toolbarPanel.Controls.Add(cmbFilterColumn);
            toolbarPanel.Controls.Add(btnRefresh);
            toolbarPanel.Controls.Add(btnExportExcel);
            toolbarPanel.Controls.Add(btnExportPdf);
            toolbarPanel.Controls.Add(btnClose);
            toolbarPanel.Controls.Add(lblRecordCount);

            dgvData = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                RowHeadersVisible = false
            };
            RoomRentalUiTheme.ApplyGridStyle(dgvData, RoomRentalUiTheme.ReportHeaderBlue, RoomRentalUiTheme.ReportSelectionColor);

            // Docking is laid out in reverse order of adding, so the header (added last) takes the
            // top edge, the toolbar sits beneath it and the grid fills what remains.
            Controls.Add(dgvData);
            Controls.Add(toolbarPanel);
            Controls.Add(headerPanel);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshData();
        }

        private void btnExportExcel_Click(object sender, EventArgs e)
        {
            // The table passed here holds only the rows that pass the current filter.
            DataExportService.ExportToExcel(this, GetCurrentViewTable(), Text);
        }

        private void btnExportPdf_Click(object sender, EventArgs e)
        {
            DataExportService.ExportToPdf(this, GetCurrentViewTable(), Text);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void SearchCriteriaChanged(object sender, EventArgs e)
        {
            ApplyFilters();
        }

        private void RefreshData()
        {
            try
            {
                // If the loader throws, the fields are not reassigned and the grid keeps showing
                // the previous data.
                _dataTable = _dataLoader != null ? _dataLoader() : new DataTable();
                _dataView = _dataTable.DefaultView;
                dgvData.DataSource = _dataView;
                LoadFilterColumns();
                ApplyFilters();
            }
            catch (Exception ex)
            {
                // On a failed first load _dataView stays null, so searching does nothing and
                // exports get an empty table.
                cs_accessories.ShowError(ex.Message, Text);
            }
        }

        private void LoadFilterColumns()
        {
            // The first row, with an empty Value, stands for all columns; rebinding the combo
            // selects it, so each refresh resets the column choice.
            DataTable filterItems = new DataTable();
            filterItems.Columns.Add("Value");
            filterItems.Columns.Add("Text");
            filterItems.Rows.Add(string.Empty, "ทุกคอลัมน์");

            foreach (DataColumn column in _dataTable.Columns)
            {
                // Value and display text are both the column name, and ApplyFilters places the
                // value into the filter expression.
                filterItems.Rows.Add(column.ColumnName, column.ColumnName);
            }

            cmbFilterColumn.DisplayMember = "Text";
            cmbFilterColumn.ValueMember = "Value";
            cmbFilterColumn.DataSource = filterItems;
        }

        private void ApplyFilters()
        {
            if (_dataView == null)
            {
                return;
            }

            string searchText = txtSearch.Text.Trim();
            // An empty or blank search removes the filter, so the count shows every row.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                _dataView.RowFilter = string.Empty;
                lblRecordCount.Text = string.Format("จำนวนรายการ: {0:N0}", _dataView.Count);
                return;
            }

            // Escapes the text for a DataView LIKE pattern: quotes are doubled to stay inside the
            // literal, and [, % and * are bracketed so they match literally, e.g. "50%" becomes
            // "50[%]". The [ is replaced first so brackets added by the later replacements are not
            // escaped again.
            string escapedText = searchText
                .Replace("'", "''")
                .Replace("[", "[[]")
                .Replace("%", "[%]")
                .Replace("*", "[*]");

            // A null selected value is treated the same as the all-columns entry.
            string selectedColumn = cmbFilterColumn.SelectedValue == null ? string.Empty : cmbFilterColumn.SelectedValue.ToString();
            if (string.IsNullOrWhiteSpace(selectedColumn))
            {
                // ORs one LIKE test per column, e.g. columns Room and Price with text A1 give
                // "Convert([Room], 'System.String') LIKE '%A1%' OR Convert([Price],
                // 'System.String') LIKE '%A1%'"; a table with no columns yields an empty filter,
                // which shows all rows.
                StringBuilder filterBuilder = new StringBuilder();
                for (int columnIndex = 0; columnIndex < _dataTable.Columns.Count; columnIndex++)
                {
                    if (columnIndex > 0)
                    {
                        filterBuilder.Append(" OR ");
                    }

                    // Converting to string lets numeric and date columns be searched as text;
                    // brackets around the name allow column names containing spaces.
                    filterBuilder.AppendFormat("Convert([{0}], 'System.String') LIKE '%{1}%'",
                        _dataTable.Columns[columnIndex].ColumnName,
                        escapedText);
                }

                _dataView.RowFilter = filterBuilder.ToString();
            }
            else
            {
                _dataView.RowFilter = string.Format("Convert([{0}], 'System.String') LIKE '%{1}%'",
                    selectedColumn,
                    escapedText);
            }

            // Counts only rows passing the filter, formatted with group separators, e.g. 1234 as
            // "1,234" under an English culture.
            lblRecordCount.Text = string.Format("จำนวนรายการ: {0:N0}", _dataView.Count);
        }

        private DataTable GetCurrentViewTable()
        {
            if (_dataView != null)
            {
                // ToTable copies only the rows visible through the view, in view order, so
                // exporting never alters the bound data.
                return _dataView.ToTable();
            }

            // Reached before any successful load, giving the export an empty table rather than
            // null.
            return new DataTable();
        }
    }
}
