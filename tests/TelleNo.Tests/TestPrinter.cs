using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using StandIn;

namespace TelleNo.Tests
{
    internal static class TestPrinter
    {
        /// <summary>
        /// The printer stand-in, started on the network port TelleNo uses at a random loopback
        /// address of its own, so that other printers on this machine do not matter.
        /// </summary>
        public static PrinterStandIn Start(string model = "Edge+", int pid = 0x1051, string firmware = "PLUS-2-22-1", string serialLink = null)
        {
            var random = new Random();
            var printer = new PrinterStandIn(model, pid, firmware, networkPort: 9100, serialLink: serialLink)
            {
                Address = new IPAddress(new byte[] { 127, (byte)random.Next(1, 255), (byte)random.Next(1, 255), (byte)random.Next(2, 255) }),
                Log = null
            };
            printer.Start();
            return printer;
        }
    }

    /// <summary>
    /// Works a window as its user does, on the test thread (under Mono a window made on another
    /// thread breaks the marshalling of later windows).
    /// </summary>
    internal static class TestWindow
    {
        public static T Control<T>(Form window, string name) where T : Control
        {
            return (T)window.Controls.Find(name, true)[0];
        }

        /// <summary>Clicks a button and waits (pumping messages) until its handler has done.</summary>
        public static void Click(Form window, string button, Func<bool> done = null)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control<Button>(window, button), new object[] { EventArgs.Empty });
            for (DateTime end = DateTime.Now.AddSeconds(10); done != null && !done() && DateTime.Now < end; Thread.Sleep(20))
            {
                Application.DoEvents();
            }
        }

        /// <summary>Answers the next file dialog with a path, as a user typing it and pressing Save.</summary>
        public static void AnswerFileDialog(string path)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Dispose();
                Descendants(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
        }

        private static IEnumerable<Control> Descendants(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => Descendants(c).Concat(new[] { c }));
        }

        /// <summary>Runs a job, closing each message box it stops at; returns their captions.</summary>
        public static List<string> MessageBoxes(Action job)
        {
            var shown = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 500 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.GetType().Name == "MessageBoxForm");
                if (box == null) return;
                shown.Add(box.Text);
                box.Close();
            };
            timer.Start();
            try { job(); }
            finally { timer.Dispose(); }
            return shown;
        }
    }
}
