/*
 * Adds widget binding and callback bookkeeping to the wrapper base: AttachElement binds the
 * element "#Id_Name" as a DxClass widget, the Register methods record each handle the window
 * returns, and Detach unregisters them all after the base clears its elements.
 */
using System.Collections.Generic;
using MyWebWindow;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public abstract class BaseDxWrapper : BaseWrapper<DxWebElement>
    {
        public string Name { get; }
        public string DxClass { get; }
        readonly HashSet<string> _callbacks = new HashSet<string>();
        
        protected BaseDxWrapper(string name, string dxClass, string type, XContentWidth width = XContentWidth.Normal) 
            : base(type, width)
        {
            Name = name;
            DxClass = dxClass;
        }

        public override void Detach(WebWindow parent)
        {
            base.Detach(parent);

            foreach (var callback in _callbacks)
            {
                parent.UnregisterCallback(callback);    
            }
        }
        
        /// <summary>
        /// Prefixes the event with Name, so a wrapper named "button" that registers "click" gets
        /// the handle name Id + "_button_click".
        /// </summary>
        protected virtual void RegisterCallback(WebWindow parent, string name, WebWindow.EventHandlerDelegate1 dlg)
            => RegisterCustomCallback(parent, Name + "_" + name, dlg);

        protected virtual void RegisterCustomCallback(WebWindow parent, string name, WebWindow.EventHandlerDelegate1 dlg)
        {
            var jsHandle = parent.RegisterCallback(Id + "_" + name, dlg);
            // Kept so that Detach can unregister it.
            _callbacks.Add(jsHandle);
        }

        protected override WebElement AttachElement(WebWindow parent) 
            => parent.DxElement("#" + Id + "_" + Name, DxClass);
    }
}
