using System;
using System.Globalization;
using System.Windows.Media.Imaging;

namespace System.Windows.Media
{
    public static class ImageExtensions
    {
        /// <summary>
        /// Function to Convert HEX ColorCode into argb integer value
        /// </summary>
        /// <param name="c">Color</param>
        /// <returns>int</returns>
        public static int ToArgb(this Color c)
        {
            // Color.ToString gives "#AARRGGBB"; after the '#' is trimmed the eight hex digits
            // parse as a signed 32-bit value, so any alpha of 0x80 or more gives a negative
            // result.
            string strColor = c.ToString().TrimStart(new char[] { '#' });
            int argb = Int32.Parse(strColor, NumberStyles.HexNumber);
            return argb;
        }
        /// <summary>
        /// Function to Get pixel color of image at specefic location
        /// </summary>
        /// <param name="bm">Write able Bitmap</param>
        /// <param name="col">col</param>
        /// <param name="row">row</param>
        public static Color GetPixel(this WriteableBitmap bm, int col, int row)
        {
            // Pixels holds one ARGB int per pixel in row-major order; col and row are not checked,
            // so values outside the bitmap read a wrong pixel or throw.
            Color c = new Color();
            //width times row plus col is proper index int it
            var index = row * bm.PixelWidth + col;

            //while alpha was the first byte, we want RGBA
            c.R = (byte)((bm.Pixels[index] >> 16) & 0xff);
            c.G = (byte)((bm.Pixels[index] >> 8) & 0xff);
            c.B = (byte)(bm.Pixels[index] & 0xff);
            c.A = (byte)((bm.Pixels[index] >> 24) & 0xff);
            return c;
        }
        /// <summary>
        /// To Convert  image into byte array
        /// </summary>
        /// <param name="bmp">Bitmap</param>
        /// <returns>byte array</returns>
        public static byte[] ToByteArray(this WriteableBitmap bmp)
        {

            int imagewidth = bmp.PixelWidth;
            int imageheight = bmp.PixelHeight;

            int[] c = bmp.Pixels;//pixels in 32-bpp argb int array
            int cl = c.Length;

            //convert the array to 8 bit data ARGB channel with 1 byte per channel
            byte[] b = new byte[imagewidth * imageheight * 4];

            // Each int pixel becomes four bytes in A, R, G, B order, so pixel i occupies bytes 4i
            // to 4i+3; the casts keep only the low 8 bits of each shift.
            for (int i = 0, j = 0; i < cl; i++, j += 4)
            {
                int p = c[i];
                b[j] = (byte)(p >> 24);//alpha
                b[j + 1] = (byte)(p >> 16);//red
                b[j + 2] = (byte)(p >> 8);//green
                b[j + 3] = (byte)p;//blue
            }
            return b;//pass this back
        }
    }
}
