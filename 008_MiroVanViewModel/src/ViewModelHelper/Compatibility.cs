/*
 * Converts images between System.Drawing bitmaps and WPF BitmapImage objects. It also builds a
 * bitmap from a raw native pixel buffer, flipping the bitmap and turning it when it is taller than
 * wide. Each method returns a newly created image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Size = System.Drawing.Size;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public static class Compatibility
    {
        public static BitmapImage BitmapToBitmapImage(this Bitmap img)
        {
            BitmapImage bmpImage = new BitmapImage();
            bmpImage.BeginInit();
            var ms = new MemoryStream();
            // The bitmap is encoded as BMP into memory, and the stream is rewound so EndInit reads
            // the encoded data from its start.
            img.Save(ms, ImageFormat.Bmp);
            ms.Seek(0, SeekOrigin.Begin);
            bmpImage.StreamSource = ms;
            bmpImage.EndInit();
            return bmpImage;
        }

        public static Bitmap BitmapImageToBitmap(BitmapImage source)
        {
            var bmp = new Bitmap(source.PixelWidth,
                source.PixelHeight,
                System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            var data = bmp.LockBits(new Rectangle(System.Drawing.Point.Empty, bmp.Size),
                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                System.Drawing.Imaging.PixelFormat.Format32bppRgb);

            // Int32Rect.Empty copies the whole image. The Height × Stride buffer matches only when
            // the source uses 32 bits per pixel.
            source.CopyPixels(Int32Rect.Empty,
                data.Scan0, data.Height * data.Stride, data.Stride);
            bmp.UnlockBits(data);
            return bmp;
        }

        public static Bitmap CreateBitmapFromIntPtr(IntPtr data, int size, int width, int height)
        {
            byte[] MyByte = new byte[size];
            // Exactly size bytes are copied through a managed array into the bitmap's buffer, so
            // size must not exceed width × height × 4 for this 32-bit format.
            Marshal.Copy(data, MyByte, 0, size);

            //颜色格式RGBA
            var curBitMap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            Rectangle cRect = new Rectangle(0, 0, curBitMap.Width, curBitMap.Height);
            BitmapData Bmpdata = curBitMap.LockBits(cRect, ImageLockMode.ReadWrite, curBitMap.PixelFormat);
            IntPtr cPtr = Bmpdata.Scan0;

            //进行复制操作
            Marshal.Copy(MyByte, 0, cPtr, MyByte.Length);
            curBitMap.UnlockBits(Bmpdata);
            //图像水平旋转180，再垂直180翻转
            curBitMap.RotateFlip(RotateFlipType.Rotate180FlipX);
            if (height > width)
            {
                curBitMap.RotateFlip(RotateFlipType.Rotate90FlipX);
            }

            return curBitMap;
        }
    }
}
