namespace IXRIRIX.Common.Graphics.Tools
{
    public interface IQrCodeGenerator
    {
        RawImage GenerateQrCode(string text);
    }
}
