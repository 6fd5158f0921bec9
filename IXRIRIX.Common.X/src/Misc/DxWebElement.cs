/*
 * Drives a JavaScript widget on the page from .NET: the calls that reach the page build an
 * expression of the form $(Selector).<DxClass>(...) and invoke it in the parent window. Options
 * are written through the widget instance's option(name, value) and read back as JSON tokens
 * through option(name). Text, Disabled, DataSource and the value helpers are shortcuts over these,
 * and Call, Refresh and Repaint invoke widget methods by name.
 */
using System.Linq;
using MyWebWindow;
using MyWebWindow.Misc;
using Newtonsoft.Json.Linq;

namespace IXRIRIX.Common.X.Misc
{
    public partial class DxWebElement : WebElement
    {
        public string DxClass { get; }

        public DxWebElement(WebWindow parent, string selector, string dxClass)
            : base(parent, selector)
        {
            DxClass = dxClass;
        }

        /// <summary>
        /// Writes without the window's serializer settings, which GetOption applies through
        /// BuildIntanceMethod.
        /// </summary>
        public void SetOption(string name, object value) =>
            new JsExpression("$", Selector).DotMethod(DxClass, "instance").DotMethod("option", name, value).Invoke(Parent);

        public void Call(string name, params object[] parameters)
        {
            // The method name goes first, so Call("refresh") invokes
            // $(Selector).<DxClass>("refresh").
            var args = new[] { name }.Concat(parameters);
            new JsExpression("$", Selector).DotMethod(DxClass, args.ToArray()).Invoke(Parent);
        }

        public void SetValue(object value) => SetOption("value", value);

        public bool Disabled
        {
            get => GetOption<bool>("disabled");
            set => SetOption("disabled", value);
        }

        public string Text
        {
            get => GetOption<string>("text");
            set => SetOption("text", value);
        }

        public T GetValue<T>() => GetOption<T>("value");

        public object DataSource
        {
            get => GetOption("dataSource");
            set => SetOption("dataSource", value);
        }

        public T[] GetOptions<T>(string name)
        {
            // The option must hold a JSON array; a token of any other kind makes the cast throw.
            var jValue = (JArray)GetOption(name);
            var targetType = typeof(T);

            var objs = new object[jValue.Count];
            for (var i = 0; i < objs.Length; i++)
            {
                // Each item is converted from its string form, so ["1","2"] read as int yields [1,
                // 2].
                objs[i] = System.Convert.ChangeType(jValue[i].ToString(), targetType);
            }

            return objs
                .Cast<T>()
                .ToArray();
        }

        public JsExpression BuildIntanceMethod()
        {
            return new JsExpression("$", Selector)
                .WithJsonSerializationSettings(Parent.SerializerSettingsOrDefault)
                .DotMethod(DxClass, "instance");
        }

        public JToken GetOption(string name)
        {
            return BuildIntanceMethod()
            .DotMethod("option", name)
            .JInvoke(Parent);
        }

        public void Refresh() => Call("refresh");

        public void Repaint() => Call("repaint");

        public static class ElementClasses
        {
            /// <summary>
            /// Widget class names to pass as dxClass; the name is called on $(selector) to reach
            /// the widget.
            /// </summary>
            public const string CheckBox = "dxCheckBox";
            public const string List = "dxList";
            public const string SelectBox = "dxSelectBox";
            public const string NumberBox = "dxNumberBox";
            public const string TextBox = "dxTextBox";
            public const string TextArea = "dxTextArea";
            public const string DataGrid = "dxDataGrid";
            public const string Button = "dxButton";
            public const string DropDownButton = "dxDropDownButton";
            public const string ProgressBar = "dxProgressBar";
        }
    }
}
