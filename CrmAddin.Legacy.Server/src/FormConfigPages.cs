using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using UCClient;

namespace CrmAddin.Legacy.Server;

// The add-in's configuration pages, one tab each (no tab strip for a single page), with OK and Cancel; on OK each page
// writes its values into Config.
public class FormConfigPages : Form
{
    private readonly OptionalTabControl _tabs = new OptionalTabControl { Dock = DockStyle.Fill };
    private readonly List<Control> _pages = new List<Control>();

    public FormConfigPages()
    {
        var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
        var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        buttons.Controls.AddRange(new Control[] { cancel, ok });
        AcceptButton = ok;
        CancelButton = cancel;
        Controls.Add(_tabs);
        Controls.Add(buttons);
        FormClosing += (s, e) =>
        {
            if (DialogResult != DialogResult.OK) return;
            foreach (var page in _pages)
                page.GetType().InvokeMember("GetValues", BindingFlags.InvokeMethod, null, page, [Config], CultureInfo.CurrentCulture);
        };
    }

    public dbPacket Config { get; } = new dbPacket("Config");

    public void AddPage(Control control, string title)
    {
        var tab = new TabPage(title);
        control.Dock = DockStyle.Fill;
        tab.Controls.Add(control);
        _tabs.TabPages.Add(tab);
        _pages.Add(control);
    }

    public void FinishAddingPages()
    {
        if (_pages.Count > 0)
            ClientSize = new System.Drawing.Size(_pages[0].PreferredSize.Width + 24, _pages[0].PreferredSize.Height + 80);
    }
}
