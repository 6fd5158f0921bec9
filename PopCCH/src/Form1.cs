using System;
using System.Windows.Forms;

namespace PopCCH
{
    // Started without an argument: pops the record typed as "<type>:<id>" (0/1 contact, 2 employee).
    public class Form1 : Form
    {
        private readonly TextBox _id = new TextBox { Dock = DockStyle.Top, Text = "0:" };

        public Form1()
        {
            Text = "PopCCH";
            ClientSize = new System.Drawing.Size(260, 60);
            var pop = new Button { Dock = DockStyle.Bottom, Text = "Open in CCH" };
            pop.Click += (s, e) => Pop.CCH(_id.Text);
            AcceptButton = pop;
            Controls.Add(pop);
            Controls.Add(_id);
        }
    }
}
