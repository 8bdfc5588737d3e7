// Stand-in for the FastReport report library (not served by NuGet): a report of pages whose title
// band holds text objects, shown in a modal preview window. Only the members RoomRentalReportHelper
// uses are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FastReport.Utils;

namespace FastReport
{
    public enum HorzAlign { Left, Center, Right }

    public enum VertAlign { Top, Center, Bottom }

    [Flags]
    public enum BorderLines { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8, All = 15 }

    public class Border
    {
        public BorderLines Lines { get; set; }
        public Color Color { get; set; } = Color.Black;
    }

    public class FillBase
    {
    }

    public class SolidFill : FillBase
    {
        public SolidFill(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    /// <summary>A report object; setting Parent puts it among the parent's objects.</summary>
    public class Base
    {
        private Base _parent;

        public List<Base> Objects { get; } = new List<Base>();

        public Base Parent
        {
            get => _parent;
            set
            {
                _parent?.Objects.Remove(this);
                _parent = value;
                _parent?.Objects.Add(this);
            }
        }
    }

    public class ReportTitleBand : Base
    {
        public float Height { get; set; }
    }

    public class TextObject : Base
    {
        public RectangleF Bounds { get; set; }
        public string Text { get; set; }
        public Font Font { get; set; } = new Font("Tahoma", 10f);
        public HorzAlign HorzAlign { get; set; }
        public VertAlign VertAlign { get; set; }
        public Border Border { get; } = new Border();
        public FillBase Fill { get; set; }
        public Color TextColor { get; set; } = Color.Black;
        /// <summary>The text may run below its bounds instead of being cut off.</summary>
        public bool CanGrow { get; set; }
    }

    /// <summary>A page; paper size and margins in millimetres.</summary>
    public class ReportPage : Base
    {
        public float PaperWidth { get; set; } = 210f;
        public float PaperHeight { get; set; } = 297f;
        public float LeftMargin { get; set; } = 10f;
        public float RightMargin { get; set; } = 10f;
        public float TopMargin { get; set; } = 10f;
        public float BottomMargin { get; set; } = 10f;
        private bool _landscape;

        /// <summary>Changing the orientation swaps the paper's width and height, and turns the margins with it.</summary>
        public bool Landscape
        {
            get => _landscape;
            set
            {
                if (_landscape == value)
                    return;
                _landscape = value;
                (PaperWidth, PaperHeight) = (PaperHeight, PaperWidth);
                (LeftMargin, TopMargin, RightMargin, BottomMargin) = value
                    ? (TopMargin, RightMargin, BottomMargin, LeftMargin)
                    : (BottomMargin, LeftMargin, TopMargin, RightMargin);
            }
        }

        public ReportTitleBand ReportTitle { get; set; }

        /// <summary>The page in pixels.</summary>
        public Size PixelSize => new Size((int)Math.Round(PaperWidth * Units.Millimeters), (int)Math.Round(PaperHeight * Units.Millimeters));

        public Bitmap Render()
        {
            Size size = PixelSize;
            var bmp = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.TranslateTransform(LeftMargin * Units.Millimeters, TopMargin * Units.Millimeters);
                // Only text objects placed directly in the report title band are drawn. FastReport
                // itself lays out every band of the page and other kinds of object too.
                if (ReportTitle != null)
                    foreach (TextObject text in ReportTitle.Objects.OfType<TextObject>())
                        Draw(g, text);
            }
            return bmp;
        }

        private static void Draw(Graphics g, TextObject t)
        {
            RectangleF r = t.Bounds;
            if (t.CanGrow)
                r.Height = Math.Max(r.Height, g.MeasureString(t.Text ?? string.Empty, t.Font, (int)r.Width).Height);
            if (t.Fill is SolidFill fill)
                using (var brush = new SolidBrush(fill.Color))
                    g.FillRectangle(brush, r);

            var format = new StringFormat
            {
                Alignment = t.HorzAlign == HorzAlign.Center ? StringAlignment.Center : t.HorzAlign == HorzAlign.Right ? StringAlignment.Far : StringAlignment.Near,
                LineAlignment = t.VertAlign == VertAlign.Center ? StringAlignment.Center : t.VertAlign == VertAlign.Bottom ? StringAlignment.Far : StringAlignment.Near
            };
            using (var brush = new SolidBrush(t.TextColor))
                g.DrawString(t.Text ?? string.Empty, t.Font, brush, r, format);

            using (var pen = new Pen(t.Border.Color))
            {
                if ((t.Border.Lines & BorderLines.Left) != 0) g.DrawLine(pen, r.Left, r.Top, r.Left, r.Bottom);
                if ((t.Border.Lines & BorderLines.Right) != 0) g.DrawLine(pen, r.Right, r.Top, r.Right, r.Bottom);
                if ((t.Border.Lines & BorderLines.Top) != 0) g.DrawLine(pen, r.Left, r.Top, r.Right, r.Top);
                if ((t.Border.Lines & BorderLines.Bottom) != 0) g.DrawLine(pen, r.Left, r.Bottom, r.Right, r.Bottom);
            }
        }
    }

    public class Report
    {
        public List<ReportPage> Pages { get; } = new List<ReportPage>();

        /// <summary>Opens a modal preview window with every page drawn one under another (each picture's Tag is its page).</summary>
        public void Show()
        {
            // Pages are drawn as built, with no data pass. FastReport's Show first prepares the
            // report, filling its bands from the data sources.
            using (var form = new Form { Text = "Preview", Name = "ReportPreview", Size = new Size(1000, 800), StartPosition = FormStartPosition.CenterScreen })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, BackColor = Color.DimGray };
                foreach (ReportPage page in Pages)
                    panel.Controls.Add(new PictureBox { Image = page.Render(), Tag = page, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(12) });
                form.Controls.Add(panel);
                form.ShowDialog();
            }
        }
    }
}

namespace FastReport.Utils
{
    public static class Units
    {
        /// <summary>Report units (pixels at 96 DPI) in one millimetre.</summary>
        public const float Millimeters = 96f / 25.4f;
    }
}

namespace FastReport.Data
{
    internal static class DataNamespace
    {
    }
}
