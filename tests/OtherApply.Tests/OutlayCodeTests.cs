/*
 * Checks the outlay-code handler. Lookup posts a kind in q for year 115 and returns each item's
 * IText from the JSON.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace OtherApply.Tests
{
    public class OutlayCodeTests
    {
        private static string[] Lookup(Site site, string q)
        {
            string json = site.Send(Site.Menu + "AJAXoulOtherApply.ashx", new Dictionary<string, string> { { "q", q }, { "tsbYear", "115" } });
            return JObject.Parse(json)["codOutlayCodeItem"].Select(x => (string)x["IText"]).ToArray();
        }

        [Fact]
        public void ReturnsTheCodesOfThatKindIndentedByLevel()
        {
            var site = new Site();
            // Child codes start with a full-width space.
            Assert.Equal(new[] { "300 設備及投資", "　310 資訊設備", "400 獎補助費", "　410 對國內團體之捐助" }, Lookup(site, "0"));
            Assert.Equal(new[] { "100 人事費", "　110 法定編制人員待遇" }, Lookup(site, "1"));
            // An empty q returns an empty body rather than JSON, so the body is compared raw.
            Assert.Equal("", site.Send(Site.Menu + "AJAXoulOtherApply.ashx", new Dictionary<string, string> { { "q", "" }, { "tsbYear", "115" } }));
        }
    }
}
