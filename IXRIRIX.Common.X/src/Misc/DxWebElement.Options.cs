using Newtonsoft.Json.Linq;

namespace IXRIRIX.Common.X.Misc
{
    public partial class DxWebElement
    {
        // A widget option converted to T; a missing or null option gives default(T).
        public T GetOption<T>(string name)
        {
            var token = GetOption(name);
            return token == null || token.Type == JTokenType.Null ? default : token.ToObject<T>();
        }
    }
}
