/*
 * Conversion helpers that fall back to 0 for text that is not an integer, and a helper that writes
 * an alert script straight into the response.
 */
using System;
using System.Globalization;
using System.Web;

namespace ToolsFun
{
    public static class StrFun
    {
        /// <summary>
        /// 轉為整數，非數字時為 0
        /// </summary>
        public static int atoi(object value)
        {
            int result;
            // " 1,234 " gives 1234; null, empty, non-numeric or out-of-range input gives 0.
            return int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }

    public static class DBConver
    {
        public static int ToInt(object value)
        {
            return StrFun.atoi(value);
        }

        public static short ToShort(object value)
        {
            // In an unchecked context the cast keeps only the low 16 bits, so 70000 becomes 4464.
            return (short)StrFun.atoi(value);
        }
    }

    public static class WebMsgFun
    {
        /// <summary>
        /// 直接輸出提示訊息
        /// </summary>
        public static void Show(string msg)
        {
            // Writes into the response output at the moment of the call rather than registering
            // the script with the page.
            HttpContext.Current.Response.Write("<script type=\"text/javascript\">alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");
        }
    }
}
