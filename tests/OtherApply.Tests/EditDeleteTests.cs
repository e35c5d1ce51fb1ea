/*
 * Integration tests for editing, viewing and deleting a saved application. Url opens the page in a
 * given mode and passes the year-and-number key as escaped JSON. Lines reads one table's detail
 * rows as sequence and amount, plus the payee name outside tsbApplyDtl, so the tests can compare
 * all three detail tables after a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace OtherApply.Tests
{
    public class EditDeleteTests
    {
        private static string Url(int applyNo, string status)
        {
            // The Keys value is JSON and must be URL-escaped to pass through the query string
            // intact.
            return Site.Menu + "OtherApply.aspx?MenuID=A0101&formStatus=" + status + "&Keys=" + Uri.EscapeDataString("{\"tsbYear\":115,\"tsbApplyNo\":" + applyNo + "}");
        }

        private static string[] Lines(string table, int applyNo)
        {
            // The tsbApplyDtl query reads no payee column, so its entries stop at the amount.
            string payee = table == "tsbApplyDtl" ? "" : " || ':' || tsbPayeeName";
            // ORDER BY 1 sorts the joined text, which follows the sequence only while sequences
            // stay single-digit.
            return Site.Query("SELECT tsbApplySeq || ':' || tsbMoney" + payee + " FROM " + table + " WHERE tsbYear = 115 AND tsbApplyNo = @p0 ORDER BY 1", applyNo)
                .Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]).ToArray();
        }

        [Fact]
        public void EditLoadsTheLinesWithPayeesAndSavesChangesAndNewLines()
        {
            var site = new Site();
            int no = CreateTests.Create(site, "編輯前");
            site.Get(Url(no, "Edit"));
            Assert.Contains("value=\"編輯前\"", site.Html);
            Assert.Contains("<td>大同文具行</td>", site.Html);

            var change = CreateTests.Line("310", "1200", "大同文具行", "12345678");
            change["txttsbApplySeq"] = "1";
            site.Post("btnModifyApplyDtl", change);
            site.Post("btnAddApplyDtl", CreateTests.Line("410", "300", "王小明", "A123456789"));
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "編輯後" } });
            Assert.Contains("資料更新成功", site.Html);

            Assert.Equal(new[] { "1:1200", "2:300" }, Lines("tsbApplyDtl", no));
            Assert.Equal(new[] { "1:1200:大同文具行", "2:300:王小明" }, Lines("tsbDecideDtl", no));
            Assert.Equal(new[] { "1:1200:大同文具行", "2:300:王小明" }, Lines("tsbPayDtl", no));
            foreach (string table in new[] { "tsbApply", "tsbDecide", "tsbPay" })
                Assert.Equal(1500m, Site.Query("SELECT tsbMoney FROM " + table + " WHERE tsbYear = 115 AND tsbApplyNo = @p0", no).Rows[0][0]);
            Assert.Equal("編輯後", Site.Query("SELECT tsbTrustSubsidyName FROM tsbApply WHERE tsbYear = 115 AND tsbApplyNo = @p0", no).Rows[0][0]);
        }

        [Fact]
        public void EditSavesALineWithoutAPaymentLineBeforeOthersAndDeletesARemovedLine()
        {
            var site = new Site();
            site.Get(CreateTests.CreateUrl);
            foreach (string money in new[] { "100", "200", "300" })
                site.Post("btnAddApplyDtl", CreateTests.Line("310", money, "王小明", "A123456789"));
            site.Post("btnSave", new Dictionary<string, string> { { "FormView1$txttsbTrustSubsidyName", "移除明細" } });
            int no = (int)Site.Query("SELECT tsbApplyNo FROM tsbApply WHERE tsbTrustSubsidyName = '移除明細' ORDER BY tsbApplyNo DESC").Rows[0][0];
            Site.Query("DELETE FROM tsbPayDtl WHERE tsbYear = 115 AND tsbApplyNo = @p0 AND tsbApplySeq = 1", no);

            site.Get(Url(no, "Edit"));
            site.Post("btnDeleteApplyDtl", new Dictionary<string, string> { { "txttsbApplySeq", "2" } });
            site.Post("btnSave");
            Assert.Contains("資料更新成功", site.Html);

            Assert.Equal(new[] { "1:100", "3:300" }, Lines("tsbApplyDtl", no));
            Assert.Equal(new[] { "1:100:王小明", "3:300:王小明" }, Lines("tsbDecideDtl", no));
            Assert.Equal(new[] { "1:100:王小明", "3:300:王小明" }, Lines("tsbPayDtl", no));
        }

        [Fact]
        public void ViewIsReadOnlyAndDeleteRemovesTheRowsOfAllSixTables()
        {
            var site = new Site();
            int no = CreateTests.Create(site, "刪除測試");
            site.Get(Url(no, "Detail"));
            Assert.Contains("<td>大同文具行</td>", site.Html);
            // Detail mode hides the edit area and both the save and delete buttons.
            Assert.DoesNotContain("editDiv", site.Html);
            Assert.DoesNotContain("btnSave", site.Html);
            Assert.DoesNotContain("btnDelete", site.Html);

            // formStatus1=Delete shows the delete button but still no save button.
            site.Get(Url(no, "Detail") + "&formStatus1=Delete");
            Assert.DoesNotContain("btnSave", site.Html);
            site.Post("btnDelete");
            Assert.Contains("刪除成功！", site.Html);
            // Deleting removes the application from all six tables.
            foreach (string table in new[] { "tsbApply", "tsbApplyDtl", "tsbDecide", "tsbDecideDtl", "tsbPay", "tsbPayDtl" })
                Assert.Equal(0, Site.Query("SELECT * FROM " + table + " WHERE tsbYear = 115 AND tsbApplyNo = @p0", no).Rows.Count);
        }
    }
}
