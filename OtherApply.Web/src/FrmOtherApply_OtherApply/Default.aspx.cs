/*
 * Lists the session year's applications page by page for approval, with a search panel and a
 * row-select link. Page_Load resolves the user's menu mode, loads page settings, builds the
 * PageBar from the query string and, on first load, fills the drop-downs and restores or clears
 * saved search values. Button handlers then rewrite SearchValue and reset paging. Page_PreRender
 * finally runs ReLoad and BindShowData, so the grid shows whatever the handlers changed. Mode "2"
 * unlocks the unit filter, the approval button and grid column 7.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using codDepartNameT.Interface.Service;
using Unity;
using MyLibrary;
using ShareTable.DAO;
using tsbApplyT.Interface.Service;
using ToolsFun;
using shareFunction01;
using Core.Model;

namespace OtherApply.Web.FrmOtherApply_OtherApply
{
    public partial class Default : Core.BaseForm.basePage
    {
        /// <summary>
        /// Set by Unity property injection, as marked by [Dependency].
        /// </summary>
        [Dependency]
        public tsbApplyT.Interface.Service.ItsbApplyService _tsbApplyService { get; set; }

        [Dependency]
        public codPlanCodeT.Interface.Service.IcodPlanCodeService _codePlanCodeService { get; set; }

        [Dependency]
        public codDepartNameT.Interface.Service.IcodDepartNameService _codDepartNameService { get; set; }

        /// <summary>
        /// The current page of applications: set by ReLoad and read by BindShowData and
        /// GridView1_RowDataBound.
        /// </summary>
        private IEnumerable<tsbApplyT.Domain.DTOs.tsbApplyDTO> _tsbApply;

        /// <summary>
        /// Loaded only on first load and also saved in ViewState under "codDepartName"; on
        /// postbacks this field stays null.
        /// </summary>
        public  List<codDepartNameT.Domain.DTOs.codDepartNameDTO> _codDepartName;

        /// <summary>
        /// Kept in ViewState so it survives postbacks; returns null when nothing has been saved.
        /// </summary>
        public tsbApplyT.Domain.DTOs.tsbApplyDTO Keys
        {
            get
            {
                return this.ViewState["Keys"] != null ? this.ViewState["Keys"] as tsbApplyT.Domain.DTOs.tsbApplyDTO : null;
            }
            set
            {
                this.ViewState["Keys"] = value;
            }
        }

        /// <summary>
        /// Filled in Page_Load when null; supplies the PageBar's PageSize.
        /// </summary>
        public ViewModels.FrmOtherApply_OtherApply.DefaultPageSettingViewModel PageSetting { get; set; }

        /// <summary>
        /// Runs after Page_Load and after any button handler, so ReLoad sees the SearchValue and
        /// PageBar those steps set.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            ReLoad();
            BindShowData();

            // Mode "2" lets the user pick any unit. Other modes lock the unit list and hide the
            // approval button and the grid's eighth column (index 7).
            if (base.Mod.Equals("2"))
                ddltsbWorkUnitNo.Enabled = true;
            else
            {
                ddltsbWorkUnitNo.Enabled = false;
                btnsetPass.Visible = false;
                GridView1.Columns[7].Visible = false;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            string MenuID = Request.QueryString["MenuID"];
            short SessUSER = DBConver.ToShort(Session["default_UserSysNo"]);
            using (sysMenuBaseDAO tmpBaseDAO = new ShareTable.DAO.sysMenuBaseDAO())
            {
                base.Mod = tmpBaseDAO.checkMenu(MenuID, SessUSER);
            }

            // An empty mode means the user has no access to MenuID, so the alert is shown and
            // Response.End stops the request.
            if (string.IsNullOrWhiteSpace(base.Mod))
            {
                WebMsgFun.Show("您沒有權限進入此單元。");
                Response.End();
            }

            hdfMenuID.Value = MenuID;

            if (PageSetting == null)
            {
                // Settings are looked up by this page's base type name.
                PageSetting = WebPage.GetPageSettingsByModel<ViewModels.FrmOtherApply_OtherApply.DefaultPageSettingViewModel>(this.GetType().BaseType.Name);
            }

            // pageIndex and selectedIndex come from the query string. ItemsCount starts at 0 and
            // is filled by ReLoad.
            base.PageBar = new PageBar() { PageSize = PageSetting.PageSize, PageIndex = QueryString.GetValue("pageIndex", true).GetInt(), ItemsCount = 0, SelectedIndex = QueryString.GetValue("selectedIndex", true).GetInt() };

            if (!IsPostBack)
            {
                BindControlsData();

                // A URL carrying selectedIndex, WIN or pageindex (the last matched in any letter
                // case) puts the saved search values back into the controls.
                if (Request.Url.Query.IndexOf("selectedIndex") > -1 || Request.Url.Query.IndexOf("WIN") > -1 || Request.Url.Query.ToLower().IndexOf("pageindex") > -1)
                {
                    ddltsbPlanCode.DataBind();
                    ddltsbWorkUnitNo.DataBind();
                    SetSearchValue(SearchValue);
                }
                else
                {
                    // Otherwise, saved values are cleared when PageIndex is 0 and restored for any
                    // other page.
                    if (SearchValue != null && SearchValue.Count > 0 && PageBar.PageIndex == 0)
                        SearchValue.Clear();
                    else
                        SetSearchValue(SearchValue);
                }
                _codDepartName = _codDepartNameService.SelectAllData().ToList();

                this.ViewState["codDepartName"] = _codDepartName;
            }
        }

        public void ReLoad(bool isResetIndex = false)
        {
            int iItemCnt = 0;

            // The year filter always comes from the session's default_Year, replacing any year the
            // search held.
            if (SearchValue.ContainsKey("tsbYear"))
                SearchValue["tsbYear"] = Session["default_Year"].ToString();
            else
                SearchValue.Add("tsbYear", Session["default_Year"].ToString());

            // Sorted by tsbApplyWordNum descending; iItemCnt returns the total match count that
            // the pager uses.
            _tsbApply = _tsbApplyService.SelectDataWithSearchByPage2(SearchValue,
                    "tsbApplyWordNum Desc", PageBar.PageIndex, PageBar.PageSize, out iItemCnt);

            PageBar.ItemsCount = iItemCnt;
        }

        public void BindShowData()
        {
            GridView1.DataSource = _tsbApply;
            GridView1.DataBind();

            // Paging state is exposed as attributes on divPagination, e.g. PageIndex 2, PageSize
            // 10, ItemsCount 35.
            divPagination.Attributes.Add("PageIndex", PageBar.PageIndex.ToString());
            divPagination.Attributes.Add("PageSize", PageBar.PageSize.ToString());
            divPagination.Attributes.Add("ItemsCount", PageBar.ItemsCount.ToString());
            divPagination.Attributes.Add("SelectedIndex", PageBar.SelectedIndex.ToString());
        }

        /// <summary>
        /// Builds each row's select link so it keeps the current query string and points at this
        /// row.
        /// </summary>
        protected void GridView1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            GridViewRow gvr = e.Row;
            tsbApplyT.Domain.DTOs.tsbApplyDTO item = e.Row.DataItem as tsbApplyT.Domain.DTOs.tsbApplyDTO;

            // Only data rows are handled, and only when the current page holds at least one item.
            if ((e.Row.RowType == DataControlRowType.DataRow) && (_tsbApply != null && _tsbApply.Count() > 0))
            {
                if ((gvr.RowState & DataControlRowState.Selected) == DataControlRowState.Selected)
                    gvr.SetControlValue("hlkSelect", "V");

                // The decoded raw URL is the base for every row's select link.
                string url = Server.HtmlDecode(Server.UrlDecode(Request.RawUrl));
                string newApp = "";
                HyperLink hlkSelect = gvr.FindControl("hlkSelect") as HyperLink;

                if (hlkSelect != null)
                {
                    System.Text.RegularExpressions.Regex ReSelectedIndex = new System.Text.RegularExpressions.Regex("selectedIndex=\\d+");

                    // An existing selectedIndex is replaced with this row's index; otherwise one
                    // is appended. For example, "Default.aspx?MenuID=7" becomes
                    // "Default.aspx?MenuID=7&selectedIndex=3" for row 3. Any "&WIN=0" is dropped
                    // in both cases.
                    if (ReSelectedIndex.IsMatch(url))
                    {
                        newApp = ReSelectedIndex.Replace(url.Replace("&WIN=0", ""), "selectedIndex=" + e.Row.RowIndex);
                    }
                    else
                    {
                        string reData = url.Replace("&WIN=0", "");

                        string reRepl = (url.IndexOf("?") > -1 ? "&" : "?");

                        string newQS = string.Format("selectedIndex={0}", gvr.RowIndex);

                        newApp = reData + reRepl + newQS;
                    }

                    if (PageBar.PageIndex == 0)
                    {
                        System.Text.RegularExpressions.Regex RePageIndex = new System.Text.RegularExpressions.Regex("pageIndex=.+?");
                        if (RePageIndex.IsMatch(newApp))
                            newApp = RePageIndex.Replace(newApp, "pageIndex=0");
                    }

                    hlkSelect.NavigateUrl = Server.HtmlEncode(newApp);
                }

                // Marks the row matching PageBar.SelectedIndex with "V".
                if (PageBar.SelectedIndex == gvr.RowIndex)
                    hlkSelect.Text = "V";

                // The tooltip key joins year, apply number, two fixed 1s and the year again; year
                // 112 and apply 45 give "112_45_1_1_112".
                string keyStr = item.tsbYear + "_" + item.tsbApplyNo + "_1_1_" + item.tsbYear;
                MyLibrary.WebControlExt.SetControlToolTip(gvr, keyStr);
            }
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            try
            {
                // Takes the panel values, then forces the unit to the session's default_UnitNo. It
                // clears the pass-flag and month filters both in the controls and in SearchValue,
                // and paging restarts at the first row.
                SearchValue = GetSearchData();
                ddltsbWorkUnitNo.SelectedValue = Session["default_UnitNo"].ToString();
                ddltsbPassFlag.SelectedIndex = 0;
                ddltsbMarkDate.SelectedIndex = 0;
                SearchValue["tsbMarkDate"] = "";
                SearchValue["tsbWorkUnitNo"] = Session["default_UnitNo"].ToString();
                SearchValue["tsbPassFlag"] = "";
                PageBar.PageIndex = 0;
                PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                string exMsg = "資料查詢發生錯誤！" + Environment.NewLine;

                // The inner exception's message is used in place of the outer one when there is
                // one.
                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    exMsg += ex.Message.ToErrorMsg() + Environment.NewLine;
                }
                else
                {
                    exMsg += ex.Message.ToErrorMsg() + Environment.NewLine;
                }

                JavaScriptExt.Alert(exMsg);
            }
        }

        protected void btnSearch2_Click(object sender, EventArgs e)
        {
            try
            {
                // Unlike btnSearch_Click, this keeps every filter exactly as the user set it.
                SearchValue = GetSearchData();
                PageBar.PageIndex = 0;
                PageBar.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                string exMsg = "資料查詢發生錯誤！" + Environment.NewLine;

                if (ex.InnerException != null)
                {
                    ex = ex.InnerException;
                    exMsg += ex.Message.ToErrorMsg() + Environment.NewLine;
                }
                else
                {
                    exMsg += ex.Message.ToErrorMsg() + Environment.NewLine;
                }

                JavaScriptExt.Alert(exMsg);
            }
        }

        public Dictionary<string, string> GetSearchData()
        {
            Dictionary<string, string> dictControlValue = new Dictionary<string, string>();
            Dictionary<string, string> dictControlValue_CleanInput = new Dictionary<string, string>();


            // Collects the panel controls' values; each one passes through fun01.CleanInput before
            // it is stored.
            pnlSearch.GetControlsValue(dictControlValue);

            foreach (KeyValuePair<string, string> item in dictControlValue)
            {
                dictControlValue_CleanInput.Add(item.Key, fun01.CleanInput(item.Value));
            }

            return dictControlValue_CleanInput;
        }

        public void SetSearchValue(Dictionary<string, string> Search)
        {
            if (Search != null)
            {
                foreach (Control control in pnlSearch.Controls)
                {
                    // Drops the first three characters of the ClientID, so "ddltsbPlanCode"
                    // becomes "tsbPlanCode", then takes the first search key that contains it.
                    // With no matching key, the value is null.
                    string ControlName = control.ClientID.Substring(3);

                    KeyValuePair<string, string> value = Search.FirstOrDefault(x => x.Key.Contains(ControlName));
                    if (control is TextBox)
                    {
                        ((TextBox)control).Text = value.Value;
                    }

                    if (control is DropDownList)
                    {
                        ((DropDownList)control).SelectedValue = value.Value;
                    }
                }
            }
        }

        protected void btnSearchClear_Click(object sender, EventArgs e)
        {
            // Resets only these four controls. SearchValue and the other filters keep their values
            // until a search button posts.
            txttsbApplyWordNum.Text = "";
            txttsbTrustSubsidyName.Text = "";
            txttsbWorkUserNo.Text = "";
            ddltsbPlanCode.SelectedValue = "";
        }

        #region 切換色系及下拉選單
        private void BindControlsData()
        {
            ddltsbPlanCode.Items.Clear();
            ddltsbPlanCode.Enabled = true;
            // Only plan codes whose codCodeVer equals the session year are listed.
            int? tmpSelectYear = StrFun.atoi(Session["default_Year"]);
            var codePlanCode = _codePlanCodeService.SelectAllData().Where(x => x.codCodeVer == tmpSelectYear);
            ddltsbPlanCode.Items.Add(new ListItem(".....", ""));
            foreach (var item in codePlanCode)
            {
                item.plnPlanName = "[" + item.plnPlanCode + "] " + item.plnPlanName;
                ListItem li = new ListItem(item.plnPlanName, item.plnPlanCode);
                // Entries whose plnLevelEnd is not 99 get the value "0" and so share one value.
                // Level-2 entries with plnLevelEnd 99 get a leading full-width space.
                if (item.plnLevelEnd == null || item.plnLevelEnd != 99)
                    li.Value = "0";
                else
                    if (item.plnLevel == 2) li.Text = "　" + li.Text;
                ddltsbPlanCode.Items.Add(li);
            }


            ddltsbWorkUnitNo.Items.Clear();
            ddltsbWorkUnitNo.Enabled = true;
            var codDepartName = _codDepartNameService.SelectAllData();
            ddltsbWorkUnitNo.Items.Add(new ListItem("....................", ""));
            foreach (var item in codDepartName)
            {
                // The shown text becomes "[code] name", while the value stays the bare code.
                item.dptName = "[" + item.dptCode + "] " + item.dptName;
                ListItem li = new ListItem(item.dptName, item.dptCode);
                ddltsbWorkUnitNo.Items.Add(li);
            }
            // Preselects the user's own unit from the session.
            ddltsbWorkUnitNo.SelectedValue = Session["default_UnitNo"].ToString();

            ddltsbMarkDate.Items.Clear();
            ddltsbMarkDate.Enabled = true;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("", ".....");
            for (int i = 1; i < 13; i++)
            {
                // Keys are the session year plus 1911 and a two-digit month, shown as "1月" to
                // "12月". Session year 112 gives "2023/01" through "2023/12"; the "" key is the
                // blank choice.
                dict.Add((StrFun.atoi(Session["default_Year"]) + 1911) + "/" + i.ToString().PadLeft(2, '0'), i + "月");
            }
            ddltsbMarkDate.BindListControlByDictData(dict);
        }

        /// <summary>
        /// Binds the named drop-down in pnlSearch to any source by field names, and does nothing if
        /// no such control exists.
        /// </summary>
        public void SetDropDownValue(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            DropDownList dropDownList = pnlSearch.FindControl(objName) as DropDownList;

            if (dropDownList != null)
            {
                dropDownList.DataSource = dataSource;
                dropDownList.DataValueField = value;
                dropDownList.DataTextField = text;
                dropDownList.DataBind();
            }
        }

        public string DepartNameFormat(string tsbWorkUnitNo)
        {
            // Returns the department name, or "" when the code is not found.
            var codDepartName = _codDepartNameService.SelectDataByKeys(tsbWorkUnitNo).FirstOrDefault();
            if (codDepartName == null) return "";

            return codDepartName.dptName;
        }

        protected string FormatPlanCode(string tsbYear, string tsbPlanCode)
        {
            // tsbYear must be numeric because Convert.ToInt32 throws otherwise. The result is
            // "[code] name", or "" when no plan matches.
            codPlanCodeT.Domain.DTOs.codPlanCodeDTO codePlanCode = _codePlanCodeService.SelectDataByKeys(tsbPlanCode, Convert.ToInt32(tsbYear)).FirstOrDefault();
            if (codePlanCode == null) return "";
            return "[" + codePlanCode.plnPlanCode + "] " + codePlanCode.plnPlanName;
        }
        #endregion
    }
}
