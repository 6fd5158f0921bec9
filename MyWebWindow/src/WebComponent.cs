/*
 * Renders a reusable HTML fragment whose element ids are scoped to one instance. Text and value
 * assignments are kept in Values keyed by element id and kind; Bootstrap renders the layout with
 * those values applied and every id suffixed with the component Id, wrapped in a div carrying that
 * Id. Once Attached has given it a WebWindow, setters also push to the window and getters read
 * back from it, using the same suffixed ids from MakeTargetId so rendered and addressed ids agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HtmlAgilityPack;
using MyWebWindow.Extensions;

namespace MyWebWindow
{
    public class WebComponent
    {
        internal enum ValueType
        {
            Text,
            Value
        }

        /// <summary>
        /// Last known text or value per element; the only source for Get before attachment, and
        /// what Bootstrap injects.
        /// </summary>
        internal Dictionary<ElementValue, string> Values { get; } = new Dictionary<ElementValue, string>();

        public WebComponent(string layout, string targetId, string parentComponentId = null)
        {
            Id = NewId();
            Layout = layout;
            ParentComponentId = parentComponentId;
            // With a parent component the target is scoped to it: targetId "slot" and parent "abc"
            // give "slot-abc".
            TargetId = string.IsNullOrEmpty(parentComponentId) ? targetId : MakeTargetId(parentComponentId, targetId);
        }

        public string Layout { get; }

        public string ParentComponentId { get; }

        public string TargetId { get; }

        public static string MakeTargetId(string componentHtmlId, string targetId)
        {
            return targetId + "-" + componentHtmlId;
        }

        public static string NewId()
        {
            // Produces 32 lowercase hex digits without hyphens.
            return $"{Guid.NewGuid():N}";
        }

        /// <summary>
        /// Switches Get and Set from cache-only to talking to the window; Bootstrap does not call
        /// it.
        /// </summary>
        internal void Attached(WebWindow parent)
        {
            Parent = parent;
        }

        public bool IsAttached => Parent != null;

        public string Id { get; }

        public WebWindow Parent { get; private set; }

        public string Bootstrap(WebWindow window)
        {
            var doc = new HtmlDocument();
            doc.LoadHtml(Layout);
            // ReSharper disable once AssignNullToNotNullAttribute
            var m = Values.GroupBy(d => d.Key.Id).ToDictionary(d => d.Key, d => d.Select(s => new { s.Key, s.Value }));
            foreach (var element in doc.DocumentNode.Descendants())
            {
                var id = element.Attributes.FirstOrDefault(f => f.Name == "id");
                if (id != null)
                {
                    if (m.TryGetValue(id.Value, out var v))
                    {
                        foreach (var z in v)
                        {
                            switch (z.Key.ValueType)
                            {
                                case ValueType.Text:
                                    // Text goes through HtmlEncode before it is placed as
                                    // inner HTML.
                                    element.InnerHtml = System.Net.WebUtility.HtmlEncode(z.Value);
                                    break;
                                case ValueType.Value:
                                    element.SetAttributeValue("value", z.Value);
                                    break;
                            }
                        }

                    }
                    // Renamed whether or not values were applied: id "name" in component "abc"
                    // becomes "name-abc", the id that Set and Get address later.
                    id.Value = MakeTargetId(Id, id.Value);
                }
            }

            // Passes the document through the window's UrlFixer before it is serialized.
            doc.FixUrls(window.UrlFixer);
            var html = doc.DocumentNode.OuterHtml;
            return $"<div id='{Id}'>{html}</div>";
        }

        /// <summary>
        /// CallerMemberName makes the calling property's name the element id, so a property Title
        /// reads the element with id "Title".
        /// </summary>
        protected string GetText([CallerMemberName] string targetId = null)
        {
            return Get(new ElementValue(targetId, ValueType.Text));
        }

        protected void SetText(string value, [CallerMemberName] string targetId = null)
        {
            Set(new ElementValue(targetId, ValueType.Text), value);
        }

        protected string GetValue([CallerMemberName] string targetId = null)
        {
            return Get(new ElementValue(targetId, ValueType.Value));
        }

        protected void SetValue(string value, [CallerMemberName] string targetId = null)
        {
            Set(new ElementValue(targetId, ValueType.Value), value);
        }


        private void Set(ElementValue element, string value)
        {
            // Stored before the attachment check so the value survives until Bootstrap renders it.
            Values[element] = value;
            if (!IsAttached)
            {
                return;
            }
            var id = MakeTargetId(Id, element.Id);
            switch (element.ValueType)
            {
                case ValueType.Text:
                    Parent.SetText(id, value);
                    break;
                case ValueType.Value:
                    Parent.SetValue(id, value);
                    break;
                default:
                    throw new NotSupportedException(element.ValueType.ToString());
            }
        }

        private string Get(ElementValue element)
        {
            // Before attachment only the cache answers; an entry never set throws
            // KeyNotFoundException.
            if (!IsAttached)
            {
                return Values[element];
            }
            var id = MakeTargetId(Id, element.Id);
            string value = null;
            switch (element.ValueType)
            {
                case ValueType.Text:
                    value = Parent.GetText(id);
                    break;
                case ValueType.Value:
                    value = Parent.GetValue(id);
                    break;
                default:
                    throw new NotSupportedException(element.ValueType.ToString());
            }
            // The live value read from the window refreshes the cache.
            Values[element] = value;
            return value;
        }

        /// <summary>
        /// Dictionary key pairing an element id with the kind of value; the same id with different
        /// kinds gives separate entries.
        /// </summary>
        internal struct ElementValue : IEquatable<ElementValue>
        {
            public ElementValue(string id, ValueType valueType)
            {
                Id = id;
                ValueType = valueType;
            }

            public string Id { get; }
            public ValueType ValueType { get; }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return obj is ElementValue value && Equals(value);
            }

            public bool Equals(ElementValue other)
            {
                return Id == other.Id && ValueType == other.ValueType;
            }

            public override int GetHashCode()
            {
                // Combines both hashes by XOR; a null Id throws here, so every key needs a
                // non-null id.
                return Id.GetHashCode() ^ ValueType.GetHashCode();
            }
        }
    }
}
