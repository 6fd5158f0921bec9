/*
 * Hosts a test search page. The page's search callback raises PerformTestSearch with the raw
 * payload, and the handler answers through SetLoading and LoadRecords. LoadRecords turns
 * address-book records into a column list and flat rows, or into a single warning row, and sends
 * both to the page 200 ms later. It keeps the searched value and the records so that a later
 * show_contact callback can map a row id back to a record id and raise PerformTestAction. Phrase
 * translation requests from the page are answered directly.
 */
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Views
{
    public class TestSearchWindow : WebWindow
    {
        private string _recordsTel;
        private AddressBookRecordViewModel[] _records;
        private const int Width = 500;
        private const int Height = 434;

        /// <summary>
        /// Used as the image of the warning row shown for failed or empty searches.
        /// </summary>
        [Brandable("GeneralWarningImage", Modifier = BrandingModifiers.None)]
        private RawImage WarningImage { get; set; }

        protected override void OnLoaded(JavaScriptEventEventArgs e)
        {
            base.OnLoaded(e);
            NativeWebWindow.CenterScreen();
        }

        public TestSearchWindow() : base(new MyWebWindow.Native.NativeWindowConfiguration
        {
            Minimizable = false,
            Maximizable = false,
            Frameless = false,
            Resizable = true,
            Title = "Test search".Translate(),
            Size = new System.Drawing.Size(Width, Height).ScalingAware(),
            ControlBox = true,
            CloseOnEscape = true,
            ShowInTaskbar = false,
            ShowIcon = false,
        })
        {
            // Branding is applied before the HTML is loaded from resources.
            this.ApplyBranding();
            LoadHtmlFromResource("TestSearch.TestSearch.html");
        }

        /// <summary>
        /// The default of false means calling this with no argument clears the loading state.
        /// </summary>
        public void SetLoading(bool loading = false)
        {
            this.SendFromCSharp("set_loading", loading);
        }

        public event EventHandler<TestSearchActionEventArgs> PerformTestSearch;

        public event EventHandler<TestSearchActionEventArgs> PerformTestAction;

        public void LoadRecords(string tel, AddressBookRecordViewModel[] records, Exception exception = null)
        {
            _recordsTel = tel;
            _records = records;
            var columns = new List<Column>();
            var rows = new List<Row>();
            // An exception and an empty result both produce one warning row with an image column
            // and a text column. The exception is logged, and the text says whether the search
            // failed or simply found nothing.
            if (exception != null || !records.Any())
            {
                if (exception != null)
                {
                    Logger.Exception(exception);
                }
                columns.AddRange(new[]
                {
                    new Column
                    {
                        DataIndex = "warning_image",
                        As = "image"
                    },
                    new Column
                    {
                        DataIndex = "warning_text",
                    }
                });
                rows.AddRange(new[]
                {
                    new Row
                    {
                        // CanShowContact is false, so the warning row offers no contact action.
                        Id = "1",
                        CanShowContact = false,
                        CustomData = new Dictionary<string, object>
                        {
                            {
                                "warning_image",
                                WarningImage.ToDataUri()
                            },
                            {
                                "warning_text",
                                (exception != null ? "Search failed. Please check your configuration and try again." : "No results").Translate()
                            }
                        }
                    }
                });
            }
            else
            {
                // Columns are the union of field names across all records, keyed by HTML id, and
                // the first occurrence decides the title and the image flag. Picture fields get
                // 64px columns and the rest get 200px. For example, record A with Name and Phone
                // plus record B with Name and Photo give three columns: Name, Phone and Photo.
                // Names that map to the same HTML id share one column.
                var dynamicColumns = (from s in records
                    from o in s.Fields
                    select new
                    {
                        id = o.Name.ToHtmlId(),
                        title = o.Name,
                        isImage = o.WellKnownType == FieldWellKnownName.Picture,
                        order = o.Field.Ordinal
                    }
                    into g
                    group g by g.id
                    into s
                    select new Column
                    {
                        DataIndex = s.First().id,
                        As = s.First().isImage ? "image" : null,
                        Title = s.First().title,
                        Width = s.First().isImage ? "64px" : "200px"
                    });
                columns.AddRange(dynamicColumns);
                
                rows.AddRange(records.Select(s =>
                {
                    // A row can show its contact only if some action carries a CrmAddinActionModel
                    // with a record, is not a call action, and has the id ShowRecord or
                    // ShowRecordInEditMode.
                    var hasShowRecordActionInList = s.Actions
                        .ToEnumerableWithNullCheck()
                        .Select(z => new { a = z, payload = z.Payload as CrmAddinActionModel })
                        .Where(w => w.payload?.Record != null).Where(a =>
                            a.payload.SpecialKind != AddinActionKind.CallAction &&
                            (a.payload.ActionId == "ShowRecord" || a.payload.ActionId == "ShowRecordInEditMode"));
                    var row = new Row
                    {
                        Id = s.QuickId.ToString(),
                        CanShowContact = hasShowRecordActionInList.Any(),
                        CustomData = new Dictionary<string, object>()
                    };
                    foreach (var ss in s.Fields)
                    {
                        // Pictures become data URIs and other values become their string form. A
                        // null value, or a picture value that is not a RawImage, becomes an empty
                        // string. Keys use the same HTML id as the column DataIndex, so each cell
                        // lines up with its column.
                        var v = ss.WellKnownType == FieldWellKnownName.Picture
                            ? (ss.EditValue as RawImage)?.ToDataUri()
                            : ss.EditValue?.ToString();
                        row.CustomData[ss.Name.ToHtmlId()] = v ?? string.Empty;
                    }

                    return row;
                }));
            }

            // Image columns are moved to the front, and OrderBy keeps the existing order among the
            // others. The config is sent before the records.
            this.Post(() =>
            {
                this.SendFromCSharp("load_config", new
                {
                    columns = columns.OrderBy(o => o.As != null ? 0 : 1).ToArray()
                });
                this.SendFromCSharp("load_records", rows.ToArray());
            }, TimeSpan.FromMilliseconds(200));
        }

        [Callback("localize_phrases")]
        private void OnLocalizePhrazes(EventData e)
        {
            var phrases = LocalizationUtils.TranslatePhrases(((JArray)e.Payload["phrases"]).Select(s => s.ToString()))
                .ToDictionary(k => k.Key, v => v.Value);
            this.SendFromCSharp("localize_phrases", phrases);
        }

        [Callback("search")]
        private void OnSearch(EventData e)
        {
            // The whole payload is passed as a string and becomes the Tel value of the event.
            PerformTestSearch?.Invoke(this, new TestSearchActionEventArgs(e.Payload.ToSafeString()));
        }

        [Callback("show_contact")]
        private void OnShowContact(EventData e)
        {
            // The id is the QuickId the row was built from. If no records are loaded or none
            // match, RecordId is null, but the action is still raised with the value passed to the
            // last LoadRecords.
            var id = e.Payload.Value<uint>("id");
            var recordId = _records
                ?.FirstOrDefault(f => f.QuickId == id)?
                .RecordModel.RecordId;
            PerformTestAction?.Invoke(this, new TestSearchActionEventArgs(_recordsTel) { RecordId = recordId });
        }

        public class TestSearchActionEventArgs : System.EventArgs
        {
            public TestSearchActionEventArgs(string tel)
            {
                Tel = tel;
            }

            public string RecordId { get; set; }

            public string Tel { get; }
        }

        private class Column
        {
            [JsonProperty("dataIndex")] public string DataIndex { get; set; }

            [JsonProperty("title")] public string Title { get; set; }

            /// <summary>
            /// "image" marks a column whose cells are data URIs; null marks a plain text column.
            /// </summary>
            [JsonProperty("as")] public string As { get; set; }

            [JsonProperty("width")] public string Width { get; set; }
        }

        private class Row
        {
            [JsonProperty("id")]  public string Id { get; set; }

            [JsonProperty("can_show_contact")] 
            public bool CanShowContact { get; set; }

            /// <summary>
            /// Entries are written as top-level properties of the row object next to id and
            /// can_show_contact, for example {"id":"7","can_show_contact":true,"name":"Ann"}.
            /// </summary>
            [JsonExtensionData]
            public Dictionary<string, object> CustomData { get; set; }
        }
    }
}
