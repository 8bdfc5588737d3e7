// Stand-in for the public QR code web service (stubs/QrService) that frm_MeterSyncSettings loads
// its QR image from, for machines that cannot reach it: an HTTP server on this machine that answers
// GET <any path>?size=WxH&data=TEXT with a PNG of TEXT's QR code, W by H pixels, drawn from
// QRCoder's modules, and 400 when data or size is missing. Its port is the argument service.sh gives.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using QRCoder;

namespace QrService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("QR service stand-in listening on port " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try { Answer(context); }
                catch (Exception ex) { Console.WriteLine(ex); context.Response.StatusCode = 500; }
                finally { context.Response.Close(); }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string data = context.Request.QueryString["data"];
            string[] size = (context.Request.QueryString["size"] ?? "").Split('x');
            if (string.IsNullOrEmpty(data) || size.Length != 2 || !int.TryParse(size[0], out int width) ||
                !int.TryParse(size[1], out int height) || width < 1 || height < 1)
            {
                context.Response.StatusCode = 400;
                return;
            }

            byte[] png = Draw(data, width, height);
            context.Response.ContentType = "image/png";
            context.Response.ContentLength64 = png.Length;
            context.Response.OutputStream.Write(png, 0, png.Length);
        }

        /// <summary>
        /// Each module, quiet zone included, is the largest whole number of pixels that fits, and
        /// the code is centred on a white canvas of the size asked.
        /// </summary>
        private static byte[] Draw(string data, int width, int height)
        {
            using (var generator = new QRCodeGenerator())
            using (QRCodeData code = generator.CreateQrCode(data, QRCodeGenerator.ECCLevel.M))
            using (var canvas = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(canvas))
            using (var png = new MemoryStream())
            {
                int modules = code.ModuleMatrix.Count;
                int pixels = Math.Max(1, Math.Min(width, height) / modules);
                int left = (width - modules * pixels) / 2, top = (height - modules * pixels) / 2;
                g.Clear(Color.White);
                for (int row = 0; row < modules; row++)
                    for (int column = 0; column < modules; column++)
                        if (code.ModuleMatrix[row][column])
                            g.FillRectangle(Brushes.Black, left + column * pixels, top + row * pixels, pixels, pixels);
                canvas.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }
    }
}
