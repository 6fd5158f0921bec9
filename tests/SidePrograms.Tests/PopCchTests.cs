using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Common.Platform;
using MYOB.CSS;
using Xunit;

namespace SidePrograms.Tests
{
    // PopCCH's pop ("<type>:<id>" as its command line gives it) against the CCH client stand-in (stubs/CCH).
    [Collection("App")]
    public class PopCchTests
    {
        private static readonly MethodInfo PopCch = typeof(PopCCH.Form1).Assembly.GetType("PopCCH.Pop").GetMethod("CCH", BindingFlags.Static | BindingFlags.NonPublic);

        // Runs the pop on the UI thread; a message box it shows is read and closed.
        private static string Pop(string arg)
        {
            string message = null;
            var pop = UiContext.ExecuteUiNonblockingAsync(() =>
            {
                PopCch.Invoke(null, new object[] { arg });
                return Task.CompletedTask;
            });
            while (!pop.Wait(100))
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "CCH" && f != CssContext.Instance.Host.CentralForm);
                if (box != null)
                {
                    message = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string))
                        .Select(f => (string)f.GetValue(box)).FirstOrDefault(v => v != null && v != "CCH");
                    box.BeginInvoke(new Action(box.Close));
                }
            }
            return message;
        }

        // Types 0 and 1 open a contact, type 2 an employee, in the running client, whose window comes to the front.
        [Fact]
        public void OpensContactsAndEmployeesInTheRunningClient()
        {
            Assert.Null(Pop("0:123"));
            Assert.Equal("CCH - Contact 123", CssContext.Instance.Host.CentralForm.Text);
            Assert.True(CssContext.Instance.Host.CentralForm.Visible);
            Pop("1:124");
            Assert.Equal("CCH - Contact 124", CssContext.Instance.Host.CentralForm.Text);
            Pop("2:7");
            Assert.Equal("CCH - Employee 7", CssContext.Instance.Host.CentralForm.Text);
        }

        // Harmless mistakes: a type or id that is no number, or an unknown type, is refused with the code's message.
        [Fact]
        public void RefusesAMalformedRecord()
        {
            Assert.Equal("Invalid contact type", Pop("x:12"));
            Assert.Equal("Invalid contact id", Pop("0:abc"));
            Assert.Equal("Don't know how to show that contact type", Pop("5:12"));
        }
    }
}
