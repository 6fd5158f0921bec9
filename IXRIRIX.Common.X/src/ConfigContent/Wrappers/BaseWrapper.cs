/*
 * Holds a content element's id, title, width, visibility and enabled state. Before Attach the
 * state lives in fields and feeds the config that is sent when the element is created; after
 * Attach it lives on the page elements. CreateElement packs the state into a ContentElement
 * through PopulateConfig, which subclasses extend. Attach binds the root, the title and the
 * subclass element by id. Detach drops them, and the properties then fall back to their fields,
 * which Detach does not update from the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Utils;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Misc;

namespace IXRIRIX.Common.X.ConfigContent.Wrappers
{
    public abstract class BaseWrapper : IWrapper
    {
        public bool IsTitleTranslated { get; set; } = true;
        public string Type { get; }

        bool _visible = true;
        bool _enabled = true;
        string _title = string.Empty;

        protected BaseWrapper(string type, XContentWidth width = XContentWidth.Normal)
        {
            Type = type;
            Width = width;
            // A fresh id for each instance; the selectors that Attach uses are built from it.
            Id = HtmlUtils.NewId();
        }

        public Object Tag { get; set; }
        public XContentWidth Width { get; }
        public string Id { get; }

        public virtual ContentElement CreateElement()
        {
            var cfg = new Dictionary<string, object>();
            PopulateConfig(cfg);
            return new ContentElement(Type, cfg);
        }

        protected virtual void PopulateConfig(Dictionary<string, object> cfg)
        {
            cfg["id"] = Id;
            cfg["title"] = Title;
            cfg["invisible"] = !Visible;
            // E.g. XContentWidth.Normal becomes "normal".
            cfg["width"] = Width.ToString().ToLower();
            cfg["disabled"] = !Enabled;
        }

        public virtual void Attach(WebWindow parent)
        {
            RootElement = parent.GetElement("#" + Id);
            TitleElement = parent.GetElement("#" + Id + "_title");
            Element = AttachElement(parent);
        }

        public virtual void Detach(WebWindow parent)
        {
            RootElement = null;
            TitleElement = null;
            Element = null;
        }
        
        public WebElement Element { get; private set; }
        public WebElement TitleElement { get; private set; }
        public WebElement RootElement { get; private set; }
        protected abstract WebElement AttachElement(WebWindow parent);

        public virtual bool Enabled
        {
            // Once attached, the state comes from the root's "dx-state-disabled" class, not from
            // the field.
            get => RootElement.IfNull(
                () => _enabled, 
                e => !e.Classes.Contains("dx-state-disabled"));
            set => RootElement.IfNull(
                () => _enabled = value,
                e =>
                {
                    if (value) e.RemoveClass("dx-state-disabled");
                    else e.AddClass("dx-state-disabled");
                });
        }

        public string Title
        {
            get => TitleElement.IfNull(() => _title, e => e.Text);
            set
            {
                // Translation happens on assignment, so IsTitleTranslated must be set before Title
                // for it to take effect; the getter returns the stored text, which is already
                // translated.
                var v = IsTitleTranslated ? value.Translate() : value;
                TitleElement.IfNull(() => _title = v, e => e.Text = v);
            }
        }

        public bool Visible
        {
            // Once attached, visibility is read and set through the root element with "hidden".
            get => RootElement.IfNull(() => _visible, e => e.IsVisible("hidden"));
            set => RootElement.IfNull(() => _visible = value, e => e.SetVisible(value, "hidden"));
        }
    }
}
