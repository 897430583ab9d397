using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using HomeServerConsole;

namespace RalvedorGrant.Tests
{
    /// <summary>
    /// Runs WinForms work on one STA thread with a message loop, as the console has, and answers
    /// the modal windows that the work opens.
    /// </summary>
    static class Ui
    {
        static readonly Control host;

        static Ui()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Control created = null;
            Thread thread = new Thread(() =>
            {
                created = new Control();
                created.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            host = created;
        }

        public static void Run(Action action)
        {
            Exception error = null;
            host.Invoke((MethodInvoker)delegate
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Hands the next form of type T that shows to answer; call it before what opens the form.
        /// Disposing the timer it returns stops the watch.
        /// </summary>
        public static System.Windows.Forms.Timer WhenShown<T>(Action<T> answer) where T : Form
        {
            // Mono keeps closed dialogs that nobody disposed among the open forms.
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !before.Contains(f));
                if (form == null)
                    return;
                timer.Dispose();
                answer(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Clicks the button with this text on a shown form.
        /// </summary>
        public static void Click(Form form, string text)
        {
            Find<Button>(form, b => b.Text == text).PerformClick();
        }

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                T found = child as T;
                if (found != null && (match == null || match(found)))
                    return found;
                found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static T Named<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// A stand-in console, shown, with the DHCP tab on its leases view.
        /// </summary>
        public static ConsoleForm OpenConsole()
        {
            ConsoleForm console = new ConsoleForm();
            console.Show();
            Application.DoEvents();
            return console;
        }
    }
}
