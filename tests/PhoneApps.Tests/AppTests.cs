/*
 * UI tests that drive the AccountHelper app through text commands and assert on the screen text
 * each command returns. The helpers Count, Between and Profile cut that text down to one list or
 * to the profile panel. The tests check tile navigation, entry saving, totals, persistence across
 * a restart, and the month reset of the totals.
 */
using System;
using System.Text.RegularExpressions;
using AccountHelper.Common;
using AccountHelper.Model;
using PhoneHost;
using Xunit;

namespace PhoneApps.Tests
{
    public class AppTests
    {
        /// <summary>
        /// The text is escaped so it matches literally, and non-overlapping matches are counted, so
        /// Count lets a test catch an entry that is drawn twice.
        /// </summary>
        static int Count(string screen, string text) { return Regex.Matches(screen, Regex.Escape(text)).Count; }

        static string Between(string screen, string from, string to)
        {
            // The last occurrence is used, so the newest copy of a control in the output is the
            // one read.
            int a = screen.LastIndexOf(from, StringComparison.Ordinal);
            int b = screen.IndexOf(to, a, StringComparison.Ordinal);
            // The result includes the from marker but not the to marker. If either marker is
            // missing, an index of -1 makes IndexOf or Substring throw, which fails the test.
            return screen.Substring(a, b - a);
        }

        /// <summary>The profile's four values: name, income, costs, total.</summary>
        static string Profile(string screen) { return Regex.Replace(screen.Substring(screen.LastIndexOf("piProfile", StringComparison.Ordinal)), "\\s+", " "); }

        /// <summary>
        /// Tiles 4 and 5 both open SettingView, tile 1 opens the account panorama on item 3 with
        /// zeroed totals, and tile 2 raises an email compose task.
        /// </summary>
        [Fact]
        public void EachMenuTileDoesWhatItNames()
        {
            var host = TestPhone.Start("AccountHelper");
            Assert.Contains("== NewChargeView", host.Run("tap tilesControl/0"));
            Assert.Contains("== MainView", host.Run("back"));
            Assert.Contains("== ChartView", host.Run("tap tilesControl/3"));
            host.Run("back");
            Assert.Contains("== SettingView", host.Run("tap tilesControl/4"));
            host.Run("back");
            Assert.Contains("== SettingView", host.Run("tap tilesControl/5"));
            host.Run("back");
            var account = host.Run("tap tilesControl/1");
            // The profile is whitespace-collapsed, so the expected text is written as a single
            // line.
            Assert.Contains("Panorama accountPanorama Title=\"AccountHelper\" selected=3", account);
            Assert.Contains("Text=\"DemoUser\" StackPanel TextBlock Text=\"收入\" TextBlock Text=\"0\" StackPanel TextBlock Text=\"支出\" TextBlock Text=\"0\"", Profile(account));
            Assert.Contains("* task EmailComposeTask To=feedback@mail.example", host.Run("tap tilesControl/2"));
        }

        [Fact]
        public void AnEntryStandsOnceInItsListAfterAReturnFromTheChart()
        {
            var host = TestPhone.Start("AccountHelper");
            // After the entry, tile 3 opens the chart and going back must not add the entry to the
            // list a second time.
            TestPhone.Enter(host, "工资", 1, "500");
            host.Run("tap tilesControl/3");
            var screen = host.Run("back");
            Assert.Equal(1, Count(screen, "Text=\"工资\""));
            Assert.Contains("Text=\"工资\"", Between(screen, "ListBox lbxCharges", "PanoramaItem piProfile"));
            Assert.Contains("TextBlock Text=\"收入\" TextBlock Text=\"500\"", Profile(screen));
        }

        [Fact]
        public void SavedEntriesAreCountedListedAndKeptOverARestart()
        {
            var host = TestPhone.Start("AccountHelper");
            host.Run("tap tilesControl/0");
            host.Run("date DatePicker#0 2026-12-03");
            host.Run("type tbChargeTitle 工资");
            host.Run("pick ListPicker#0 1");
            host.Run("type TextBox#2 十二月");
            host.Run("type TextBox#1 500");
            var screen = host.Run("appbar 0");
            // This uses the raw screen, not Profile, so the newline and indentation between title,
            // amount and month-day must match exactly.
            Assert.Contains("TextBlock Text=\"工资\"\n                TextBlock Text=\"500\"\n                TextBlock Text=\"12-03\"", Between(screen, "ListBox lbxCharges", "PanoramaItem piProfile"));
            TestPhone.Enter(host, "午饭", 0, "20.5");

            var page = host.Run("tap tilesControl/0");
            // After saving, the title, type and amount reset, while the note and date keep the
            // last values.
            Assert.Contains("TextBox tbChargeTitle Text=\"\"", page);
            Assert.Contains("ListPicker selected=0", page);
            Assert.Contains("TextBox Text=\"0\"", page);
            Assert.Contains("TextBox Text=\"十二月\"", page);
            Assert.Contains("DatePicker Value=2026-12-03", page);
            Assert.Contains("TextBox Text=\"abc\"", host.Run("type TextBox#1 abc"));
            // An exit code of 0 shows that non-numeric amount text did not end the app.
            Assert.Equal(0, host.ExitCode);
            screen = host.Run("back");
            Assert.Equal(1, Count(screen, "Text=\"午饭\""));
            Assert.Contains("Text=\"午饭\"", Between(screen, "ListBox lbxCosts", "PanoramaItem piCharge"));
            // The cost is shown as negative, and the total is 500 - 20.5 = 479.5.
            var totals = "TextBlock Text=\"500\" StackPanel TextBlock Text=\"支出\" TextBlock Text=\"-20.5\" StackPanel TextBlock Text=\"合计\" TextBlock Text=\"479.5\"";
            Assert.Contains(totals, Profile(screen));
            host.Run("quit");

            // A fresh start must rebuild both lists and the same totals from storage.
            screen = Host.Start("AccountHelper").Output;
            Assert.Contains("Text=\"午饭\"", Between(screen, "ListBox lbxCosts", "PanoramaItem piCharge"));
            Assert.Contains("Text=\"工资\"", Between(screen, "ListBox lbxCharges", "PanoramaItem piProfile"));
            Assert.Contains(totals, Profile(screen));
        }

        [Fact]
        public void AStoredMonthOtherThanThisOneStartsTheTotalsAtZero()
        {
            var host = TestPhone.Start("AccountHelper");
            TestPhone.Enter(host, "工资", 1, "500");
            host.Run("quit");
            var stored = PersistHelper.LoadObjectFromStorage<UserInfo>();
            // The stored month is set to the previous month, so on start the app sees a month
            // other than the current one.
            stored.CurYearMonth = DateHelper.GetYearMonth(DateTime.Now.AddMonths(-1));
            PersistHelper.SaveObjectToStorage(stored);

            var screen = Host.Start("AccountHelper").Output;
            Assert.Contains("Text=\"工资\"", Between(screen, "ListBox lbxCharges", "PanoramaItem piProfile"));
            // The entry stays listed, but the totals start again at 0.
            Assert.Contains("TextBlock Text=\"收入\" TextBlock Text=\"0\"", Profile(screen));
        }
    }
}
