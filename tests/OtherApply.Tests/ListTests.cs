/*
 * Checks the list page against the database and through its search forms. Rows reads the word
 * numbers the page shows, and Expected reads the same page straight from tsbApply so the two can
 * be compared. Each test drives one Site through Get and Post calls. Every Post rebuilds its form
 * from the Html of the call before it, so the order of calls decides which field values carry
 * over.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace OtherApply.Tests
{
    public class ListTests
    {
        public const string ListUrl = Site.Menu + "Default.aspx?MenuID=A0101";

        /// <summary>The word numbers of the rows that the list shows.</summary>
        public static string[] Rows(string html)
        {
            // Only eight-digit numbers that sit between a closing link tag and the end of their
            // cell count, so "</a> 11500005 </td>" gives "11500005".
            return Regex.Matches(html, @"</a>\s*(\d{8})\s*</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        private static string[] Expected(string where, int offset)
        {
            // Follows the list's paging: newest word number first, ten per page, and the offset is
            // the page index times ten. The where text goes after the year condition, so any
            // non-empty value has to begin with AND.
            return Site.Query("SELECT tsbApplyWordNum FROM tsbApply WHERE tsbYear = 115 " + where + " ORDER BY tsbApplyWordNum DESC LIMIT 10 OFFSET " + offset)
                .Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]).ToArray();
        }

        [Fact]
        public void SearchNarrowsTheListAndPageLinksShowTheNextPage()
        {
            var site = new Site();
            Assert.Equal(Expected("", 0), Rows(site.Get(ListUrl)));
            // Page index 1 matches offset 10, which is the second page.
            Assert.Equal(Expected("", 10), Rows(site.Get(ListUrl + "&pageIndex=1")));
            Assert.Contains("PageIndex=\"1\" PageSize=\"10\"", site.Html);

            // Reloads page one so the search posts a fresh form rather than the second page's
            // fields.
            site.Get(ListUrl);
            site.Post("btnSearch", new Dictionary<string, string> { { "txttsbTrustSubsidyName", "辦公用品" }, { "ddltsbWorkUnitNo", "B02" }, { "ddltsbPassFlag", "1" } });
            Assert.Equal(new[] { "11500005", "11500003", "11500001" }, Rows(site.Html));
            // This post starts from the result page of the first search, so the name is blanked
            // explicitly, while the unit is posted again.
            site.Post("btnSearch2", new Dictionary<string, string> { { "txttsbTrustSubsidyName", "" }, { "ddltsbWorkUnitNo", "B02" }, { "ddltsbMarkDate", "2026/02" } });
            Assert.Equal(new[] { "11500002" }, Rows(site.Html));
            site.Post("btnSearchClear", new Dictionary<string, string> { { "txttsbApplyWordNum", "115" } });
            // The box shows no value attribute, so the clear button empties it even though a value
            // was posted with it.
            Assert.Contains("name=\"txttsbApplyWordNum\" id=\"txttsbApplyWordNum\" />", site.Html);
        }

        [Fact]
        public void AReturnWithSelectedIndexKeepsTheSearchAndMarksTheRow()
        {
            var site = new Site();
            site.Get(ListUrl);
            site.Post("btnSearch2", new Dictionary<string, string> { { "txttsbApplyWordNum", "115000" }, { "ddltsbWorkUnitNo", "A01" }, { "ddltsbPlanCode", "2001" } });
            Assert.Equal(new[] { "11500011", "11500009", "11500007" }, Rows(site.Html));
            // Takes the first link ending in selectedIndex=1 and decodes it, because the href
            // holds entities such as &amp;.
            string select = HttpUtility.HtmlDecode(Regex.Matches(site.Html, @"href=""([^""]*selectedIndex=1)""")[0].Groups[1].Value);
            // Leading slashes are trimmed so the link resolves relative to the client's base
            // address.
            Assert.Equal(new[] { "11500011", "11500009", "11500007" }, Rows(site.Get(select.TrimStart('/'))));
            // Index 1 is the second row, so 11500009 is the row marked with the V link.
            Assert.Matches(@">V</a>\s*11500009", site.Html);
            Assert.Contains("value=\"115000\"", site.Html);
            // With WIN=0 the kept search still applies and gives three rows, while the plain list
            // URL below gives the unfiltered first page.
            Assert.Equal(3, Rows(site.Get(ListUrl + "&WIN=0")).Length);
            Assert.Equal(Expected("", 0), Rows(site.Get(ListUrl)));
        }

        [Fact]
        public void ModeOneUsersSeeTheirOwnUnitAndNoApprovalAndUsersWithoutRightSeeNothing()
        {
            // This user is built with unit B02 and user number 2. The default admin below is the
            // contrast: only the admin is shown chkPass.
            var clerk = new Site("clerk", "B02", 2);
            clerk.Get(ListUrl);
            Assert.DoesNotContain("chkPass", clerk.Html);
            Assert.DoesNotContain("btnsetPass", clerk.Html);
            Assert.Contains("name=\"ddltsbWorkUnitNo\" disabled=\"disabled\"", clerk.Html);
            Assert.Contains("selected=\"selected\" value=\"B02\"", clerk.Html);
            Assert.Contains("chkPass", new Site().Get(ListUrl));

            // With user number 3 the page shows the permission message and no grid at all.
            string html = new Site("guest", "C03", 3).Get(ListUrl);
            Assert.Contains("您沒有權限進入此單元。", html);
            Assert.DoesNotContain("GridView1", html);
        }
    }
}
