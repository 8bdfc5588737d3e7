using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using K_LicenseMaster.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RentRoom.Tests
{
    /// <summary>Drives forms the way a user does and closes the dialogs they open.</summary>
    public static class Ui
    {
        public static T Get<T>(object owner, string field) where T : class =>
            owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.GetValue(owner) as T;

        /// <summary>
        /// Runs action on a UI thread of its own while a timer closes each message box (its text is
        /// returned; a question gets answer) and hands every other modal form to onDialog once.
        /// </summary>
        public static List<string> Run(Action action, Action<Form> onDialog = null, Func<string, DialogResult> answer = null)
        {
            var texts = new List<string>();
            Exception error = null;
            var thread = new System.Threading.Thread(() =>
            {
                try { RunHere(action, onDialog, texts, answer); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return texts;
        }

        private static void RunHere(Action action, Action<Form> onDialog, List<string> texts, Func<string, DialogResult> answer)
        {
            var handed = new HashSet<Form>();
            var timer = new Timer { Interval = 40 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        texts.Add(Get<string>(f, "msgbox_text"));
                        // Questions get the answer asked for; other boxes are closed.
                        Button button = Get<Button[]>(f, "buttons")?.FirstOrDefault(b => b != null && b.Text.Replace("&", "") == (answer ?? (_ => DialogResult.Yes))(texts[texts.Count - 1]).ToString());
                        if (button != null) button.PerformClick(); else f.Close();
                    }
                    else if (f.Modal && f.Visible && onDialog != null && handed.Add(f))
                        f.BeginInvoke(onDialog, f); // later, so that a dialog it opens does not stop this timer
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        public static IEnumerable<Button> AllButtons(Control c) =>
            c.Controls.OfType<Button>().Concat(c.Controls.Cast<Control>().SelectMany(AllButtons));

        /// <summary>The text objects on the pages of a report preview window.</summary>
        public static string[] PreviewTexts(Form preview) =>
            preview.Controls[0].Controls.OfType<PictureBox>().SelectMany(p => ((FastReport.ReportPage)p.Tag).ReportTitle.Objects)
                .OfType<FastReport.TextObject>().Select(t => t.Text).ToArray();

        /// <summary>Types a full path into a Mono file dialog and presses its Save or Open button.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            // The file name box is the second plain combo box, after the file type box.
            dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
            dialog.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        }

        /// <summary>A licence configuration with a registry path of its own, so each test starts clean.</summary>
        public static void FreshLicense(int trialDays = 15)
        {
            LicenseConfig.Configure(new LicenseSettings
            {
                RegistryPath = @"SOFTWARE\RentRoomTests\" + Guid.NewGuid().ToString("N"),
                AppSecret = "TEST-SECRET",
                TrialDays = trialDays,
                ProductDisplayName = "Test"
            });
        }
    }
}
