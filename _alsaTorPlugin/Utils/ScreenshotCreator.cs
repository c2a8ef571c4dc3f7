/*
 * Renders the active Navisworks view to a JPEG in the temp folder and returns the path. The path
 * is fixed for each instance, so repeated GetScreenshot calls overwrite the same file, and
 * RemoveSavedScreenshot deletes it once the caller is done.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace _alsaTorPlugin.Utils
{
    class ScreenshotCreator
    {
        private const string jpgFileExtensionConst = ".jpg";
        private const string imageOptionsConst = "lcodpimage";
        private const string imageFormatConst = "export.image.format";
        private const string imagePngConst = "lcodpexpng";
        private const string imageHeightConst = "export.image.height";
        private const string imageWidthConst = "export.image.width";
        private ImageCodecInfo jpegCodec;

        private readonly Document document;
        private readonly string tempImagePath;

        public ScreenshotCreator(Document activeDocument)
        {
            this.document = activeDocument;
            // The file name is DateTime.Now.Ticks plus .jpg and stays the same for the life of
            // this instance.
            tempImagePath = Path.Combine(Path.GetTempPath(), DateTime.Now.Ticks + jpgFileExtensionConst);
            var imageEncoders = ImageCodecInfo.GetImageEncoders();
            // FirstOrDefault leaves jpegCodec null when no JPEG encoder is installed.
            this.jpegCodec = imageEncoders.FirstOrDefault(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
        }

        public string GetScreenshot()
        {
            SaveScreenshotWithClippingPlanes();
            return tempImagePath;
        }

        public void RemoveSavedScreenshot()
        {
            if (File.Exists(tempImagePath))
            {
                File.Delete(tempImagePath);
            }
        }

        private void SaveScreenshotWithClippingPlanes()
        {
            var screenGeometry = Screen.PrimaryScreen.Bounds;
            // The image is rendered at the primary screen's full pixel size, for example 1920 by
            // 1080, not at the view's own size.
            using (var bitmap = document.ActiveView.GenerateImage(ImageGenerationStyle.Full, screenGeometry.Width, screenGeometry.Height, true))
            {
                var encoderParams = new EncoderParameters(1);
                // Sets JPEG quality to 50 on a 0 to 100 scale.
                encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 50L);
                bitmap.Save(tempImagePath, jpegCodec, encoderParams);
            }

        }
    }
}
