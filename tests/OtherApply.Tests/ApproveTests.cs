/*
 * Integration tests for batch approval through the AJAXsetPass.ashx handler. SetPass posts a JSON
 * array of year, application number and check flag. State reads the pass flags of the three header
 * tables plus the accRemitData row count, so each test can compare states before and after a
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace OtherApply.Tests
{
    public class ApproveTests
    {
        private static JObject SetPass(Site site, string array)
        {
            // The handler's reply is parsed as JSON, and the tests read its success and msg
            // fields.
            return JObject.Parse(site.Send(Site.Menu + "AJAXsetPass.ashx", new Dictionary<string, string> { { "MenuID", "A0101" }, { "Array", array } }));
        }

        /// <summary>The pass flags of tsbApply, tsbDecide and tsbPay, and the count of remit rows.</summary>
        private static string State(int applyNo)
        {
            // Example: "1,1,1:1" means flag 1 in all three tables and one remit row. Rows[0][0]
            // throws, failing the test, if a header row is absent.
            return string.Join(",", new[] { "tsbApply", "tsbDecide", "tsbPay" }.Select(t => Site.Query("SELECT tsbPassFlag FROM " + t + " WHERE tsbYear = 115 AND tsbApplyNo = @p0", applyNo).Rows[0][0]))
                + ":" + Site.Query("SELECT * FROM accRemitData WHERE tsbPayYear = 115 AND tsbApplyNo = @p0", applyNo).Rows.Count;
        }

        [Fact]
        public void ApprovingSetsTheFlagsAndSendsTheRemitRowsAndUnapprovingTakesThemBack()
        {
            var site = new Site();
            int a = CreateTests.Create(site, "審核一"), b = CreateTests.Create(site, "審核二");
            JObject result = SetPass(site, "[{\"Year\":\"115\",\"ApplyNo\":\"" + a + "\",\"IsCheck\":\"true\"},{\"Year\":\"115\",\"ApplyNo\":\"" + b + "\",\"IsCheck\":\"true\"}]");
            Assert.True((bool)result["success"]);
            Assert.Equal("審核修改完成", (string)result["msg"]);
            Assert.Equal("1,1,1:1", State(a));
            Assert.Equal("1,1,1:1", State(b));

            // Unchecking one item must reset only that application and remove only its remit row.
            SetPass(site, "[{\"Year\":\"115\",\"ApplyNo\":\"" + b + "\",\"IsCheck\":\"false\"}]");
            Assert.Equal("1,1,1:1", State(a));
            Assert.Equal("0,0,0:0", State(b));
            string list = site.Get(ListTests.ListUrl);
            // Whitespace is collapsed so the pattern can span lines, and the tempered (?!</tr>)
            // part keeps the match inside the application's own table row.
            Assert.Matches("title=\"115_" + a + "_1_1_115\">(?:(?!</tr>).)*checked=\"checked\"", Regex.Replace(list, @"\s+", " "));
            Assert.DoesNotMatch("title=\"115_" + b + "_1_1_115\">(?:(?!</tr>).)*checked=\"checked\"", Regex.Replace(list, @"\s+", " "));
        }

        [Fact]
        public void AFailingOrRefusedApprovalChangesNothing()
        {
            var site = new Site();
            int a = CreateTests.Create(site, "審核失敗"), b = CreateTests.Create(site, "會計介面失敗");
            SetPass(site, "[{\"Year\":\"115\",\"ApplyNo\":\"" + a + "\",\"IsCheck\":\"true\"}]");
            // The second item has no IsCheck. The whole request fails, and the first application
            // stays approved.
            JObject result = SetPass(site, "[{\"Year\":\"115\",\"ApplyNo\":\"" + a + "\",\"IsCheck\":\"false\"},{\"Year\":\"115\",\"ApplyNo\":\"1\"}]");
            Assert.False((bool)result["success"]);
            Assert.Equal("1,1,1:1", State(a));

            // A mode 1 user and a user without the menu may not approve.
            foreach (var user in new[] { new Site("clerk", "A01", 2), new Site("guest", "A01", 3) })
            {
                result = SetPass(user, "[{\"Year\":\"115\",\"ApplyNo\":\"" + a + "\",\"IsCheck\":\"false\"}]");
                Assert.False((bool)result["success"]);
                Assert.Equal("您沒有權限進入此單元。", (string)result["msg"]);
                Assert.Equal("1,1,1:1", State(a));
            }

            // The accounting interface table refuses the remit rows: the failure is reported and nothing is approved.
            string before = State(b);
            // NOT VALID leaves existing remit rows unchecked, so only new rows with positive
            // amounts are refused. The finally block drops the constraint even if the request
            // throws.
            Site.Query("ALTER TABLE accRemitData ADD CONSTRAINT refuse_remit CHECK (tsbMoney < 0) NOT VALID");
            try
            {
                result = SetPass(site, "[{\"Year\":\"115\",\"ApplyNo\":\"" + b + "\",\"IsCheck\":\"true\"}]");
            }
            finally
            {
                Site.Query("ALTER TABLE accRemitData DROP CONSTRAINT refuse_remit");
            }
            Assert.False((bool)result["success"]);
            // The full state of the second application, its flags and remit rows, must match the
            // state before the failed approval.
            Assert.Equal(before, State(b));
        }
    }
}
