/*
 * Drives the login window against fresh test repositories. One test signs in with a right password
 * and then a wrong one, and checks what is left in the program-wide wrapper. The other switches
 * the window to multi-profile mode and checks that a registered profile is both checked and
 * visibly drawn. Both tests change static Program state: the first changes ELOIXWrapper and the
 * second ProfileManager, which it puts back through NgxTests.ResetProfiles in a finally block.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ECMCommander.Configuration;
using ECMCommander.Forms;
using Xunit;

namespace ECMCommander.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Shows a new login window, sets its server URL and starts the login with an event;
        /// messages are pumped until that event is set, then LoginOk is read before the form is
        /// disposed.
        /// </summary>
        private static bool Login(string url, string user, string password)
        {
            using (FormLogin form = new FormLogin())
            {
                form.Show();
                form.IndexServerURL = url;
                AutoResetEvent done = new AutoResetEvent(false);
                form.DoLogin(user, password, null, done);
                TestEnvironment.PumpUntil(() => done.WaitOne(0));
                return form.LoginOk;
            }
        }

        [Fact]
        public void GoodLoginSetsTheWrapperAndWrongPasswordFails()
        {
            string url = TestEnvironment.NewRepositoryUrl();
            // Cleared first, so the NotNull check below can only pass if this login set the
            // wrapper.
            Program.ELOIXWrapper = null;

            Assert.True(Login(url, "Administrator", "geheim"));
            Assert.NotNull(Program.ELOIXWrapper);
            Assert.Equal("Administrator", Program.ELOIXWrapper.ActiveUserName);

            var first = Program.ELOIXWrapper;
            // A failed login must leave the wrapper of the earlier good login in place;
            // Assert.Same checks for the very same instance, not just an equal one.
            Assert.False(Login(url, "Administrator", "falsch"));
            Assert.Same(first, Program.ELOIXWrapper);
        }

        [Fact]
        public void MultipleLoginDrawsTheProfilesToCheck()
        {
            // Replaces the program's profile store with one whose file lies under the test root,
            // holding one ELO profile named Archiv on a new repository.
            Program.ProfileManager = new ConnectionProfileManager { FileName = Path.Combine(TestEnvironment.Root, "config", "profiles.json") };
            Program.ProfileManager.Profiles.Add(new ConnectionProfile { ProfileName = "Archiv", IndexServerURL = TestEnvironment.NewRepositoryUrl(), Type = "ELO" });
            try
            {
                using (FormLogin form = new FormLogin())
                {
                    form.Show();
                    TestEnvironment.Field<CheckEdit>(form, "radioMultiProfile").Checked = true;
                    // Lets the window handle the radio change before the profile list is read.
                    Application.DoEvents();
                    CheckedListBoxControl list = TestEnvironment.Field<CheckedListBoxControl>(form, "chkListProfiles");
                    Assert.Contains(list.CheckedItems.Cast<object>(), p => p.ToString() == "Archiv");
                    // the profile's line is drawn: dark text on the list
                    using (Bitmap shot = new Bitmap(list.Width, list.Height))
                    {
                        list.DrawToBitmap(shot, new Rectangle(Point.Empty, list.Size));
                        // Crops the strip of the first item, 2 pixels in from each edge and 18
                        // pixels high; more than 10 dark pixels there counts as text drawn.
                        using (Bitmap line = shot.Clone(new Rectangle(2, 2, list.Width - 4, 18), shot.PixelFormat))
                            Assert.True(TestEnvironment.DarkPixels(line) > 10);
                    }
                }
            }
            finally
            {
                NgxTests.ResetProfiles();
            }
        }
    }
}
