/*
 * Serves an AJAX POST that returns outlay codes for a plan year as JSON drop-down items.
 * ProcessRequest reads form field q as the query kind and tsbYear as the year. getoulayJSONString
 * then picks one of four data-layer queries, turns every returned row into an indented,
 * HTML-encoded text/value pair and serializes the list inside a ResultClass. An empty or missing q
 * writes nothing at all.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using codOutlayCodeT.Biz;
using ToolsFun;
using shareFunction01;

namespace OtherApply.Web.FrmOtherApply_OtherApply
{
    /// <summary>
    /// AJAXoulOtherApply 的摘要描述
    /// </summary>
    public class AJAXoulOtherApply : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string strCheck = context.Request.Form["q"];
            int tmpPlanYear = DBConver.ToInt(context.Request.Form["tsbYear"]);
            // A missing q becomes "" so the Equals call below cannot hit a null, and the response
            // body stays empty.
            if (string.IsNullOrEmpty(strCheck)) strCheck = "";
            if (!strCheck.Equals(""))
            {
                string ResultString = getoulayJSONString(strCheck, tmpPlanYear);
                context.Response.Write(ResultString);
            }
        }

        public string getoulayJSONString(string tmpKind, int tmpYear)
        {
            // Kinds "0" to "3" each select a different query. Any other kind leaves dt as this
            // empty table, so the loop is skipped and the JSON carries codOutlayCodeItem as null.
            DataTable dt = new DataTable();
            List<DDLOutlayCodeItem> items = new List<DDLOutlayCodeItem>();
            ResultClass result = new ResultClass();

            //依分類號查詢對應的用途別
            if (tmpKind.Equals("0"))
            {
                dt = new codOutlayCodeTBase01().getOulayDataForKindNot12(tmpYear);
            }
            else if (tmpKind.Equals("1"))
            {
                dt = new codOutlayCodeTBase01().getOulayDataForKind1(tmpYear);
            }
            else if (tmpKind.Equals("2"))
            {
                dt = new codOutlayCodeTBase01().getOulayDataForKind2(tmpYear);
            }
            else if (tmpKind.Equals("3"))
            {
                dt = new codOutlayCodeTBase01().getOulayDataForKindNotALL(tmpYear);
            }

            // success and msg are not assigned in this method, so the serialized result has
            // success false and msg null even when rows exist.
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Uses HttpContext.Current, so this method only works while an HTTP request is
                    // being served.
                    HttpServerUtility HS = HttpContext.Current.Server;
                    string ocode = HS.HtmlEncode(dr["oulOutlayCode"].ToString());
                    // Code and name are HTML-encoded separately and joined with a space; code 21
                    // and name Fees give "21 Fees".
                    string ocname = ocode + " " + HS.HtmlEncode(dr["oulOutlayName"].ToString());

                    string ocLevelEnd = HS.HtmlEncode(dr["oulLevelEnd"].ToString());

                    DDLOutlayCodeItem Onelist = new DDLOutlayCodeItem();
                    // Indents by level with full-width spaces: level 2 gets one, 3 gets two, 4
                    // gets three, and any other level gets none. Code 21 at level 3 reads as two
                    // full-width spaces followed by "21 Fees".
                    switch (HS.HtmlEncode(dr["oulLevel"].ToString()))
                    {
                        case "2":
                            ocname = "　" + ocname;
                            break;
                        case "3":
                            ocname = "　　" + ocname;
                            break;
                        case "4":
                            ocname = "　　　" + ocname;
                            break;
                    }

                    Onelist.IText = ocname;
                    Onelist.IValue = ocode;
                    // ILevel carries oulLevelEnd, not the oulLevel used for indenting above.
                    Onelist.ILevel = ocLevelEnd;
                    items.Add(Onelist);
                }
                result.codOutlayCodeItem = items;
            }
            return JsonConvert.SerializeObject(result);
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }

        /// <summary>
        /// 用途別代碼項目物件
        /// </summary>
        public class DDLOutlayCodeItem
        {
            /// <summary>
            /// One drop-down entry: IText is the indented display text, IValue the bare code and
            /// ILevel the row's oulLevelEnd value.
            /// </summary>
            public string IText { get; set; }
            public string IValue { get; set; }
            public string ILevel { get; set; }
        }

        /// <summary>
        /// 回應結果類別
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
            public List<DDLOutlayCodeItem> codOutlayCodeItem { get; set; }

        }
    }
}
