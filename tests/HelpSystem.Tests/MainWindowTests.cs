/*
 * Runs the HSystem entry point on an STA thread and checks that its first window is a
 * HelpSystemForm titled frm, closing it once shown so that Main returns.
 */
using System.Threading;
using System.Windows.Forms;
using HSystem;
using Xunit;

namespace HelpSystem.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void ProgramOpensTheBlankMainWindow()
        {
            string shown = null;
            Thread ui = new Thread(() =>
            {
                Application.Idle += (sender, e) =>
                {
                    // Idle fires once the form is visible; closing it ends Application.Run, so the
                    // thread finishes and Join succeeds within the minute.
                    if (shown == null && Application.OpenForms.Count > 0 && Application.OpenForms[0].Visible)
                    {
                        shown = Application.OpenForms[0].GetType().Name + " " + Application.OpenForms[0].Text;
                        Application.OpenForms[0].Close();
                    }
                };
                typeof(HelpSystemForm).Assembly.EntryPoint.Invoke(null, null);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(60000));
            Assert.Equal("HelpSystemForm frm", shown);
        }
    }
}
