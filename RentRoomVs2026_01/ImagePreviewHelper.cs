/*
 * Shows image bytes in a modal window that zooms the picture to fit. It warns instead when the
 * bytes are empty or cannot be read as an image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RentRoomVs2026_01.Core;

namespace RentRoomVs2026_01
{
    public static class ImagePreviewHelper
    {
        /// <summary>
        /// Shows the picture in a window of its own, or a message when there is none or it cannot
        /// be read.
        /// </summary>
        public static void Show(byte[] imageBytes, string title)
        {
            if (imageBytes == null || imageBytes.Length == 0)
            {
                cs_accessories.ShowWarning("ยังไม่มีรูปภาพ", title);
                return;
            }

            Image image;
            try
            {
                using (var stream = new MemoryStream(imageBytes))
                    image = new Bitmap(stream);
            }
            catch (Exception)
            {
                cs_accessories.ShowWarning("ไม่สามารถแสดงรูปภาพได้ ไฟล์รูปอาจเสียหาย", title);
                return;
            }

            // The window is the picture plus 40 by 60 pixels for border and title bar, capped at
            // 1000 by 800. A 640x480 picture gives 680x540; a 3000x2000 picture gives 1000x800,
            // and Zoom shrinks it to fit. The image is disposed when the dialog closes.
            using (image)
            using (var form = new Form
            {
                Text = title,
                Name = "frm_ImagePreview",
                StartPosition = FormStartPosition.CenterParent,
                Size = new Size(Math.Min(image.Width + 40, 1000), Math.Min(image.Height + 60, 800)),
                MinimizeBox = false
            })
            {
                form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = image, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White });
                form.ShowDialog();
            }
        }
    }
}
