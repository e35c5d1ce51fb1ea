/*
 * Helpers for the current request and page: JSON deserialization, query-string reading, startup
 * alert scripts and string conversions. Methods that use HttpContext.Current only work while a
 * request is being handled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;

namespace MyLibrary.Plugin
{
    public static class JsonConvertExt
    {
        public static T GetDeserializeData<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

namespace MyLibrary
{
    public static class QueryString
    {
        /// <summary>
        /// 讀取網址參數；htmlDecode 為 true 時由 HTML 解碼後的原始查詢字串讀取
        /// </summary>
        public static string GetValue(string key, bool htmlDecode)
        {
            HttpRequest request = HttpContext.Current.Request;
            if (!htmlDecode) return request.QueryString[key];
            // Entities in the raw query are decoded before splitting, so "a=1&amp;b=2" gives "2"
            // for key "b".
            return HttpUtility.ParseQueryString(HttpUtility.HtmlDecode(request.Url.Query))[key];
        }

        public static TValue GetValue<TKey, TValue>(TKey key)
        {
            string value = HttpContext.Current.Request.QueryString[Convert.ToString(key)];
            // A missing key gives default(TValue); text is converted with the current culture and
            // throws if it does not fit.
            return value == null ? default(TValue) : (TValue)Convert.ChangeType(value, typeof(TValue));
        }
    }

    public static class WebPage
    {
        public static T GetPageSettingsByModel<T>(string pageName) where T : new()
        {
            return new T();
        }
    }

    public static class JavaScriptExt
    {
        public static void Alert(string msg)
        {
            // The key comes from the message hash, so one message registered twice in a request
            // shows once; the text is escaped for a single-quoted string.
            RegisterStartupJS("alert" + msg.GetHashCode(), "alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');");
        }

        public static void RegisterStartupJS(string key, string script)
        {
            // Throws InvalidCastException when the handler is not a Page.
            Page page = (Page)HttpContext.Current.Handler;
            page.ClientScript.RegisterStartupScript(page.GetType(), key, script, true);
        }
    }

    public static class StringExt
    {
        public static int GetInt(this string value)
        {
            return ToolsFun.StrFun.atoi(value);
        }

        public static DateTime? GetDateTimeNullable(this string value)
        {
            DateTime result;
            // Invariant culture; null or unparsable text gives null.
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : (DateTime?)null;
        }

        /// <summary>
        /// 錯誤訊息轉為單行
        /// </summary>
        public static string ToErrorMsg(this string value)
        {
            // "a\r\nb" becomes "a b"; null gives "".
            return (value ?? "").Replace("\r", "").Replace("\n", " ");
        }
    }
}
