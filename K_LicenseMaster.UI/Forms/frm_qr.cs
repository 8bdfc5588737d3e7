/*
 * Shows one string as a QR image with the same text printed below it. The code is built only when
 * the form loads, so an encoding failure replaces that text with an error message instead of
 * throwing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRCoder;

namespace K_LicenseMaster.UI.Forms
{
    public partial class frm_qr : Form
    {
        private readonly string _data;

        public frm_qr(string data)
        {
            _data = data;
            InitializeComponent();
        }

        private void frm_qr_Load(object sender, EventArgs e)
        {
            lbl_value.Text = _data;
            try
            {
                using (var gen = new QRCodeGenerator())
                using (var qrData = gen.CreateQrCode(_data, QRCodeGenerator.ECCLevel.M))
                using (var qrCode = new QRCode(qrData))
                {
                    // The arguments are 10 pixels per module and a white quiet zone. The bitmap
                    // stays with the picture box, and the designer's Dispose frees it.
                    Bitmap bmp = qrCode.GetGraphic(10, Color.Black, Color.White, true);
                    pic_qr.Image = bmp;
                }
            }
            catch (Exception ex)
            {
                lbl_value.Text = "ไม่สามารถสร้าง QR ได้: " + ex.Message;
            }
        }

        private void bt_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
