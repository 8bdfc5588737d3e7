/*
 * Shows one kind of record in a grid with an editor panel beside it; an EntityManagementConfig
 * supplies the fields, data loading, saving, deleting, filters, summaries and document actions.
 * The constructor builds all controls from the config, then Load fills filter and combo options,
 * loads the data and clears the editor. Selecting a row copies it into the editor and stores its
 * primary key, which turns Save into an update until New clears the key. Search text and up to two
 * filter combos become one DataView RowFilter, and both exports use that filtered view.
 * _suspendEditorEvents stops the form's own editor updates from reaching the config's change
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;
using System.Data;

namespace RentRoomVs2026_01.Forms
{
    /// <summary>
    /// The same form class serves every entity type. Its title, name, fields and behaviour all come
    /// from the config passed to the constructor.
    /// </summary>
    public class frm_EntityManager : Form
    {
        // ===== CONTROLS =====
        private Label lblTitle;
            private Label lblDescription;
            private Label lblRecordCount;
            private Label lblSearch;
            private Label lblFilter;
            private Label lblFilter2;
            private TextBox txtSearch;
            private ComboBox cmbFilter;
            private ComboBox cmbFilter2;
            private DataGridView dgvData;
            private Button btnNew;
            private Button btnSave;
            private Button btnDelete;
            private Button btnRefresh;
            private Button btnExportExcel;
            private Button btnExportPdf;
            private Button btnClose;
            private Label lblSummary;
            private TableLayoutPanel tableEditor;
            /// <summary>
            /// Holds the grid in Panel1 and the editor in Panel2. Its split position is set once
            /// after the form is shown, not while the layout is being built.
            /// </summary>
            SplitContainer _entitySplitContainer;
            /// <summary>
            /// Set after RoomRentalUiTheme.ApplyEntitySplitLayout has run once, so showing the form
            /// again does not reset a splitter the user has moved.
            /// </summary>
            bool _entitySplitLayoutApplied;
            /// <summary>
            /// Name of the optional button column added to the grid for row printing. The
            /// grid-styling, click and cell-selection code skips any column with this name.
            /// </summary>
            private const string PrintBillColumnName = "_PrintBill";


            // ===== DATA =====
            private readonly EntityManagementConfig _config;
            /// <summary>
            /// Maps each field key to the input control created for it. For the wrapped ID field
            /// this is the inner TextBox, not its container. Lookups ignore case, so "room_id" and
            /// "Room_ID" find the same control. A duplicate key in the config replaces the earlier
            /// entry.
            /// </summary>
            private readonly Dictionary<string, Control> _editorControls = new Dictionary<string, Control>(StringComparer.OrdinalIgnoreCase);
            private DataTable _dataTable;
            private DataView _dataView;
            /// <summary>
            /// Last-resort header texts for common column names. They are used only when neither
            /// the config's GridHeaders nor a field label matches the column (see
            /// GetGridHeaderText). Lookup ignores case.
            /// </summary>
            private static readonly Dictionary<string, string> DefaultGridHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "AID", "รหัสภายใน" },
                { "Room_ID", "รหัสห้อง" },
                { "Room_Number", "หมายเลขห้อง" },
                { "Room_TypeID", "รหัสประเภทห้อง" },
                { "RoomTypeName", "ประเภทห้อง" },
                { "Ten_ID", "รหัสผู้เช่า" },
                { "Ten_Name", "ชื่อผู้เช่า" },
                { "Contract_ID", "รหัสสัญญา" },
                { "Contract_Number", "เลขที่สัญญา" },
                { "Date_Contact", "วันที่ทำสัญญา" },
                { "DepositeAmount", "เงินประกัน" },
                { "RentalAmount", "ค่าเช่า/เดือน" },
                { "WaterRate", "ค่าน้ำต่อหน่วย" },
                { "ElectricityRate", "ค่าไฟต่อหน่วย" },
                { "Common_area_fees", "ค่าส่วนกลาง" },
                { "Waste_disposal_fees", "ค่าขยะ" },
                { "Parking_fees", "ค่าจอดรถ" },
                { "Other_fees", "ค่าใช้จ่ายอื่น" },
                { "Day_of_pay", "วันครบกำหนดชำระ" },
                { "Contract_Status", "สถานะสัญญา" },
                { "Date_Out", "วันที่ย้ายออก" },
                { "Contract_Remark", "หมายเหตุ" },
                { "YearMonth", "งวดบิล" },
                { "PreviousWaterMeterReading", "มิเตอร์น้ำก่อนหน้า" },
                { "CurrentWaterMeterReading", "มิเตอร์น้ำปัจจุบัน" },
                { "WaterUsage", "หน่วยน้ำ" },
                { "TotalWaterCost", "ค่าน้ำ" },
                { "PreviousElectricMeterReading", "มิเตอร์ไฟก่อนหน้า" },
                { "CurrentElectricMeterReading", "มิเตอร์ไฟปัจจุบัน" },
                { "ElectricityUsage", "หน่วยไฟ" },
                { "TotalElectricityCost", "ค่าไฟ" },
                { "TotalAmount", "ยอดรวม" },
                { "TotalAmount_tare", "ส่วนลด" },
                { "TotalAmount_net", "ยอดสุทธิ" },
                { "Process_Remark", "หมายเหตุบิล" },
                { "Process_Date", "วันที่ออกบิล" },
                { "PaymentStatus", "สถานะชำระ" },
                { "PaymentDate", "วันที่ชำระ" },
                { "Date_Create", "วันที่สร้าง" },
                { "Date_Update", "วันที่แก้ไข" }
            };
            /// <summary>
            /// Columns whose ValueType is one of these exact types are right-aligned in
            /// ApplyGridStyle. A nullable or unlisted type, such as uint, keeps the default
            /// alignment.
            /// </summary>
            private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
            {
                typeof(decimal), typeof(int), typeof(long), typeof(double), typeof(float), typeof(short), typeof(byte)
            };

            // ===== EDIT STATE =====
            private object _currentPrimaryKeyValue;
            /// <summary>
            /// True while the form writes values into the editor itself, or while
            /// FieldChangedHandler runs. It makes HandleEditorValueChanged ignore the change events
            /// this causes, so handlers are not re-entered recursively.
            /// </summary>
            private bool _suspendEditorEvents;
            private Panel _documentActionPanel;

            // ===== INIT =====
            public frm_EntityManager(EntityManagementConfig config)
            {
                // A null config throws here, before any control exists. All controls are built in
                // the constructor, so they already exist when the Load handler uses them.
                _config = config ?? throw new ArgumentNullException(nameof(config));
                this.Name = config.FormKey;
                this.Text = config.Title;
                BuildLayout();
                this.Load += new System.EventHandler(this.frm_EntityManager_Load);
                this.Shown += new System.EventHandler(this.frm_EntityManager_Shown);
            }

            private void frm_EntityManager_Shown(object sender, EventArgs e)
            {
                // BeginInvoke queues the split layout until after the Shown handling has finished
                // and the form has its final size, so the splitter is placed against the real
                // width.
                this.BeginInvoke(new Action(ApplyEntitySplitLayoutIfNeeded));
            }

            private void ApplyEntitySplitLayoutIfNeeded()
            {
                // The container is created in BuildLayout. The flag limits the theme call to the
                // first time the form is shown.
                if (_entitySplitContainer == null || _entitySplitLayoutApplied)
                {
                    return;
                }

                RoomRentalUiTheme.ApplyEntitySplitLayout(_entitySplitContainer);
                _entitySplitLayoutApplied = true;
            }
            #region หน้าบ้าน

            /// <summary>
            /// The order matters. Combo data sources must be bound before ClearEditor selects index
            /// 0, and the data must be loaded before filtering. Binding the filter combos raises
            /// SelectedIndexChanged, but ApplyFilters returns early while _dataView is still null.
            /// </summary>
            private void frm_EntityManager_Load(object sender, EventArgs e)
            {
                LoadFilterOptions();
                LoadEditorOptions();
                RefreshData();
                ClearEditor();
            }


            /// <summary>
            /// Builds the header, the toolbar with search, filters and action buttons, and the
            /// split container with the grid on one side and the editor on the other. Permissions
            /// are applied to the toolbar buttons here. Editor rows come from _config.Fields
            /// through BuildEditorFields.
            /// </summary>
            private void BuildLayout()
            {
                RoomRentalUiTheme.ApplyBaseFormStyle(this);

                Panel header = new Panel
                {
                    Dock = DockStyle.Top,
                    Height = 90,
                    BackColor = RoomRentalUiTheme.HeaderBlue
                };

                lblTitle = RoomRentalUiTheme.CreateHeaderTitle(_config.Title);
                lblDescription = RoomRentalUiTheme.CreateHeaderDescription(_config.Description);
                header.Controls.Add(lblDescription);
                header.Controls.Add(lblTitle);

                Panel toolbar = new Panel
                {
                    Dock = DockStyle.Top,
                    Height = 76,
                    BackColor = RoomRentalUiTheme.SurfaceWhite,
                    Padding = new Padding(12, 10, 12, 10)
                };

                lblSearch = new Label
                {
                    AutoSize = true,
                    Location = new Point(12, 16),
                    Text = "ค้นหา :"
                };

                txtSearch = new TextBox
                {
                    Width = 170,
                    Location = new Point(68, 12)
                };
                txtSearch.TextChanged += SearchCriteriaChanged;

                lblFilter = new Label
                {
                    AutoSize = false,
                    Width = 100,
                    TextAlign = ContentAlignment.MiddleRight,
                    Location = new Point(248, 14),
                    Text = string.IsNullOrWhiteSpace(_config.FilterLabel) ? "กรอง :" : _config.FilterLabel
                };

                cmbFilter = new ComboBox
                {
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Width = 140,
                    Location = new Point(354, 12)
                };
                cmbFilter.SelectedIndexChanged += SearchCriteriaChanged;

                lblFilter2 = new Label
                {
                    AutoSize = false,
                    Width = 100,
                    TextAlign = ContentAlignment.MiddleRight,
                    Location = new Point(504, 14),
                    Text = string.IsNullOrWhiteSpace(_config.Filter2Label) ? "กรอง 2 :" : _config.Filter2Label,
                    Visible = false
                };

                cmbFilter2 = new ComboBox
                {
                    DropDownStyle = ComboBoxStyle.DropDownList,
                    Width = 140,
                    Location = new Point(610, 12),
                    Visible = false
                };
                cmbFilter2.SelectedIndexChanged += SearchCriteriaChanged;

                btnNew = CreateActionButton("เพิ่มใหม่", 12, 40, RoomRentalUiTheme.SuccessButtonColor);
                btnNew.Click += btnNew_Click;

                btnSave = CreateActionButton("บันทึก", 122, 40, RoomRentalUiTheme.PrimaryButtonColor);
                btnSave.Click += btnSave_Click;

                btnDelete = CreateActionButton("ลบ", 232, 40, RoomRentalUiTheme.DangerButtonColor);
                btnDelete.Click += btnDelete_Click;

                btnRefresh = CreateActionButton("รีเฟรช", 342, 40, RoomRentalUiTheme.NeutralButtonColor);
                btnRefresh.Click += btnRefresh_Click;

                btnExportExcel = CreateActionButton("ส่งออก Excel", 452, 40, RoomRentalUiTheme.ExcelButtonColor);
                btnExportExcel.Click += btnExportExcel_Click;

                btnExportPdf = CreateActionButton("ส่งออก PDF", 592, 40, RoomRentalUiTheme.PdfButtonColor);
                btnExportPdf.Click += btnExportPdf_Click;

                btnClose = CreateActionButton("ปิดหน้าต่าง", 722, 40, RoomRentalUiTheme.CloseButtonColor);
                btnClose.Click += btnClose_Click;


                // ADMIN skips both permission checks. Other users lose New and Save without
                // User_CanSave, and Delete without User_CanDelete. PopulateEditor and ClearEditor
                // set these flags again each time they run.
                if (Program.User_Level != "ADMIN")
                {
                    if (!Program.User_CanSave)
                    {
                        btnNew.Enabled = false;
                        btnSave.Enabled = false;
                    }

                    if (!Program.User_CanDelete)
                    {
                        btnDelete.Enabled = false;
                    }
                }

                lblRecordCount = new Label
                {
                    AutoSize = true,
                    ForeColor = RoomRentalUiTheme.HeaderBlue,
                    Font = RoomRentalUiTheme.DefaultFont(10, FontStyle.Bold),
                    Location = new Point(860, 46),
                    Text = "จำนวนรายการ: 0"
                };

                toolbar.Controls.Add(lblSearch);
                toolbar.Controls.Add(txtSearch);
                toolbar.Controls.Add(lblFilter);
                toolbar.Controls.Add(cmbFilter);
                toolbar.Controls.Add(lblFilter2);
                toolbar.Controls.Add(cmbFilter2);
                toolbar.Controls.Add(btnNew);
                toolbar.Controls.Add(btnSave);
                toolbar.Controls.Add(btnDelete);
                toolbar.Controls.Add(btnRefresh);
                toolbar.Controls.Add(btnExportExcel);
                toolbar.Controls.Add(btnExportPdf);
                toolbar.Controls.Add(btnClose);
                toolbar.Controls.Add(lblRecordCount);

                // Added to the form first and docked Fill. Because header and toolbar are added
                // after it, the top-docked panels take their height first and the split container
                // fills the rest.
                _entitySplitContainer = new SplitContainer
                {
                    Dock = DockStyle.Fill,
                    BackColor = RoomRentalUiTheme.FormBackgroundColor
                };

                dgvData = new DataGridView
                {
                    Dock = DockStyle.Fill,
                    AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                    RowHeadersVisible = false
                };

                RoomRentalUiTheme.ApplyGridStyle(dgvData, RoomRentalUiTheme.HeaderBlue, RoomRentalUiTheme.EntitySelectionColor);
                dgvData.SelectionChanged += dgvData_SelectionChanged;
                dgvData.CellContentClick += dgvData_CellContentClick;
                dgvData.CellClick += dgvData_CellClick;
                _entitySplitContainer.Panel1.Controls.Add(dgvData);

                Panel editorPanel = new Panel
                {
                    Dock = DockStyle.Fill,
                    BackColor = RoomRentalUiTheme.SurfaceWhite,
                    Padding = new Padding(12)
                };

                Label lblEditorTitle = RoomRentalUiTheme.CreateSectionTitle("รายละเอียดข้อมูล");

                Panel tableEditorScroll = new Panel
                {
                    Dock = DockStyle.Fill,
                    AutoScroll = true,
                    Padding = new Padding(0, 0, 4, 0)
                };

                tableEditor = new TableLayoutPanel
                {
                    ColumnCount = 2,
                    Dock = DockStyle.Top,
                    AutoSize = true,
                    AutoSizeMode = AutoSizeMode.GrowAndShrink,
                    Padding = new Padding(0),
                    Margin = new Padding(0)
                };

                tableEditor.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 145));
                tableEditor.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

                // BuildEditorFields must run before tableEditor is put inside tableEditorScroll.
                // BuildDocumentActionPanel must run after that, because it finds its host through
                // tableEditor.Parent, which would still be null before.
                BuildEditorFields();
                tableEditorScroll.Controls.Add(tableEditor);
                BuildDocumentActionPanel();

                // Starts hidden. UpdateSummary shows it only when SummaryProvider returns
                // non-blank text.
                lblSummary = new Label
                {
                    Dock = DockStyle.Bottom,
                    Height = 145,
                    BackColor = Color.FromArgb(236, 246, 255),
                    ForeColor = RoomRentalUiTheme.HeaderBlue,
                    Font = RoomRentalUiTheme.DefaultFont(9.5f),
                    Padding = new Padding(10),
                    BorderStyle = BorderStyle.FixedSingle,
                    Visible = false
                };

                editorPanel.Controls.Add(tableEditorScroll);
                editorPanel.Controls.Add(lblSummary);
                editorPanel.Controls.Add(lblEditorTitle);
                _entitySplitContainer.Panel2.Controls.Add(editorPanel);

                // Fill is added before the top-docked panels, so it receives only the space left
                // under the header and toolbar.
                Controls.Add(_entitySplitContainer);
                Controls.Add(toolbar);
                Controls.Add(header);
            }

            /// <summary>
            /// Every toolbar button is 100×30 at the given position, styled by the theme in its
            /// given colour. Callers change Width afterwards where they need a wider button.
            /// </summary>
            private Button CreateActionButton(string text, int left, int top, Color backColor)
            {
                Button button = new Button
                {
                    Text = text,
                    Width = 100,
                    Height = 30,
                    Left = left,
                    Top = top,
                    BackColor = backColor
                };

                RoomRentalUiTheme.ApplyToolbarButtonStyle(button, backColor);
                return button;
            }

            /// <summary>
            /// Adds one table row per configured field: a label (required fields get " *") in
            /// column 0 and the input in column 1. The row height depends on the control type. Each
            /// input is wired to the change handler and registered in _editorControls under the
            /// field key.
            /// </summary>
            private void BuildEditorFields()
            {
                int rowIndex = 0;
                foreach (EntityFieldConfig field in _config.Fields)
                {
                    // RowCount and RowStyles grow together, so row n has its own height style when
                    // the controls are placed at (0, n) and (1, n).
                    tableEditor.RowCount += 1;
                    tableEditor.RowStyles.Add(new RowStyle(SizeType.Absolute, RoomRentalUiTheme.GetEditorRowHeight(field.ControlType)));
                    Label label = RoomRentalUiTheme.CreateEditorFieldLabel(field.Required ? field.Label + " *" : field.Label);

                    Control control = CreateEditorControl(field);
                    WireFieldChangedEvent(field, control);

                    Control editorCell = control;
                    // Only the first field gets the next-ID button, and only if the config has a
                    // NextIdProvider and that field's control is a TextBox. Other control types
                    // are placed without the button.
                    if (rowIndex == 0 && _config.NextIdProvider != null)
                    {
                        var tb = control as TextBox;
                        if (tb != null)
                        {
                            tb.Dock = DockStyle.Fill;
                            tb.Margin = new Padding(0, 0, 2, 0);
                            var btn = new Button
                            {
                                Text = "\u25ba",
                                Dock = DockStyle.Fill,
                                Margin = new Padding(0),
                                BackColor = Color.FromArgb(70, 130, 180),
                                ForeColor = Color.White,
                                FlatStyle = FlatStyle.Flat,
                                Font = new Font("Tahoma", 8f, FontStyle.Bold)
                            };
                            btn.FlatAppearance.BorderSize = 0;
                            // The provider and textbox are copied into locals that the click
                            // lambda captures. Each click calls the provider again and writes its
                            // result into the textbox. Any exception is shown in a message box and
                            // leaves the text unchanged.
                            var provider = _config.NextIdProvider;
                            var capturedTb = tb;
                            btn.Click += (s, e) =>
                            {
                                try { capturedTb.Text = provider(); }
                                catch (Exception ex) { MessageBox.Show(ex.Message, "ข\u0e49อผิดพลาด", MessageBoxButtons.OK, MessageBoxIcon.Error); }
                            };
                            editorCell = new TableLayoutPanel
                            {
                                ColumnCount = 2,
                                RowCount = 1,
                                Dock = DockStyle.Fill,
                                Height = 27,
                                Margin = new Padding(0),
                                Padding = new Padding(0),
                                AutoSize = false,
                                CellBorderStyle = TableLayoutPanelCellBorderStyle.None,
                                ColumnStyles = {
                                    new ColumnStyle(SizeType.Percent, 100),
                                    new ColumnStyle(SizeType.Absolute, 36)
                                },
                                RowStyles = {
                                    new RowStyle(SizeType.Percent, 100)
                                },
                                Controls = { { tb, 0, 0 }, { btn, 1, 0 } }
                            };
                        }
                    }
                    // The theme wraps whatever sits in the cell: the plain control, or the
                    // textbox-plus-button table for the ID field.
                    editorCell = RoomRentalUiTheme.WrapEditorInputControl(editorCell);

                    tableEditor.Controls.Add(label, 0, rowIndex);
                    tableEditor.Controls.Add(editorCell, 1, rowIndex);
                    // The bare control is registered, not the wrapper, so PopulateEditor and
                    // GatherEditorValues can cast it directly to TextBox, ComboBox, DateTimePicker
                    // or Panel.
                    _editorControls[field.Key] = control;

                    rowIndex++;
                }
            }

            /// <summary>
            /// Builds the document strip only when the config has a preview handler, an image
            /// generator, or both. Both buttons work on the saved record that is currently
            /// selected, which the grey hint under them tells the user.
            /// </summary>
            private void BuildDocumentActionPanel()
            {
                if (_config.DocumentPreviewHandler == null && _config.DocumentImageGenerator == null)
                {
                    return;
                }

                _documentActionPanel = new Panel
                {
                    Dock = DockStyle.Top,
                    AutoSize = true,
                    Padding = new Padding(0, 8, 14, 8),
                    Margin = new Padding(0, 0, 0, 8)
                };

                Label lblDocAction = new Label
                {
                    Text = "เอกสาร :",
                    AutoSize = true,
                    Location = new Point(0, 10)
                };
                _documentActionPanel.Controls.Add(lblDocAction);

                int left = 70;
                int buttonWidth = 130;
                int gap = 10;

                // Buttons are placed left to right starting at x=70. With both present, preview
                // sits at 70 and is 130 wide, so the image button starts at 70+130+10 = 210 and is
                // 150 wide.
                if (_config.DocumentPreviewHandler != null)
                {
                    Button btnPreview = CreateActionButton(_config.DocumentPreviewButtonText, left, 4, RoomRentalUiTheme.PrimaryButtonColor);
                    btnPreview.Width = buttonWidth;
                    btnPreview.Click += BtnDocumentPreview_Click;
                    _documentActionPanel.Controls.Add(btnPreview);
                    left += buttonWidth + gap;
                }

                if (_config.DocumentImageGenerator != null)
                {
                    Button btnImage = CreateActionButton(_config.DocumentImageButtonText, left, 4, RoomRentalUiTheme.SuccessButtonColor);
                    btnImage.Width = 150;
                    btnImage.Click += BtnDocumentImage_Click;
                    _documentActionPanel.Controls.Add(btnImage);
                }

                Label lblDocHint = new Label
                {
                    Text = "ต้องบันทึกรายการก่อน แล้วเลือกจากตารางด้านซ้าย",
                    AutoSize = true,
                    Location = new Point(70, 38),
                    ForeColor = Color.Gray,
                    Font = RoomRentalUiTheme.DefaultFont(8.5f)
                };
                _documentActionPanel.Controls.Add(lblDocHint);

                // Fixed at 64 pixels: the buttons at y=4 plus the hint label at y=38.
                _documentActionPanel.Height = 64;

                // This panel is added to the scrolling panel that already holds tableEditor. If
                // tableEditor had no parent yet, the panel would be built but never shown.
                Control tableParent = tableEditor.Parent;
                if (tableParent != null)
                {
                    tableParent.Controls.Add(_documentActionPanel);
                }
            }

            /// <summary>
            /// Needs a saved record with a primary key that parses as an int. Without one, a
            /// message asks the user to save and select first, and the handler is not called.
            /// </summary>
            private void BtnDocumentPreview_Click(object sender, EventArgs e)
            {
                int? aid = GetCurrentAid();
                if (!aid.HasValue)
                {
                    MessageBox.Show("กรุณาบันทึกและเลือกรายการจากตารางก่อน", _config.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The handler receives only the numeric key. What it shows or opens is up to the
                // config.
                _config.DocumentPreviewHandler(aid.Value);
            }

            /// <summary>
            /// Asks the config to generate the document as image bytes for the selected record. The
            /// bytes are placed into an image field in the editor but not saved; the user must
            /// press Save to store them. Null or empty output gives a warning, and exceptions are
            /// shown as errors.
            /// </summary>
            private void BtnDocumentImage_Click(object sender, EventArgs e)
            {
                int? aid = GetCurrentAid();
                if (!aid.HasValue)
                {
                    MessageBox.Show("กรุณาบันทึกและเลือกรายการจากตารางก่อน", _config.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // Reached only when the button exists, and BuildDocumentActionPanel creates it
                // only for a non-null generator.
                if (_config.DocumentImageGenerator == null)
                {
                    return;
                }

                try
                {
                    byte[] bytes = _config.DocumentImageGenerator(aid.Value);
                    if (bytes == null || bytes.Length == 0)
                    {
                        MessageBox.Show("ไม่สามารถสร้างภาพเอกสารได้", _config.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // The target field falls back to "Contract_picture" when the config names
                    // none. That key must exist in _editorControls, otherwise the indexer in
                    // ApplyImageBytesToField throws and the catch below shows the message.
                    string fieldKey = string.IsNullOrWhiteSpace(_config.DocumentImageFieldKey) ? "Contract_picture" : _config.DocumentImageFieldKey;
                    ApplyImageBytesToField(fieldKey, bytes, "ภาพเอกสารพร้อมบันทึก — กดบันทึกเพื่อเก็บในระบบ");
                    MessageBox.Show("สร้างภาพสัญญาแล้ว — กด \"บันทึก\" เพื่อเก็บในระบบ", _config.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, _config.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            /// <summary>
            /// Turns the stored primary key into an int for the document actions. Null means no
            /// record is loaded. The value goes through Convert.ToString, so "42" or the int 42
            /// both give 42, while a non-numeric key or DBNull (which becomes an empty string)
            /// gives null.
            /// </summary>
            private int? GetCurrentAid()
            {
                if (_currentPrimaryKeyValue == null)
                {
                    return null;
                }

                int aid;
                if (!int.TryParse(Convert.ToString(_currentPrimaryKeyValue), out aid))
                {
                    return null;
                }

                return aid;
            }

            /// <summary>
            /// Finds the picture box, status label and view button inside an image field panel by
            /// walking its control tree, so callers can update them without keeping their own
            /// references.
            /// </summary>
            private static ImageFieldControls GetImageFieldControls(Panel imgPanel)
            {
                var parts = new ImageFieldControls();
                CollectImageFieldControls(imgPanel, parts);
                return parts;
            }

            /// <summary>
            /// Depth-first, in Controls order. It keeps the first PictureBox, the first Label and
            /// the first Button whose text is exactly "ขยายดู". With the panel built in
            /// CreateEditorControl, the first Label found is the status label, so adding another
            /// Label earlier in that tree would change which one is picked.
            /// </summary>
            private static void CollectImageFieldControls(Control parent, ImageFieldControls parts)
            {
                foreach (Control child in parent.Controls)
                {
                    // Each child matches at most one slot through this else-if chain. Its own
                    // children are still searched below whatever it matched.
                    if (parts.PictureBox == null && child is PictureBox)
                    {
                        parts.PictureBox = (PictureBox)child;
                    }
                    else if (parts.StatusLabel == null && child is Label)
                    {
                        parts.StatusLabel = (Label)child;
                    }
                    else if (parts.ViewButton == null)
                    {
                        var button = child as Button;
                        // The view button is recognised only by its text, so renaming it in
                        // CreateEditorControl or CreateImageFieldButton would break this match.
                        if (button != null && button.Text == "ขยายดู")
                        {
                            parts.ViewButton = button;
                        }
                    }

                    if (child.HasChildren)
                    {
                        CollectImageFieldControls(child, parts);
                    }
                }
            }

            /// <summary>
            /// Puts generated image bytes into an image field exactly as if the user had chosen a
            /// file: the panel's Tag holds the bytes that GatherEditorValues will save, the preview
            /// shows them, and the status and view button are updated.
            /// </summary>
            private void ApplyImageBytesToField(string fieldKey, byte[] imageBytes, string statusText)
            {
                // The control must be registered under fieldKey. A registered non-Panel control
                // makes the method return without changing anything.
                Control control = _editorControls[fieldKey];
                if (control == null || !(control is Panel))
                {
                    return;
                }

                Panel imgPanel = (Panel)control;
                ImageFieldControls parts = GetImageFieldControls(imgPanel);
                // Tag is set before decoding. The bytes are kept for saving even if they cannot be
                // shown as a picture.
                imgPanel.Tag = imageBytes;
                if (parts.PictureBox != null)
                {
                    if (parts.PictureBox.Image != null)
                    {
                        parts.PictureBox.Image.Dispose();
                        parts.PictureBox.Image = null;
                    }

                    try
                    {
                        // If decoding fails, the exception is swallowed and the preview stays
                        // empty, while Tag still holds the bytes.
                        parts.PictureBox.Image = new System.Drawing.Bitmap(new System.IO.MemoryStream(imageBytes));
                    }
                    catch { }
                }

                if (parts.StatusLabel != null)
                {
                    parts.StatusLabel.Text = statusText;
                    parts.StatusLabel.ForeColor = System.Drawing.Color.DarkGreen;
                }

                if (parts.ViewButton != null)
                {
                    // Enabled whenever non-empty bytes are stored, whatever the outcome of
                    // decoding.
                    parts.ViewButton.Enabled = imageBytes != null && imageBytes.Length > 0;
                }
            }

            /// <summary>
            /// Shared look for the three image-field buttons. AutoSize with a 74×28 minimum lets
            /// longer captions widen a button without shrinking short ones.
            /// </summary>
            private Button CreateImageFieldButton(string text)
            {
                return new Button
                {
                    Text = text,
                    AutoSize = true,
                    Height = 28,
                    MinimumSize = new Size(74, 28),
                    Margin = new Padding(0, 0, 4, 0),
                    FlatStyle = FlatStyle.System,
                    TextAlign = ContentAlignment.MiddleCenter,
                    UseCompatibleTextRendering = true,
                    Font = RoomRentalUiTheme.DefaultFont(9f),
                    Padding = new Padding(6, 0, 6, 0)
                };
            }

            /// <summary>
            /// Creates one input control for a field type. Text, Integer and Decimal all become
            /// TextBoxes, so their values stay strings until the save handler converts them. Date
            /// pickers have a checkbox so "no date" can be shown. Image fields become a panel that
            /// keeps the raw bytes in its Tag.
            /// </summary>
            private Control CreateEditorControl(EntityFieldConfig field)
            {
                switch (field.ControlType)
                {
                    case EntityControlType.MultiLineText:
                        var multiText = new TextBox
                        {
                            Multiline = true,
                            ScrollBars = ScrollBars.Vertical
                        };
                        RoomRentalUiTheme.ApplyEditorTextBoxStyle(multiText, field.ControlType);
                        return multiText;
                    // Integer and Decimal share the text control and differ only in the style the
                    // theme applies for the control type; nothing here restricts what can be
                    // typed.
                    case EntityControlType.Text:
                    case EntityControlType.Integer:
                    case EntityControlType.Decimal:
                        TextBox textBox = new TextBox();
                        RoomRentalUiTheme.ApplyEditorTextBoxStyle(textBox, field.ControlType);
                        return textBox;
                    case EntityControlType.Combo:
                        return new ComboBox
                        {
                            DropDownStyle = ComboBoxStyle.DropDownList,
                            FlatStyle = FlatStyle.Standard
                        };
                    // ShowCheckBox lets the picker stand for an empty date: unchecked means no
                    // value in PopulateEditor, ClearEditor and GatherEditorValues.
                    case EntityControlType.Date:
                        return new DateTimePicker
                        {
                            Format = DateTimePickerFormat.Short,
                            ShowCheckBox = true
                        };
                    // Image editor: a bordered panel holding a three-row layout with a 120×120
                    // preview, a status label, and Select / Clear / View buttons. The current
                    // image bytes live in imgPanel.Tag, and every handler below reads and writes
                    // them there.
                    case EntityControlType.Image:
                        var imgPanel = new Panel
                        {
                            Name = "ImageFieldPanel",
                            BorderStyle = BorderStyle.FixedSingle,
                            BackColor = Color.White,
                            MinimumSize = new Size(220, 210)
                        };

                        var imgLayout = new TableLayoutPanel
                        {
                            Dock = DockStyle.Fill,
                            ColumnCount = 1,
                            RowCount = 3,
                            Padding = new Padding(6, 6, 6, 6),
                            Margin = new Padding(0)
                        };
                        // Row heights are 124 for the 120-pixel preview, 24 for the status label
                        // and 34 for the 28-pixel buttons, inside 6-pixel padding. Together they
                        // fit the panel's 210-pixel minimum height.
                        imgLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 124f));
                        imgLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 24f));
                        imgLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 34f));

                        var previewCell = new Panel
                        {
                            Dock = DockStyle.Fill,
                            Margin = new Padding(0),
                            Padding = new Padding(0)
                        };

                        // Anchored top-left at a fixed size, so the preview keeps 120×120 and Zoom
                        // fits the image inside it.
                        var pic = new PictureBox
                        {
                            Size = new Size(120, 120),
                            Location = new Point(0, 0),
                            SizeMode = PictureBoxSizeMode.Zoom,
                            BackColor = Color.WhiteSmoke,
                            BorderStyle = BorderStyle.FixedSingle,
                            Cursor = Cursors.Hand,
                            Anchor = AnchorStyles.Top | AnchorStyles.Left
                        };
                        previewCell.Controls.Add(pic);

                        var imgLbl = new Label
                        {
                            Text = "ยังไม่มีรูป",
                            Dock = DockStyle.Fill,
                            TextAlign = ContentAlignment.MiddleLeft,
                            ForeColor = Color.Gray,
                            Margin = new Padding(0, 4, 0, 2),
                            AutoEllipsis = true,
                            Padding = new Padding(2, 0, 2, 0)
                        };

                        var imgButtons = new FlowLayoutPanel
                        {
                            Dock = DockStyle.Fill,
                            FlowDirection = FlowDirection.LeftToRight,
                            WrapContents = false,
                            AutoSize = false,
                            Margin = new Padding(0),
                            Padding = new Padding(0, 2, 0, 0)
                        };

                        var imgBtnSel = CreateImageFieldButton("เลือกรูป");
                        var imgBtnClr = CreateImageFieldButton("ล้างรูป");
                        var viewBtn = CreateImageFieldButton("ขยายดู");
                        viewBtn.Enabled = false;

                        imgButtons.Controls.Add(imgBtnSel);
                        imgButtons.Controls.Add(imgBtnClr);
                        imgButtons.Controls.Add(viewBtn);
                        // No bytes means no image. The view button starts disabled to match.
                        imgPanel.Tag = null;
                        string imageTitle = field.Label;
                        // Enables View exactly when the Tag holds a non-empty byte array. The
                        // select and clear handlers call it after every change to the Tag.
                        Action refreshViewState = () =>
                        {
                            byte[] bytes = imgPanel.Tag as byte[];
                            viewBtn.Enabled = bytes != null && bytes.Length > 0;
                        };

                        // Opens a file dialog restricted to common image extensions. A cancelled
                        // dialog leaves everything unchanged.
                        imgBtnSel.Click += (s, e) =>
                        {
                            using (var dlg = new OpenFileDialog
                            {
                                Filter = "ไฟล์รูปภาพ|*.jpg;*.jpeg;*.png;*.bmp;*.gif",
                                Title = "เลือกรูปภาพ — " + imageTitle
                            })
                            {
                                if (dlg.ShowDialog() == DialogResult.OK)
                                {
                                    try
                                    {
                                        // The whole file is read into memory, so the stream given
                                        // to the image does not lock the file. The image's data is
                                        // checked as it loads, and the bytes are kept only once it
                                        // does; a file that can't be read or decoded is reported
                                        // and the previous image stays.
                                        byte[] b = System.IO.File.ReadAllBytes(dlg.FileName);
                                        var image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(b), true, true);
                                        imgPanel.Tag = b;
                                        if (pic.Image != null) { pic.Image.Dispose(); pic.Image = null; }
                                        pic.Image = image;
                                        imgLbl.Text = System.IO.Path.GetFileName(dlg.FileName);
                                        imgLbl.ForeColor = Color.DarkGreen;
                                        refreshViewState();
                                    }
                                    catch (Exception ex)
                                    {
                                        cs_accessories.ShowWarning("ไม่สามารถเปิดไฟล์รูปภาพนี้ได้: " + ex.Message, imageTitle);
                                    }
                                }
                            }
                        };

                        // Clearing only empties the editor field. The stored record changes only
                        // if the user then saves, and GatherEditorValues sends null for this
                        // field.
                        imgBtnClr.Click += (s, e) =>
                        {
                            imgPanel.Tag = null;
                            if (pic.Image != null) { pic.Image.Dispose(); pic.Image = null; }
                            imgLbl.Text = "ยังไม่มีรูป";
                            imgLbl.ForeColor = Color.Gray;
                            refreshViewState();
                        };

                        // Preview and double-click both pass the current Tag bytes to
                        // ImagePreviewHelper, so the larger view always shows what would be saved.
                        viewBtn.Click += (s, e) =>
                        {
                            ImagePreviewHelper.Show(imgPanel.Tag as byte[], imageTitle);
                        };

                        pic.DoubleClick += (s, e) =>
                        {
                            ImagePreviewHelper.Show(imgPanel.Tag as byte[], imageTitle);
                        };

                        imgLayout.Controls.Add(previewCell, 0, 0);
                        imgLayout.Controls.Add(imgLbl, 0, 1);
                        imgLayout.Controls.Add(imgButtons, 0, 2);
                        imgPanel.Controls.Add(imgLayout);
                        return imgPanel;
                    // Any unlisted control type falls back to a plain text box styled as Text.
                    default:
                        TextBox defaultText = new TextBox();
                        RoomRentalUiTheme.ApplyEditorTextBoxStyle(defaultText, EntityControlType.Text);
                        return defaultText;
                }
            }

            /// <summary>
            /// Connects each control's value-change event to HandleEditorValueChanged with that
            /// field's key. Image panels match none of the three types and get no event, so
            /// choosing or clearing an image never triggers the config's change handler or summary.
            /// </summary>
            private void WireFieldChangedEvent(EntityFieldConfig field, Control control)
            {
                ComboBox comboBox = control as ComboBox;
                if (comboBox != null)
                {
                    comboBox.SelectedIndexChanged += (sender, e) => HandleEditorValueChanged(field.Key);
                    return;
                }

                DateTimePicker dateTimePicker = control as DateTimePicker;
                if (dateTimePicker != null)
                {
                    dateTimePicker.ValueChanged += (sender, e) => HandleEditorValueChanged(field.Key);
                    return;
                }

                // TextChanged fires on every keystroke, so a configured handler and the summary
                // run after each character typed.
                TextBox textBox = control as TextBox;
                if (textBox != null)
                {
                    textBox.TextChanged += (sender, e) => HandleEditorValueChanged(field.Key);
                }
            }

            /// <summary>
            /// Central change hook. It runs the config's FieldChangedHandler with the changed key
            /// and every editor control, so the handler can compute or fill dependent fields, then
            /// updates the summary. It does nothing while the form is loading or clearing the
            /// editor.
            /// </summary>
            private void HandleEditorValueChanged(string fieldKey)
            {
                if (_suspendEditorEvents)
                {
                    return;
                }

                // With neither hook configured, change events cost nothing beyond this check.
                if (_config.FieldChangedHandler == null && _config.SummaryProvider == null)
                {
                    return;
                }

                if (_config.FieldChangedHandler != null)
                {
                    try
                    {
                        // The flag is raised while the handler runs, so controls it sets do not
                        // call back into this method. The finally block clears the flag even when
                        // the handler throws.
                        _suspendEditorEvents = true;
                        _config.FieldChangedHandler(fieldKey, _editorControls);
                    }
                    finally
                    {
                        _suspendEditorEvents = false;
                    }
                }

                // Runs even when only SummaryProvider is configured, so the summary follows every
                // edit.
                UpdateSummary();
            }

            /// <summary>
            /// Asks the config for summary text built from the current editor controls. Blank or
            /// null text hides the box instead of showing an empty label.
            /// </summary>
            private void UpdateSummary()
            {
                if (lblSummary == null || _config.SummaryProvider == null)
                {
                    return;
                }

                string summaryText = _config.SummaryProvider(_editorControls);
                if (string.IsNullOrWhiteSpace(summaryText))
                {
                    lblSummary.Visible = false;
                    return;
                }

                lblSummary.Text = summaryText;
                lblSummary.Visible = true;
            }

            /// <summary>
            /// Each filter combo is shown only when its options provider exists, and is then bound
            /// to LookupItem entries. DisplayMember and ValueMember are set before DataSource so
            /// the binding uses Text and Value from the start.
            /// </summary>
            private void LoadFilterOptions()
            {
                if (_config.FilterOptionsProvider == null)
                {
                    lblFilter.Visible = false;
                    cmbFilter.Visible = false;
                }
                else
                {
                    cmbFilter.DisplayMember = nameof(LookupItem.Text);
                    cmbFilter.ValueMember = nameof(LookupItem.Value);
                    cmbFilter.DataSource = _config.FilterOptionsProvider();
                    lblFilter.Visible = true;
                    cmbFilter.Visible = true;
                }

                // The second filter is independent of the first; either, both or neither can be
                // shown.
                if (_config.Filter2OptionsProvider == null)
                {
                    lblFilter2.Visible = false;
                    cmbFilter2.Visible = false;
                    return;
                }

                cmbFilter2.DisplayMember = nameof(LookupItem.Text);
                cmbFilter2.ValueMember = nameof(LookupItem.Value);
                cmbFilter2.DataSource = _config.Filter2OptionsProvider();
                lblFilter2.Visible = true;
                cmbFilter2.Visible = true;
            }

            /// <summary>
            /// Binds LookupItem lists to every Combo field that has an OptionsProvider. A Combo
            /// field without a provider keeps an empty list.
            /// </summary>
            private void LoadEditorOptions()
            {
                foreach (EntityFieldConfig field in _config.Fields)
                {
                    // Fields of other types, and combos without a provider, are skipped.
                    if (field.ControlType != EntityControlType.Combo || field.OptionsProvider == null)
                    {
                        continue;
                    }

                    ComboBox comboBox = _editorControls[field.Key] as ComboBox;
                    if (comboBox == null)
                    {
                        continue;
                    }

                    comboBox.DisplayMember = nameof(LookupItem.Text);
                    comboBox.ValueMember = nameof(LookupItem.Value);
                    // Calls the provider anew on every run, so pressing Refresh reloads the
                    // options.
                    comboBox.DataSource = field.OptionsProvider();
                }
            }

            /// <summary>
            /// Replaces the grid's data with a new table from LoadData, or an empty table when none
            /// is configured. It then restyles the columns, places the print column, reapplies the
            /// current search and filters, and updates the count. Any failure is shown as an error.
            /// </summary>
            private void RefreshData()
            {
                try
                {
                    // The view is the new table's DefaultView, so any earlier RowFilter belongs to
                    // the old view and has to be set again below.
                    _dataTable = _config.LoadData == null ? new DataTable() : _config.LoadData();
                    _dataView = _dataTable.DefaultView;
                    dgvData.DataSource = _dataView;
                    // Styling runs after binding, because the grid creates its columns when
                    // DataSource is set.
                    ApplyGridStyle();
                    SetupPrintBillColumn();
                    // Applies whatever is in the search box and filter combos to the new view, so
                    // a refresh keeps the user's current filtering.
                    ApplyFilters();
                    NormalizeGridScrollPosition();
                    // N0 adds group separators, e.g. 1234 rows shows as 1,234. ApplyFilters writes
                    // the same count again after filtering.
                    lblRecordCount.Text = $"จำนวนรายการ: {_dataView.Count:N0}";
                }
                catch (Exception ex)
                {
                    cs_accessories.ShowError(ex.Message, _config.Title);
                }
            }

            /// <summary>
            /// Keeps the print-button column in step with the config: removed when there is no
            /// RowPrintHandler, otherwise added once and then relabelled on each refresh. The
            /// button shows RowPrintColumnHeader, trimmed, or "พิมพ์บิล" when it is blank.
            /// </summary>
            private void SetupPrintBillColumn()
            {
                // Removing the column is needed because the grid keeps unbound columns across
                // DataSource changes.
                if (_config.RowPrintHandler == null)
                {
                    if (dgvData.Columns.Contains(PrintBillColumnName))
                    {
                        dgvData.Columns.Remove(PrintBillColumnName);
                    }
                    return;
                }

                string printButtonText = string.IsNullOrWhiteSpace(_config.RowPrintColumnHeader)
                    ? "พิมพ์บิล"
                    : _config.RowPrintColumnHeader.Trim();

                DataGridViewButtonColumn buttonColumn;
                if (!dgvData.Columns.Contains(PrintBillColumnName))
                {
                    buttonColumn = new DataGridViewButtonColumn
                    {
                        Name = PrintBillColumnName,
                        HeaderText = printButtonText,
                        Text = printButtonText,
                        UseColumnTextForButtonValue = true,
                        Width = 88,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.None,
                        FlatStyle = FlatStyle.Flat,
                        ReadOnly = true
                    };
                    dgvData.Columns.Add(buttonColumn);
                }
                else
                {
                    buttonColumn = (DataGridViewButtonColumn)dgvData.Columns[PrintBillColumnName];
                    buttonColumn.HeaderText = printButtonText;
                    buttonColumn.Text = printButtonText;
                }

                // Sent to the far right on each refresh, since newly bound data columns may have
                // taken the later display positions.
                buttonColumn.DisplayIndex = dgvData.Columns.Count - 1;
            }

            /// <summary>
            /// Gives each data column its header text, visibility and alignment. The print column
            /// is skipped so its own header text is kept.
            /// </summary>
            private void ApplyGridStyle()
            {
                foreach (DataGridViewColumn column in dgvData.Columns)
                {
                    if (string.Equals(column.Name, PrintBillColumnName, StringComparison.Ordinal))
                    {
                        continue;
                    }

                    string apiHeaderText = GetGridHeaderText(column.Name);
                    if (!string.IsNullOrWhiteSpace(apiHeaderText))
                    {
                        column.HeaderText = apiHeaderText;
                    }

                    // Visibility is reset on every refresh: a column is hidden exactly when its
                    // name is in the config's HiddenColumns.
                    column.Visible = !_config.HiddenColumns.Contains(column.Name);

                    if (column.ValueType != null && NumericTypes.Contains(column.ValueType))
                    {
                        column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                }
            }

            /// <summary>
            /// Header text precedence: the config's GridHeaders, then a field whose Key matches
            /// regardless of case (its Label), then DefaultGridHeaders. Null keeps the grid's
            /// default header, the column name. For example, "Room_Number" with no custom header
            /// and no matching field gets the default-table text.
            /// </summary>
            private string GetGridHeaderText(string columnName)
            {
                string customHeader;
                if (_config.GridHeaders.TryGetValue(columnName, out customHeader))
                {
                    return customHeader;
                }

                foreach (EntityFieldConfig field in _config.Fields)
                {
                    if (string.Equals(field.Key, columnName, StringComparison.OrdinalIgnoreCase))
                    {
                        return field.Label;
                    }
                }

                string defaultHeader;
                if (DefaultGridHeaders.TryGetValue(columnName, out defaultHeader))
                {
                    return defaultHeader;
                }

                return null;
            }

            /// <summary>
            /// Builds one RowFilter from up to three conditions joined with AND: search text
            /// matched in any search column, filter 1, and filter 2. No conditions means an empty
            /// filter, which shows all rows. The count and scroll position are updated afterwards.
            /// </summary>
            private void ApplyFilters()
            {
                // Also guards the combo change events that fire while filter options are bound
                // during Load, before RefreshData has created the view.
                if (_dataView == null)
                {
                    return;
                }

                List<string> filters = new List<string>();

                string searchText = txtSearch.Text.Trim();
                // A blank search, or a config with no SearchColumns, adds no condition.
                if (!string.IsNullOrWhiteSpace(searchText) && _config.SearchColumns.Length > 0)
                {
                    string escaped = EscapeRowFilterValue(searchText);
                    System.Text.StringBuilder sbSearch = new System.Text.StringBuilder();
                    for (int i = 0; i < _config.SearchColumns.Length; i++)
                    {
                        if (i > 0)
                        {
                            sbSearch.Append(" OR ");
                        }

                        // Each column is converted to string so numbers and dates can be searched
                        // as text. Searching "10" in columns A and B gives (Convert([A],
                        // 'System.String') LIKE '%10%' OR Convert([B], 'System.String') LIKE
                        // '%10%').
                        sbSearch.Append($"Convert([{_config.SearchColumns[i]}], 'System.String') LIKE '%{escaped}%'");
                    }

                    filters.Add("(" + sbSearch + ")");
                }

                if (cmbFilter.Visible && cmbFilter.SelectedValue != null)
                {
                    string value = Convert.ToString(cmbFilter.SelectedValue);
                    // The "ทั้งหมด" entry and blank values add no condition, so they show all
                    // rows. The value is compared as a string against the column converted to
                    // string; = has no wildcards, so only its quotes are doubled.
                    if (!string.IsNullOrWhiteSpace(value) && value != "ทั้งหมด")
                    {
                        filters.Add($"Convert([{_config.FilterColumnKey}], 'System.String') = '{value.Replace("'", "''")}'");
                    }
                }

                // Same rules as filter 1, against Filter2ColumnKey.
                if (cmbFilter2.Visible && cmbFilter2.SelectedValue != null)
                {
                    string value = Convert.ToString(cmbFilter2.SelectedValue);
                    if (!string.IsNullOrWhiteSpace(value) && value != "ทั้งหมด")
                    {
                        filters.Add($"Convert([{_config.Filter2ColumnKey}], 'System.String') = '{value.Replace("'", "''")}'");
                    }
                }

                // Setting RowFilter refilters the view at once and the bound grid redraws.
                _dataView.RowFilter = filters.Count == 0 ? string.Empty : string.Join(" AND ", filters.ToArray());
                lblRecordCount.Text = $"จำนวนรายการ: {_dataView.Count:N0}";
                NormalizeGridScrollPosition();
            }

            /// <summary>
            /// Prepares search text for a LIKE pattern. Quotes are doubled, and '[', '%' and '*'
            /// are placed in brackets so they match themselves instead of acting as wildcards. For
            /// example, 50%' becomes 50[%]''.
            /// </summary>
            private string EscapeRowFilterValue(string value)
            {
                return value
                    .Replace("'", "''")
                    .Replace("[", "[[]")
                    .Replace("%", "[%]")
                    .Replace("*", "[*]");
            }

            /// <summary>
            /// Keeps the first visible row index within range after the row count changes through
            /// filtering or reloading. For example, with 3 rows left and the top index at 7, the
            /// index becomes 2. An empty grid is left alone.
            /// </summary>
            private void NormalizeGridScrollPosition()
            {
                if (dgvData.Rows.Count == 0)
                {
                    return;
                }

                int maxTopIndex = dgvData.Rows.Count - 1;
                // Upper bound: the last row index.
                if (dgvData.FirstDisplayedScrollingRowIndex > maxTopIndex)
                {
                    dgvData.FirstDisplayedScrollingRowIndex = maxTopIndex;
                }

                if (dgvData.FirstDisplayedScrollingRowIndex < 0)
                {
                    dgvData.FirstDisplayedScrollingRowIndex = 0;
                }
            }

            /// <summary>
            /// Chooses which cell of a clicked row becomes current. The clicked column is used if
            /// it is visible and is not the print column; otherwise the first such column; 0 only
            /// if none exists. The current cell has to be a visible one.
            /// </summary>
            private int GetPreferredGridCellColumnIndex(int clickedColumnIndex)
            {
                if (clickedColumnIndex >= 0 &&
                    clickedColumnIndex < dgvData.Columns.Count &&
                    dgvData.Columns[clickedColumnIndex].Visible &&
                    !string.Equals(dgvData.Columns[clickedColumnIndex].Name, PrintBillColumnName, StringComparison.Ordinal))
                {
                    return clickedColumnIndex;
                }

                foreach (DataGridViewColumn column in dgvData.Columns)
                {
                    if (column.Visible &&
                        !string.Equals(column.Name, PrintBillColumnName, StringComparison.Ordinal))
                    {
                        return column.Index;
                    }
                }

                // Reached only when every column is hidden or is the print column.
                return 0;
            }
            #endregion

            #region Event Method

            /// <summary>
            /// Makes any click inside a data row select that whole row and make it current, which
            /// raises SelectionChanged and so loads the row into the editor. Header clicks, the
            /// new-row placeholder and the print column are ignored.
            /// </summary>
            private void dgvData_CellClick(object sender, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex < 0 || e.RowIndex >= dgvData.Rows.Count)
                {
                    return;
                }

                if (dgvData.Rows[e.RowIndex].IsNewRow)
                {
                    return;
                }

                // Clicking the print button must not move the selection or reload the editor;
                // CellContentClick handles the print.
                if (e.ColumnIndex >= 0 && string.Equals(dgvData.Columns[e.ColumnIndex].Name, PrintBillColumnName, StringComparison.Ordinal))
                {
                    return;
                }

                int cellColumnIndex = GetPreferredGridCellColumnIndex(e.ColumnIndex);
                dgvData.ClearSelection();
                dgvData.Rows[e.RowIndex].Selected = true;
                // Setting CurrentCell changes CurrentRow, which dgvData_SelectionChanged reads.
                dgvData.CurrentCell = dgvData.Rows[e.RowIndex].Cells[cellColumnIndex];
            }

            /// <summary>
            /// Handles the print button. It reads the row's primary key (PrimaryKeyKey, or "AID" if
            /// the config has none), converts it to int and passes it to RowPrintHandler. A missing
            /// column or null key gives a warning. Handler errors are shown together with the inner
            /// exception's message, if any.
            /// </summary>
            private void dgvData_CellContentClick(object sender, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex < 0 || _config.RowPrintHandler == null)
                {
                    return;
                }

                if (e.ColumnIndex < 0 || !string.Equals(dgvData.Columns[e.ColumnIndex].Name, PrintBillColumnName, StringComparison.Ordinal))
                {
                    return;
                }

                DataRowView rowView = dgvData.Rows[e.RowIndex].DataBoundItem as DataRowView;
                if (rowView == null)
                {
                    return;
                }

                // Falls back to "AID" here. PopulateEditor and GatherEditorValues use
                // PrimaryKeyKey without this fallback.
                string primaryKey = _config.PrimaryKeyKey ?? "AID";
                if (!rowView.Row.Table.Columns.Contains(primaryKey))
                {
                    cs_accessories.ShowWarning("ไม่พบรหัสรายการสำหรับพิมพ์บิล", _config.Title);
                    return;
                }

                object pkValue = rowView[primaryKey];
                if (pkValue == null || pkValue == DBNull.Value)
                {
                    cs_accessories.ShowWarning("ไม่พบรหัสรายการสำหรับพิมพ์บิล", _config.Title);
                    return;
                }

                try
                {
                    // Convert.ToInt32 throws for non-numeric keys, and the catch below reports it
                    // as an error.
                    _config.RowPrintHandler(Convert.ToInt32(pkValue));
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message += Environment.NewLine + ex.InnerException.Message;
                    }
                    cs_accessories.ShowError(message, _config.Title);
                }
            }

            /// <summary>
            /// Loads the current data row into the editor whenever the grid selection changes, for
            /// clicks, keyboard moves and rebinding. The new-row placeholder and rows without a
            /// DataRowView are skipped.
            /// </summary>
            private void dgvData_SelectionChanged(object sender, EventArgs e)
            {
                if (dgvData.CurrentRow == null || dgvData.CurrentRow.IsNewRow)
                {
                    return;
                }

                DataRowView rowView = dgvData.CurrentRow.DataBoundItem as DataRowView;
                if (rowView == null)
                {
                    return;
                }

                PopulateEditor(rowView.Row);
            }

            /// <summary>
            /// Turns a database cell into image bytes: null or DBNull gives null, a byte[] is
            /// returned as it is. Any other array is copied byte by byte through Buffer.BlockCopy,
            /// with as many bytes as the array has elements.
            /// </summary>
            private static byte[] GetImageBytesFromValue(object value)
            {
                if (value == null || value == DBNull.Value)
                {
                    return null;
                }

                if (value is byte[])
                {
                    return (byte[])value;
                }

                Array array = value as Array;
                if (array != null)
                {
                    var bytes = new byte[array.Length];
                    Buffer.BlockCopy(array, 0, bytes, 0, bytes.Length);
                    return bytes;
                }

                return null;
            }

            /// <summary>
            /// Copies a data row into the editor and switches to edit mode: stores its primary key,
            /// fills each field by control type, disables fields marked ReadOnlyOnEdit, and updates
            /// the Save and Delete buttons. Change events are suppressed during the copy, so
            /// FieldChangedHandler is not called. A field with no matching column in the row is
            /// shown as empty.
            /// </summary>
            private void PopulateEditor(DataRow row)
            {
                // The row must contain PrimaryKeyKey, or the indexer throws. Any value stored
                // here, even DBNull, makes Save treat the next save as an update.
                _currentPrimaryKeyValue = row[_config.PrimaryKeyKey];
                _suspendEditorEvents = true;
                try
                {
                foreach (EntityFieldConfig field in _config.Fields)
                {
                    Control control = _editorControls[field.Key];
                    // Columns are looked up by field key, so a field missing from the loaded table
                    // reads as null instead of throwing.
                    object value = row.Table.Columns.Contains(field.Key) ? row[field.Key] : null;
                    bool hasValue = value != null && value != DBNull.Value;

                    if (control is TextBox)
                    {
                        ((TextBox)control).Text = hasValue ? Convert.ToString(value) : string.Empty;
                    }
                    else if (control is ComboBox)
                    {
                        ((ComboBox)control).SelectedValue = hasValue ? value : null;
                    }
                    else if (control is DateTimePicker)
                    {
                        DateTimePicker dtp = (DateTimePicker)control;
                        // Unchecking means no date, so a null or DBNull column leaves the picker
                        // unchecked and later gathers as null.
                        dtp.Checked = hasValue;
                        if (hasValue)
                        {
                            dtp.Value = Convert.ToDateTime(value);
                        }
                    }
                    else if (field.ControlType == EntityControlType.Image && control is Panel)
                    {
                        Panel imgPanel = (Panel)control;
                        ImageFieldControls parts = GetImageFieldControls(imgPanel);
                        byte[] imageBytes = GetImageBytesFromValue(hasValue ? value : null);

                        // The bytes are stored in Tag whether or not they can be decoded, so
                        // saving again sends the same data back.
                        imgPanel.Tag = imageBytes;
                        if (parts.PictureBox != null)
                        {
                            if (parts.PictureBox.Image != null)
                            {
                                parts.PictureBox.Image.Dispose();
                                parts.PictureBox.Image = null;
                            }

                            if (imageBytes != null && imageBytes.Length > 0)
                            {
                                try
                                {
                                    parts.PictureBox.Image = new System.Drawing.Bitmap(
                                        new System.IO.MemoryStream(imageBytes));
                                }
                                catch { }
                            }
                        }

                        if (parts.StatusLabel != null)
                        {
                            parts.StatusLabel.Text = (imageBytes != null && imageBytes.Length > 0) ? "มีรูปในระบบ" : "ยังไม่มีรูป";
                            parts.StatusLabel.ForeColor = (imageBytes != null && imageBytes.Length > 0) ? Color.DarkGreen : Color.Gray;
                        }

                        if (parts.ViewButton != null)
                        {
                            parts.ViewButton.Enabled = imageBytes != null && imageBytes.Length > 0;
                        }
                    }

                        // Fields marked ReadOnlyOnEdit, such as keys, are locked once a row with a
                        // key is loaded. ClearEditor enables them again.
                        control.Enabled = !(field.ReadOnlyOnEdit && _currentPrimaryKeyValue != null);
                    }
                }
                finally
                {
                    _suspendEditorEvents = false;
                }

                // The Save caption changes to signal an update. Delete is enabled only when the
                // config allows deletion and the user is ADMIN or has User_CanDelete.
                btnSave.Text = "บันทึกแก้ไข";
                btnSave.Enabled = Program.User_Level == "ADMIN" || Program.User_CanSave;
                btnDelete.Enabled = _config.AllowDelete && (Program.User_Level == "ADMIN" || Program.User_CanDelete);
                // The summary follows the loaded row; FieldChangedHandler stays quiet so it does not
                // overwrite the row's values.
                UpdateSummary();
            }

            /// <summary>
            /// Resets the editor to a blank new record: clears the key, empties text, selects the
            /// first combo item, unchecks dates, removes images and enables every field. The Save
            /// caption shows "add" only if the config allows adding. Delete stays disabled because
            /// there is no record.
            /// </summary>
            private void ClearEditor()
            {
                _currentPrimaryKeyValue = null;
                _suspendEditorEvents = true;
                try
                {
                foreach (EntityFieldConfig field in _config.Fields)
                {
                    Control control = _editorControls[field.Key];
                    // Undoes the ReadOnlyOnEdit lock that PopulateEditor may have applied.
                    control.Enabled = true;

                    if (control is TextBox)
                    {
                        ((TextBox)control).Clear();
                    }
                    else if (control is ComboBox)
                    {
                        ComboBox comboBox = (ComboBox)control;
                        // Only a combo with options gets a selection. An empty combo keeps no
                        // selection and gathers its Text.
                        if (comboBox.Items.Count > 0)
                        {
                            comboBox.SelectedIndex = 0;
                        }
                    }
                    else if (control is DateTimePicker)
                    {
                        DateTimePicker dtp = (DateTimePicker)control;
                        // Setting Value checks the box again, so it is unchecked afterwards.
                        dtp.Value = DateTime.Today;
                        dtp.Checked = false;
                    }
                    else if (field.ControlType == EntityControlType.Image && control is Panel)
                    {
                        Panel imgPanel = (Panel)control;
                        ImageFieldControls parts = GetImageFieldControls(imgPanel);
                        imgPanel.Tag = null;
                        if (parts.PictureBox != null && parts.PictureBox.Image != null)
                        {
                            parts.PictureBox.Image.Dispose();
                            parts.PictureBox.Image = null;
                        }

                        if (parts.StatusLabel != null)
                        {
                            parts.StatusLabel.Text = "ยังไม่มีรูป";
                            parts.StatusLabel.ForeColor = Color.Gray;
                        }

                        if (parts.ViewButton != null)
                        {
                            parts.ViewButton.Enabled = false;
                        }
                    }
                    }
                }
                finally
                {
                    _suspendEditorEvents = false;
                }

                // The caption only changes wording; Save still calls SaveHandler with isUpdate
                // false whatever AllowAdd is.
                btnSave.Text = _config.AllowAdd ? "เพิ่มข้อมูล" : "บันทึก";
                btnSave.Enabled = Program.User_Level == "ADMIN" || Program.User_CanSave;
                btnDelete.Enabled = false;
                if (_config.FieldChangedHandler != null || _config.SummaryProvider != null)
                {
                    // Runs after the flag is cleared, so the config's handler sees the "__CLEAR__"
                    // key once and can set defaults or a summary for the blank form.
                    HandleEditorValueChanged("__CLEAR__");
                }
            }

            /// <summary>
            /// Reads every editor control into a dictionary keyed by field key, ignoring case, for
            /// SaveHandler. Text is trimmed, an unchecked date becomes null, and image fields give
            /// their Tag bytes. A required field that is null or blank stops the gathering with an
            /// InvalidOperationException naming its label. When editing, the primary key is added
            /// last.
            /// </summary>
            private Dictionary<string, object> GatherEditorValues()
            {
                Dictionary<string, object> result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

                foreach (EntityFieldConfig field in _config.Fields)
                {
                    Control control = _editorControls[field.Key];
                    if (control is TextBox)
                    {
                        // Trimmed, so "  " counts as blank for the Required check. Integer and
                        // Decimal fields are passed on as strings as well.
                        result[field.Key] = ((TextBox)control).Text.Trim();
                    }
                    else if (control is ComboBox)
                    {
                        ComboBox comboBox = (ComboBox)control;
                        // Uses the bound value if a selection exists, otherwise the displayed
                        // text.
                        result[field.Key] = comboBox.SelectedValue ?? comboBox.Text;
                    }
                    else if (control is DateTimePicker)
                    {
                        DateTimePicker dtp = (DateTimePicker)control;
                        // Only the date part is kept, at midnight.
                        result[field.Key] = dtp.Checked ? (object)dtp.Value.Date : null;
                    }
                    else if (field.ControlType == EntityControlType.Image)
                    {
                        // Image controls are Panels, so they reach this branch only through the
                        // control type. A Tag that is not a byte[] gives null.
                        result[field.Key] = control.Tag as byte[];
                    }

                    if (field.Required)
                    {
                        object value = result[field.Key];
                        // Convert.ToString of a byte[] gives its non-blank type name, so a
                        // required image passes whenever the Tag holds any byte array.
                        if (value == null || string.IsNullOrWhiteSpace(Convert.ToString(value)))
                        {
                            throw new InvalidOperationException("กรุณากรอกข้อมูล: " + field.Label);
                        }
                    }
                }

                if (_currentPrimaryKeyValue != null)
                {
                    // Written after the field loop, so it replaces any editor field that uses the
                    // same key.
                    result[_config.PrimaryKeyKey] = _currentPrimaryKeyValue;
                }

                return result;
            }

            /// <summary>
            /// Shared by the search box and both filter combos, so every change refilters at once.
            /// </summary>
            private void SearchCriteriaChanged(object sender, EventArgs e)
            {
                ApplyFilters();
            }

            /// <summary>
            /// Only resets the editor to add mode; no data is written.
            /// </summary>
            private void btnNew_Click(object sender, EventArgs e)
            {
                ClearEditor();
            }

            /// <summary>
            /// Saves the editor through the config's SaveHandler, as an update when a record is
            /// loaded and as an insert otherwise. On success it reloads the grid and clears the
            /// editor. A handler failure shows its error message. Required-field errors from
            /// GatherEditorValues arrive in the catch and are shown the same way.
            /// </summary>
            private void btnSave_Click(object sender, EventArgs e)
            {
                try
                {
                    if (_config.SaveHandler == null)
                    {
                        cs_accessories.ShowWarning("ฟอร์มนี้ยังไม่เปิดใช้งานการบันทึก", _config.Title);
                        return;
                    }

                    Dictionary<string, object> values = GatherEditorValues();
                    string errorMessage;
                    // The mode comes only from whether a key is stored, not from the button
                    // caption.
                    bool isUpdate = _currentPrimaryKeyValue != null;
                    bool success = _config.SaveHandler(values, isUpdate, out errorMessage);

                    if (success)
                    {
                        cs_accessories.ShowOK("บันทึกข้อมูลเรียบร้อยแล้ว", _config.Title);
                        // The grid is reloaded before clearing, so ClearEditor resets the form to
                        // a new blank record after the reload.
                        RefreshData();
                        ClearEditor();
                    }
                    else
                    {
                        cs_accessories.ShowError(errorMessage, _config.Title);
                    }
                }
                catch (Exception ex)
                {
                    cs_accessories.ShowError(ex.Message, _config.Title);
                }
            }

            /// <summary>
            /// Deletes the loaded record through DeleteHandler after a Yes/No confirmation.
            /// Permission is checked again here, not only through the button state. On success the
            /// grid is reloaded and the editor cleared.
            /// </summary>
            private void btnDelete_Click(object sender, EventArgs e)
            {
                try
                {
                    if (Program.User_Level != "ADMIN" && !Program.User_CanDelete)
                    {
                        cs_accessories.ShowWarning("คุณไม่มีสิทธิ์ลบข้อมูล", _config.Title);
                        return;
                    }

                    // Nothing happens without a loaded record or a configured handler.
                    if (_currentPrimaryKeyValue == null || _config.DeleteHandler == null)
                    {
                        return;
                    }

                    DialogResult result = MessageBox.Show(
                        "ต้องการลบข้อมูลรายการนี้ใช่หรือไม่?",
                        _config.Title,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);

                    if (result != DialogResult.Yes)
                    {
                        return;
                    }

                    string errorMessage;
                    // The raw stored key is passed on. Its type is whatever the data table held.
                    bool success = _config.DeleteHandler(_currentPrimaryKeyValue, out errorMessage);

                    if (success)
                    {
                        cs_accessories.ShowOK("ลบข้อมูลเรียบร้อยแล้ว", _config.Title);
                        RefreshData();
                        ClearEditor();
                    }
                    else
                    {
                        cs_accessories.ShowError(errorMessage, _config.Title);
                    }
                }
                catch (Exception ex)
                {
                    cs_accessories.ShowError(ex.Message, _config.Title);
                }
            }

            /// <summary>
            /// Reloads filter options, combo options and data, but leaves the editor's contents and
            /// stored key as they are.
            /// </summary>
            private void btnRefresh_Click(object sender, EventArgs e)
            {
                LoadFilterOptions();
                LoadEditorOptions();
                RefreshData();
            }
            /// <summary>
            /// Both exports receive the filtered rows in the view's current order, built by
            /// GetCurrentViewTable.
            /// </summary>
            private void btnExportExcel_Click(object sender, EventArgs e)
            {
                DataExportService.ExportToExcel(this, GetCurrentViewTable(), _config.Title);
            }

            private void btnExportPdf_Click(object sender, EventArgs e)
            {
                DataExportService.ExportToPdf(this, GetCurrentViewTable(), _config.Title);
            }

            private void btnClose_Click(object sender, EventArgs e)
            {
                Close();
            }

            /// <summary>
            /// Copies the rows visible under the current RowFilter into a new table with all of the
            /// source table's columns. Columns hidden in the grid are still included, and the print
            /// button column is not, because it is not part of the data. Without a view, an empty
            /// table is returned.
            /// </summary>
            private DataTable GetCurrentViewTable()
            {
                if (_dataView != null)
                {
                    return _dataView.ToTable();
                }

                return new DataTable();
            }

            #endregion

            /// <summary>
            /// Holds references to an image field's inner controls, filled by
            /// CollectImageFieldControls. Any property stays null if its control was not found.
            /// </summary>
            private sealed class ImageFieldControls
            {
                public PictureBox PictureBox { get; set; }

                public Label StatusLabel { get; set; }

                public Button ViewButton { get; set; }
            }
    }
}
