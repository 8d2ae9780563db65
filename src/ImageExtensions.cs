/*
 * Stretches an image to an exact width and height and returns a new bitmap without keeping the
 * aspect ratio. The caller owns the returned bitmap and must dispose it. The source image is only
 * read.
 */
using System.Drawing;
using System.Drawing.Drawing2D;


namespace _cyneVo
{
    public static class ImageExtensions
    {
        public static Bitmap ResizeImage(this Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // The new bitmap takes the source's DPI instead of the default resolution.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy replaces destination pixels rather than blending them with the empty
                // background.
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // TileFlipXY mirrors the image beyond its edges, so high-quality sampling near
                    // the border does not pull in outside pixels and leave a faint halo.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
    }
}
