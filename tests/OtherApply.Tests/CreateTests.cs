/*
 * Integration tests for creating an application on OtherApply.aspx. Line builds the form fields of
 * one detail line, and Create drives a full create through a Site session, so other tests can
 * start from a saved application. The tests post lines and saves, read the rendered HTML, and
 * query the database to check what was written to the header, decision and payment tables and
 * their details.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace OtherApply.Tests
{
    public class CreateTests
    {
        public const string CreateUrl = Site.Menu + "OtherApply.aspx?MenuID=A0101&formStatus=Create";

        /// <summary>The line area's fields: plan 1001, source 1, account kind 1, the given outlay code and amount, a typed payee.</summary>
        public static Dictionary<string, string> Line(string outlay, string money, string payeeName = "", string payeeNo = "", string plan = "1001")
        {
            // Plan 1001 is the default; the refusal test passes 2001 to get the no-budget message.
            return new Dictionary<string, string>
            {
                { "ddltsbPlanCode", plan }, { "ddlcodBgtOrigin", "1" }, { "ddlcodAccKindName", "1" }, { "ddlcodDepartName", "A01" }, { "ddlcodBiz", "01" },
                { "ddloulOutlayCode", outlay }, { "txttsbMoney", money }, { "txtEtsbPayeeName", payeeName }, { "txtEtsbPayeeNo", payeeNo }, { "txtEtsbPayeeKind", "1" }
            };
        }

        /// <summary>Creates an application with one typed-payee line of the given amount on outlay 310 and returns its number.</summary>
        public static int Create(Site site, string memo, string money = "1000")
        {
            // The form must be loaded first so that the later posts go to a page in create mode.
            site.Get(CreateUrl);
            site.Post("btnAddApplyDtl", Line("310", money, "大同文具行", "12345678"));
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", memo } });
            Assert.Contains("資料更新成功", site.Html);
            // Rows are ordered newest first, so a repeated memo still returns the application just
            // created.
            return (int)Site.Query("SELECT tsbApplyNo FROM tsbApply WHERE tsbTrustSubsidyName = @p0 ORDER BY tsbApplyNo DESC", memo).Rows[0][0];
        }

        [Fact]
        public void SavesTheApplicationWithItsLinesAndPayeesInAllSixTables()
        {
            var site = new Site();
            site.Get(CreateUrl);
            // The first line has a typed payee; the second gets its payee through the
            // txtPayeeReturnData JSON instead of the typed fields.
            site.Post("btnAddApplyDtl", Line("310", "1500", "王小明", "A123456789"));
            var picked = Line("410", "2500");
            picked["txtPayeeReturnData"] = "[{\"No\":\"87654321\",\"Name\":\"光明資訊公司\",\"PayeeKind\":\"1\"}]";
            site.Post("btnAddApplyDtl", picked);
            // The header total shown is the sum of the lines: 1,500 + 2,500 = 4,000.
            Assert.Contains("value=\"4,000\" name=\"FormView1$txttsbMoney\"", site.Html);
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "新增測試" } });
            Assert.Contains("資料更新成功", site.Html);

            var apply = Site.Query("SELECT tsbYear, tsbApplyNo, tsbMoney, tsbWorkUnitNo FROM tsbApply WHERE tsbTrustSubsidyName = '新增測試' ORDER BY tsbApplyNo DESC").Rows[0];
            Assert.Equal(4000m, apply["tsbMoney"]);
            Assert.Equal("A01", apply["tsbWorkUnitNo"]);
            int no = (int)apply["tsbApplyNo"];
            // Each application gets one decision header and one payment header.
            foreach (string table in new[] { "tsbDecide", "tsbPay" })
                Assert.Equal(1, Site.Query("SELECT * FROM " + table + " WHERE tsbYear = 115 AND tsbApplyNo = @p0", no).Rows.Count);
            // Line sequences start at 1 and follow the order in which the lines were added.
            Assert.Equal(new[] { "1:310:1500", "2:410:2500" }, Site.Query("SELECT tsbApplySeq || ':' || tsbOutlayCode || ':' || tsbMoney FROM tsbApplyDtl WHERE tsbYear = 115 AND tsbApplyNo = @p0 ORDER BY 1", no)
                .Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
            // Both detail tables carry each line's payee, whether it was typed or picked.
            foreach (string table in new[] { "tsbDecideDtl", "tsbPayDtl" })
                Assert.Equal(new[] { "1:A123456789:王小明", "2:87654321:光明資訊公司" }, Site.Query("SELECT tsbApplySeq || ':' || tsbPayeeNo || ':' || tsbPayeeName FROM " + table + " WHERE tsbYear = 115 AND tsbApplyNo = @p0 ORDER BY 1", no)
                    .Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
        }
    

        private static int Count()
        {
            // Counts every header row, so the refusal test can check that nothing was added.
            return System.Convert.ToInt32(Site.Query("SELECT COUNT(*) FROM tsbApply").Rows[0][0]);
        }

        [Fact]
        public void RefusesLinesAndSavesThatBreakTheRulesAndWritesNothing()
        {
            var site = new Site();
            int before = Count();
            site.Get(CreateUrl);
            // A save with no lines is refused before anything is written.
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "無明細" } });
            Assert.Contains("請至少登打一筆明細資料才可儲存！", site.Html);
            site.Post("btnAddApplyDtl", Line("310", ""));
            Assert.Contains("請輸入金額！", site.Html);
            // Plan 2001 has no budget row, so the line is refused.
            site.Post("btnAddApplyDtl", Line("310", "100", "王小明", "A123456789", "2001"));
            Assert.Contains("預算檔無此筆資料，請檢查", site.Html);
            // 60,000 on outlay 410 goes past its 50,000 budget, and the overrun is reported only
            // when saving.
            site.Post("btnAddApplyDtl", Line("410", "60000", "王小明", "A123456789"));
            // An empty memo is refused before the budget check runs.
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "" } });
            Assert.Contains("請輸入用途說明！", site.Html);
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "超支" } });
            Assert.Contains("計畫1001 用途別410 預算數50,000，已會簽", site.Html);
            Assert.Contains("檢查結果：已超支！", site.Html);

            // Two windows get the same word number: the second save is refused.
            var other = new Site();
            // The second session opens its form before the first session saves.
            other.Get(CreateUrl);
            other.Post("btnAddApplyDtl", Line("310", "100", "王小明", "A123456789"));
            // Adding lines writes nothing to the database.
            Assert.Equal(before, Count());
            int first = Create(site, "編號重複一");
            other.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "編號重複二" } });
            Assert.Contains("會簽編號重複", other.Html);
            Assert.Equal(before + 1, Count());
            // The refused save left no detail rows under the next application number.
            Assert.Equal(0, Site.Query("SELECT * FROM tsbApplyDtl WHERE tsbApplyNo = @p0", first + 1).Rows.Count);
        }

        [Fact]
        public void ModifiesClearsAndDeletesLinesBeforeSaving()
        {
            var site = new Site();
            site.Get(CreateUrl);
            site.Post("btnAddApplyDtl", Line("310", "100", "王小明", "A123456789"));
            site.Post("btnAddApplyDtl", Line("410", "200", "大同文具行", "12345678"));
            var change = Line("410", "700", "光明資訊公司", "87654321");
            change["txttsbApplySeq"] = "1";
            site.Post("btnModifyApplyDtl", change);
            Assert.Contains("光明資訊公司", site.Html);
            Assert.DoesNotContain("<td>王小明</td>", site.Html);
            // The total after the change is 700 + 200 = 900.
            Assert.Contains("value=\"900\" name=\"FormView1$txttsbMoney\"", site.Html);
            site.Post("btnPayClear");
            // After clearing, the payee name input renders without a value.
            Assert.Contains("name=\"txtEtsbPayeeName\" id=\"txtEtsbPayeeName\" />", site.Html);
            site.Post("btnDeleteApplyDtl", new Dictionary<string, string> { { "txttsbApplySeq", "2" } });
            Assert.DoesNotContain("<td>大同文具行</td>", site.Html);
            Assert.Contains("value=\"700\" name=\"FormView1$txttsbMoney\"", site.Html);
        }
    }
}
