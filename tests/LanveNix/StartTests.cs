/*
 * Runs the program's entry point on a separate thread and records which windows it opens. An Idle
 * handler closes each window as soon as the message loop idles, so the start finishes without a
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QUAVIRA.Tests.LanveNix
{
    public class StartTests
    {
        [Fact]
        public void StartShowsLoginAndNotMainWindowWhileNotLoggedIn()
        {
            var shown = new List<string>();
            Exception error = null;
            var thread = new Thread(() =>
            {
                // Each time a message loop idles, note the open windows and close them.
                Application.Idle += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        shown.Add(f.GetType().Name);
                        f.Close();
                    }
                };
                // The entry point is found through the assembly that holds Reg. Any exception is
                // stored for the assertion after Join, because an exception on the worker thread
                // would not reach the test.
                try { typeof(global::LanveNix.Reg).Assembly.EntryPoint.Invoke(null, null); }
                catch (Exception ex) { error = ex; }
            });
            // WinForms needs a single-threaded apartment on the thread that runs its message loop.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join gives up after 60 seconds, so a window the Idle handler never closes fails the
            // test instead of hanging it.
            Assert.True(thread.Join(60000), "the start did not end");
            Assert.Null(error);
            Assert.Contains("Reg", shown);
            Assert.DoesNotContain("ExcelToKmlForm", shown);
        }
    }
}
