/*
 * Encodes text as a QR code with QRCoder, renders it as PNG bytes, then passes them through the
 * default graphics engine to return a raw image.
 */
using QRCoder;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Tools;

namespace IXRIRIX.Graphics.Tools
{
    public class QrCodeGenerator : IQrCodeGenerator
    {
        private readonly QRCodeGenerator _qrGenerator;

        public QrCodeGenerator()
        {
            _qrGenerator = new QRCodeGenerator();
        }

        public RawImage GenerateQrCode(string text)
        {
            // Error-correction level Q lets the code be read with roughly a quarter of its
            // codewords damaged.
            using var qrCodeData = _qrGenerator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q);

            using var pngByte = new PngByteQRCode(qrCodeData);

            // Each QR module is drawn as a 20-pixel square.
            var plainBytes = pngByte.GetGraphic(20);

            // The engine image is disposed on return, so only the converted raw image leaves this
            // method.
            using var image = GraphicsEngine.Default.CreateImage(new RawImage(plainBytes, "image/png"));

            return image.ToRawImage();
        }
    }
}
