/*
 * Drives the site over HTTP with one cookie-keeping client. The constructor first signs in through
 * Portal.aspx. Get and Send store the path and response in url and Html. Post rebuilds the form
 * from that Html and posts it next to url, so it needs a Get or Send before it. Query reads the
 * database directly. The assembly attribute makes the tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OtherApply.Tests
{
    /// <summary>
    /// A browser stand-in: signs in through the Portal, opens pages and posts them back with their fields carried over.
    /// </summary>
    public class Site
    {
        /// <summary>
        /// SITE_URL overrides the address. It should end in "/" so relative paths are added beneath
        /// it.
        /// </summary>
        public static readonly string Root = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";
        public const string Menu = "FrmOtherApply_OtherApply/";
        /// <summary>
        /// The cookie container keeps the sign-in cookie for every later request.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// This is the path of the last request, and Post uses its folder as the base for the form
        /// action.
        /// </summary>
        private string url;

        public string Html { get; private set; }

        public Site(string userName = "admin", string unitNo = "A01", int userSysNo = 1)
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Root) };
            Send("Portal.aspx", new Dictionary<string, string> { { "year", "115" }, { "userName", userName }, { "unitNo", unitNo }, { "userSysNo", userSysNo.ToString() } });
        }

        public string Get(string path)
        {
            url = path;
            Html = client.GetStringAsync(path).Result;
            return Html;
        }

        /// <summary>Posts the form as a browser would: enabled inputs, selected options, checked boxes, then the given fields and the button.</summary>
        public string Post(string button, Dictionary<string, string> fields = null)
        {
            var form = new Dictionary<string, string>();
            // Like a browser, Post skips unnamed, disabled, submit and button inputs as well as
            // unchecked boxes. A checked box with no value sends "on", and other inputs with no
            // value send "".
            foreach (Match m in Regex.Matches(Html, @"<input[^>]*>"))
            {
                string name = Attr(m.Value, "name"), type = Attr(m.Value, "type");
                if (name == null || m.Value.Contains("disabled") || type == "submit" || type == "button") continue;
                if (type == "checkbox" && !m.Value.Contains("checked")) continue;
                form[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // The name must be the first attribute. Disabled selects are left out, so a disabled
            // unit list is never posted.
            foreach (Match m in Regex.Matches(Html, @"<select name=""([^""]+)""[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                if (m.Value.Contains("disabled")) continue;
                Match option = Regex.Match(m.Groups[2].Value, @"selected=""selected"" value=""([^""]*)""");
                // With no selected option, the first option's value is used, as a browser would.
                if (!option.Success) option = Regex.Match(m.Groups[2].Value, @"value=""([^""]*)""");
                if (option.Success) form[m.Groups[1].Value] = HttpUtility.HtmlDecode(option.Groups[1].Value);
            }
            foreach (var field in fields ?? new Dictionary<string, string>()) form[field.Key] = field.Value;
            // The button is posted with a value so the server can tell which button was pressed.
            if (button != null) form[button] = "x";
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, @"<form[^>]*action=""([^""]*)""").Groups[1].Value);
            // With url "X/Default.aspx", the folder "X/" goes in front of the action. A url with
            // no "/" gives index -1, so the action is used alone.
            return Send(url.Substring(0, url.LastIndexOf('/') + 1) + action, form);
        }

        public string Send(string path, Dictionary<string, string> form)
        {
            url = path;
            // The body is read whatever the status code.
            Html = client.PostAsync(path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
            return Html;
        }

        private static string Attr(string tag, string name)
        {
            // The leading whitespace stops a match inside a longer attribute name such as
            // classname. Only the first match is used.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        public static DataTable Query(string sql, params object[] values)
        {
            // DB_CONN overrides the connection. Each call opens a new connection, which Fill opens
            // and closes.
            using (var cn = new NpgsqlConnection(Environment.GetEnvironmentVariable("DB_CONN") ?? "Host=127.0.0.1;Port=55432;Database=otherapply;Username=otherapply"))
            using (var cmd = new NpgsqlCommand(sql, cn))
            {
                // Values become parameters p0, p1 and so on, in order.
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("p" + i, values[i]);
                var dt = new DataTable();
                new NpgsqlDataAdapter(cmd).Fill(dt);
                return dt;
            }
        }
    }
}
