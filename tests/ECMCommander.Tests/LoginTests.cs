using System.Threading;
using ECMCommander.Forms;
using Xunit;

namespace ECMCommander.Tests
{
    public class LoginTests
    {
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
            Program.ELOIXWrapper = null;

            Assert.True(Login(url, "Administrator", "geheim"));
            Assert.NotNull(Program.ELOIXWrapper);
            Assert.Equal("Administrator", Program.ELOIXWrapper.ActiveUserName);

            var first = Program.ELOIXWrapper;
            Assert.False(Login(url, "Administrator", "falsch"));
            Assert.Same(first, Program.ELOIXWrapper);
        }
    }
}
