/*
 * Holds the shared palette, Tahoma fonts and styling helpers for the data and report screens.
 * Forms call ApplyBaseFormStyle first. They build a header panel from CreateHeaderTitle docked on
 * top of CreateHeaderDescription, which fills the rest. Grids become read-only single full-row
 * selection, and buttons flat white-on-colour. Editor helpers pick row heights and text alignment
 * from EntityControlType and wrap inputs so they fill a table cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RentRoomVs2026_01
{
    /// <summary>
    /// สี ฟอนต์ และรูปแบบร่วมของหน้าจัดการข้อมูลและหน้ารายงาน
    /// </summary>
    public static class RoomRentalUiTheme
    {
        public static readonly Color HeaderBlue = Color.FromArgb(31, 78, 121);
        public static readonly Color ReportHeaderBlue = Color.FromArgb(40, 96, 144);
        public static readonly Color SurfaceWhite = Color.White;
        public static readonly Color FormBackgroundColor = Color.FromArgb(241, 245, 249);
        public static readonly Color EntitySelectionColor = Color.FromArgb(204, 228, 247);
        public static readonly Color ReportSelectionColor = Color.FromArgb(214, 234, 248);
        public static readonly Color SuccessButtonColor = Color.FromArgb(40, 167, 69);
        public static readonly Color PrimaryButtonColor = Color.FromArgb(0, 123, 255);
        public static readonly Color DangerButtonColor = Color.FromArgb(220, 53, 69);
        public static readonly Color NeutralButtonColor = Color.FromArgb(108, 117, 125);
        public static readonly Color ExcelButtonColor = Color.FromArgb(33, 115, 70);
        public static readonly Color PdfButtonColor = Color.FromArgb(183, 28, 28);
        public static readonly Color CloseButtonColor = Color.FromArgb(73, 80, 87);

        /// <summary>
        /// Each call creates a new Font object, so callers get their own instance rather than a
        /// shared one.
        /// </summary>
        public static Font DefaultFont(float size, FontStyle style = FontStyle.Regular)
        {
            return new Font("Tahoma", size, style);
        }

        public static void ApplyBaseFormStyle(Form form)
        {
            form.BackColor = FormBackgroundColor;
            form.Font = DefaultFont(9f);
            // Keeps the window from being shrunk below 900 by 600 pixels.
            form.MinimumSize = new Size(900, 600);
        }

        public static Label CreateHeaderTitle(string text)
        {
            // A 46 pixel bar docked on top. In a header panel it has to be added after the
            // description so it docks first; in a 70 pixel header the description then gets the
            // remaining 24 pixels.
            return new Label
            {
                Text = text,
                Dock = DockStyle.Top,
                Height = 46,
                ForeColor = Color.White,
                Font = DefaultFont(16f, FontStyle.Bold),
                Padding = new Padding(16, 10, 0, 0)
            };
        }

        public static Label CreateHeaderDescription(string text)
        {
            // The description fills whatever its parent leaves, in a pale blue meant for the dark
            // header colours.
            return new Label
            {
                Text = text,
                Dock = DockStyle.Fill,
                ForeColor = Color.FromArgb(220, 232, 245),
                Font = DefaultFont(9.5f),
                Padding = new Padding(18, 4, 0, 0)
            };
        }

        public static Label CreateSectionTitle(string text)
        {
            return new Label
            {
                Text = text,
                Dock = DockStyle.Top,
                Height = 32,
                ForeColor = HeaderBlue,
                Font = DefaultFont(11f, FontStyle.Bold)
            };
        }

        public static Label CreateEditorFieldLabel(string text)
        {
            return new Label
            {
                Text = text,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Color.FromArgb(52, 58, 64),
                Font = DefaultFont(9f, FontStyle.Bold)
            };
        }

        /// <summary>
        /// Styles the grid for display only: rows cannot be added, deleted or edited, and one whole
        /// row is selected at a time.
        /// </summary>
        public static void ApplyGridStyle(DataGridView grid, Color headerColor, Color selectionColor)
        {
            grid.BackgroundColor = SurfaceWhite;
            grid.BorderStyle = BorderStyle.None;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.ReadOnly = true;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Header colours only take effect with visual styles turned off for the headers.
            grid.EnableHeadersVisualStyles = false;
            grid.ColumnHeadersHeight = 34;
            grid.ColumnHeadersDefaultCellStyle.BackColor = headerColor;
            grid.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            grid.ColumnHeadersDefaultCellStyle.Font = DefaultFont(9f, FontStyle.Bold);
            grid.DefaultCellStyle.Font = DefaultFont(9f);
            grid.DefaultCellStyle.SelectionBackColor = selectionColor;
            // Black selected text keeps rows readable on the light selection colours passed in.
            grid.DefaultCellStyle.SelectionForeColor = Color.Black;
            grid.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(248, 250, 252);
            // RowTemplate applies only to rows created afterwards, so it must be set before data
            // is bound.
            grid.RowTemplate.Height = 28;
        }

        public static void ApplyToolbarButtonStyle(Button button, Color backColor)
        {
            button.BackColor = backColor;
            button.ForeColor = Color.White;
            button.FlatStyle = FlatStyle.Flat;
            // A zero border width has effect only because FlatStyle is Flat.
            button.FlatAppearance.BorderSize = 0;
            button.Font = DefaultFont(9f, FontStyle.Bold);
            button.Cursor = Cursors.Hand;
        }

        public static void ApplyEditorTextBoxStyle(TextBox textBox, EntityControlType controlType)
        {
            textBox.Font = DefaultFont(9.5f);
            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.Dock = DockStyle.Fill;
            // Integer and decimal inputs are right-aligned; other types keep the default left
            // alignment.
            if (controlType == EntityControlType.Integer || controlType == EntityControlType.Decimal)
                textBox.TextAlign = HorizontalAlignment.Right;
        }

        public static float GetEditorRowHeight(EntityControlType controlType)
        {
            // A multi-line text row is 72 pixels, an image row 230, and every other type 34.
            switch (controlType)
            {
                case EntityControlType.MultiLineText:
                    return 72f;
                case EntityControlType.Image:
                    return 230f;
                default:
                    return 34f;
            }
        }

        /// <summary>Puts an input in a cell-filling panel with a little space above and below.</summary>
        public static Control WrapEditorInputControl(Control input)
        {
            input.Dock = DockStyle.Fill;
            // The panel copies the input's MinimumSize so the cell is not sized below what the
            // input needs. The 3 pixel padding leaves 28 pixels for the input in a 34 pixel row.
            var panel = new Panel
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(0, 3, 0, 3),
                Margin = new Padding(0),
                MinimumSize = input.MinimumSize
            };
            panel.Controls.Add(input);
            return panel;
        }

        /// <summary>The grid on the left with about three fifths of the width, the editor on the right.</summary>
        public static void ApplyEntitySplitLayout(SplitContainer split)
        {
            split.Orientation = Orientation.Vertical;
            // The editor side never gets narrower than 360 pixels.
            split.Panel2MinSize = 360;
            // Example: width 1000 gives 600, leaving 400 (more than 360), so the splitter moves.
            // Width 800 gives 480, leaving 320, so the splitter stays where it was.
            int distance = (int)(split.Width * 0.6);
            if (distance > split.Panel1MinSize && split.Width - distance > split.Panel2MinSize)
                split.SplitterDistance = distance;
        }
    }
}
