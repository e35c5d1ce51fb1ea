/*
 * Handles an AJAX POST that sets or clears the pass flag on a batch of applications.
 * ProcessRequest requires the session user to have mode "2" on the posted MenuID, deserializes
 * form field Array into tsbApply items and passes them, with the session user name, to setPass.
 * For each item, setPass writes the flag in three places and calls UpdateAccData to rebuild remit
 * data. All of this runs inside one TransactionScope, and setPass returns a success/message JSON
 * object. Session access comes from IRequiresSessionState.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using System.Data.Common;
using System.Configuration;
using ShareTable.DAO;
using approved.Biz;
using ToolsFun;
using tsbApplyT.Biz;
using System.Transactions;
using TALNERIA.Website.Finacial.Tool;

namespace OtherApply.Web.FrmOtherApply_OtherApply
{
    /// <summary>
    /// AJAXsetPass 的摘要描述
    /// </summary>
    public class AJAXsetPass : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // Requires a logged-in session, because the user name is read before the permission
            // check runs.
            string strPassUser = context.Session["default_UserName"].ToString();
            string strCheck = context.Request.Form["Array"];
            if (string.IsNullOrEmpty(strCheck)) strCheck = "";
            //審核限此單元模式 2 的使用者
            using (sysMenuBaseDAO tmpBaseDAO = new sysMenuBaseDAO())
            {
                // Only menu mode "2" may approve. Any other mode gets success false with a
                // message, and no item is touched.
                if (tmpBaseDAO.checkMenu(context.Request.Form["MenuID"], DBConver.ToShort(context.Session["default_UserSysNo"])) != "2")
                {
                    context.Response.Write(JsonConvert.SerializeObject(new ResultClass() { success = false, msg = "您沒有權限進入此單元。" }));
                    return;
                }
            }
            // When Array is empty, no response body is written.
            if (!strCheck.Equals(""))
            {
                // Array is a JSON list such as [{"Year":"112","ApplyNo":"45","IsCheck":"true"}],
                // matching tsbApply's string properties.
                List<tsbApply> list_appPlan = Newtonsoft.Json.JsonConvert.DeserializeObject<List<tsbApply>>(strCheck);
                string ResultString = setPass(list_appPlan, strPassUser);
                context.Response.Write(ResultString);
            }
        }

        public string setPass(List<tsbApply> tmpLS_tsbApply, string tmpPassUser)
        {
            ResultClass result = new ResultClass();
            // ts.Complete is reached only after every item succeeds. An exception in any item
            // leaves the scope uncompleted, so work enlisted in the ambient transaction rolls
            // back, and the exception text is returned as msg.
            using (TransactionScope ts = new TransactionScope())
              {
                try
                {
                    foreach (tsbApply tmpItem in tmpLS_tsbApply)
                    {
                        string tmpFlag = "0";
                        // IsCheck "true" in any letter case gives flag "1"; every other value,
                        // including "false", gives "0".
                        if (tmpItem.IsCheck.ToLower().Equals("true"))
                        {
                            tmpFlag = "1";
                        }
                        new tsbApplyTBase01().Update_tsbPassFlag(StrFun.atoi(tmpItem.Year), StrFun.atoi(tmpItem.ApplyNo), tmpFlag, tmpPassUser);
                        // The decide number is fixed at 1 for the approval record.
                        new approvedBase01().Update_Decide_tsbPassFlag(StrFun.atoi(tmpItem.Year), StrFun.atoi(tmpItem.ApplyNo), 1, tmpFlag, tmpPassUser);
                        new tsbPayDAO().updatePass(StrFun.atoi(tmpItem.Year), StrFun.atoi(tmpItem.ApplyNo), tmpFlag, tmpPassUser);
                        //送會計系統                    
                        UpdateAccData(DBConver.ToInt(tmpItem.Year), StrFun.atoi(tmpItem.ApplyNo), 1
                          , DBConver.ToInt(tmpItem.Year), 1, tmpItem.IsCheck.ToLower().Equals("true"));
                    }

                    ts.Complete();
                    result.success = true;
                    result.msg = "審核修改完成";
                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.msg = ex.Message;
                }
            }
            return JsonConvert.SerializeObject(result);
        }

        private void UpdateAccData(int iTsbYear, int iTsbApplyNo, int iTsbDecideNo, int iTsbPrePayYear, int iTsbPayNo,bool tmpFlag)
        {
           // Remit data is rebuilt only when the SentVisaDataToAccSys app setting is "1";
           // otherwise the method only commits or closes its connection.
           string strTransToAccounting = ConfigurationManager.AppSettings["SentVisaDataToAccSys"].ToString();
            DbConnection cn = null;
            DbCommand SqlCmd = null;
            DbTransaction sTrans = null;
            // LocalCnFlag tells whether this call set up its own connection and transaction. Only
            // then does it commit, roll back and close them here.
            bool LocalCnFlag = MyDBTools.DBSQLTool.CheckConnection(ref SqlCmd, ref sTrans, ref cn);

            try
            {
                if (strTransToAccounting == "1")
                {
                    // Existing remit rows for this year, apply, decide and pay number are deleted
                    // first, then inserted again below.
                    new eFianceTranBase01().deleteRemitData(iTsbPrePayYear, iTsbApplyNo, iTsbDecideNo, iTsbPayNo);
                }

                if (strTransToAccounting == "1")
                {
                    new eFianceTranBase01().insertRemitData(iTsbPrePayYear, iTsbApplyNo, iTsbDecideNo, iTsbPayNo);
                }

                if (LocalCnFlag)
                {
                    sTrans.Commit();
                }
            }
            catch (Exception )
            {
                if (LocalCnFlag)
                {
                    sTrans.Rollback();
                }
                // Rethrows so the catch in setPass reports the message and its transaction scope
                // is never completed.
                throw;
            }
            finally
            {
                if (LocalCnFlag)
                {
                    MyDBTools.DBSQLTool.CloseCn(ref cn, ref SqlCmd, ref sTrans);
                }
            }
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 回應結果類別
        /// </summary>
        public class ResultClass
        {
            public bool success { get; set; }
            public string msg { get; set; }
        }

        /// <summary>
        /// 審核項目
        /// </summary>
        public class tsbApply
        {
            /// <summary>
            /// All three values arrive as JSON strings and are converted for each item inside
            /// setPass.
            /// </summary>
            public string Year { get; set; }
            public string ApplyNo { get; set; }
            public string IsCheck { get; set; }
        }

    }
}
