/*
 * Text area wrapper that reuses DxTextBoxWrapper unchanged, only supplying its own default name,
 * dxClass and type.
 */
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public class DxTextAreaWrapper : DxTextBoxWrapper
    {
        public DxTextAreaWrapper(string name = "textarea", string dxClass = "dxTextArea",
            XContentWidth width = XContentWidth.Normal, string type = "TextArea") : base(name,
            dxClass, width, type)
        {
        }
    }
}
