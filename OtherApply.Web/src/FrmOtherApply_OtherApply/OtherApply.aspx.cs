/*
 * Maintains one "Other" funding application and its detail lines, together with the decision,
 * decision-detail, pay and pay-detail rows that mirror them. The first request checks the menu
 * permission and caches the outlay codes in ViewState. InitAllKeys reads the record key from the
 * query string, and Page_PreRender loads the header into FormView1 and the existing lines into
 * GridView1. Across postbacks the add, modify and delete-line handlers edit two parallel ViewState
 * lists, the DTO list "tsbApplyDtlData" and the grid-row list "ModifyShowViewModel01", which are
 * matched by tsbApplySeq. btnSave_Click and btnDel_Click write or remove every related table
 * inside one TransactionScope, and the scope commits only when Complete is reached.
 */
using Core.BaseForm;
using DB.SystemData.DAT;
using DBModel;
using Unity;
using MyLibrary;
using MyLibrary.Plugin;
using Newtonsoft.Json;
using OtherApply.Biz;
using OtherApply.Web.ViewModels.FrmOtherApply_OtherApply;
using ShareTable.DAO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Transactions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ToolsFun;

using tsbApplyT.Domain.DTOs;
using tsbApplyT.Interface.Service;
using tsbApplyDtlT.Domain.DTOs;
using tsbApplyDtlT.Interface.Service;
using tsbDecideT.Domain.DTOs;
using tsbDecideT.Interface.Service;
using tsbDecideDtlT.Domain.DTOs;
using tsbDecideDtlT.Interface.Service;
using codPlanCodeT.Domain.DTOs;
using codPlanCodeT.Interface.Service;
using codDepartNameT.Domain.DTOs;
using codDepartNameT.Interface.Service;
using codOutlayCodeT.Domain.DTOs;
using codOutlayCodeT.Interface.Service;
using codBgtOriginT.Domain.DTOs;
using codBgtOriginT.Interface.Service;
using codAccKindNameT.Domain.DTOs;
using codAccKindNameT.Interface.Service;
using codBizNameT.Domain.DTOs;
using codBizNameT.Interface.Service;

using System.Web;

namespace OtherApply.Web.FrmOtherApply_OtherApply
{
    /// <summary>
    /// Web Forms page deriving from basePage, which supplies FormStatus. Create, Edit and Detail
    /// modes share the same controls and differ only in which data is loaded, which controls are
    /// enabled and which buttons show.
    /// </summary>
    public class OtherApply : basePage
    {
        /// <summary>
        /// Session year as an integer, parsed in Page_PreInit. It stays 0 when the session value is
        /// missing or not numeric, because the parse error is swallowed there. Most methods below
        /// read Session["default_Year"] directly instead.
        /// </summary>
        public int default_Year = 0;
        /// <summary>
        /// Value of the "formStatus1" query parameter, re-read on every Page_Load because plain
        /// fields do not survive a postback. Outside Edit and Create, the value "Delete" makes
        /// SetControlsVisible show the delete button instead of save.
        /// </summary>
        private string sFormStatus1 = "";

        /// <summary>
        /// Control fields wired to the page markup. The detail-line inputs are read through
        /// editDiv.GetControlsValue and directly by ID, and SetControlsVisible hides editDiv
        /// outside Edit and Create.
        /// </summary>
        protected HtmlForm form1;
        protected FormView FormView1;
        protected HtmlGenericControl editDiv;
        protected DropDownList ddlcodAccKindName;
        protected DropDownList ddlcodBgtOrigin;
        protected DropDownList ddlcodDepartName;
        protected DropDownList ddlcodBiz;
        protected DropDownList ddltsbPlanCode;
        protected DropDownList ddloulOutlayCode;
        protected TextBox txtEtsbPayeeName;
        protected TextBox txtEtsbPayeeNo;
        protected TextBox txtEtsbPayeeKind;
        protected Label lblselectPayeeCount;
        protected TextBox txtPayeeReturnData;
        protected HtmlInputButton btnPayee;
        protected Button btnPayClear;
        protected TextBox txttsbMoney;
        protected TextBox txttsbApplySeq;
        protected Button btnAddApplyDtl;
        protected Button btnModifyApplyDtl;
        protected Button btnDeleteApplyDtl;
        protected GridView GridView1;
        protected Panel divPagination;
        protected Panel Panel1;
        protected Button btnDelete;
        protected Button btnSave;
        protected Button btnClose;

        /// <summary>
        /// Services filled by Unity property injection through the [Dependency] attribute. They
        /// stay null unless the container builds up this page before the handlers run.
        /// </summary>
        [Dependency]
        public ItsbApplyService _tsbApplyService { get; set; }
        [Dependency]
        public ItsbApplyDtlService _tsbApplyDtlService { get; set; }
        [Dependency]
        public ItsbDecideService _tsbDecideService { get; set; }
        [Dependency]
        public ItsbDecideDtlService _tsbDecideDtlService { get; set; }
        [Dependency]
        public IcodPlanCodeService _codePlanCodeService { get; set; }
        [Dependency]
        public IcodDepartNameService _codDepartNameService { get; set; }
        [Dependency]
        public IcodOutlayCodeService _codOutlayCodeService { get; set; }

        [Dependency]
        public IcodBgtOriginService _codBgtOriginService { get; set; }

        [Dependency]
        public IcodAccKindNameService _codAccKindNameService { get; set; }
        [Dependency]
        public IcodBizNameService _IcodBizNameService { get; set; }

        /// <summary>
        /// Request-local working copy of the detail lines. Every handler reloads it from
        /// ViewState["tsbApplyDtlData"] and writes it back after a change, because the field itself
        /// is lost between postbacks.
        /// </summary>
        private List<tsbApplyDtlDTO> _tsbApplyDtl;
        /// <summary>
        /// Outlay code list, also cached in ViewState["outLayCode"] so Render and OutlayFormat can
        /// use it on postbacks without querying again.
        /// </summary>
        private List<codOutlayCodeDTO> _codOutlayCode;
        /// <summary>
        /// Header record that ReLoad loads or creates. FormView1_DataBound reads it, so it must be
        /// assigned before FormView1.DataBind is called.
        /// </summary>
        private tsbApplyDTO _tsbApply;

        /// <summary>
        /// Grid rows, one for each detail line, matched to tsbApplyDtlData by tsbYear and
        /// tsbApplySeq. Besides the line's codes they carry the payee number, name and kind, which
        /// btnSave_Click copies into the decision-detail and pay-detail rows. The list is null
        /// until setShowData or the first added line creates it.
        /// </summary>
        public List<ModifyShowViewModel01> tmpLS_ModifyShowViewModel01
        {
            get { return this.ViewState["ModifyShowViewModel01"] != null ? this.ViewState["ModifyShowViewModel01"] as List<ModifyShowViewModel01> : null; }
            set { this.ViewState["ModifyShowViewModel01"] = value; }
        }

        /// <summary>
        /// Key (tsbYear, tsbApplyNo) of the record on screen. In Create mode it is a blank object,
        /// so tsbYear is 0, and code that builds lines falls back to the session year in that case.
        /// </summary>
        public tsbApplyT.Domain.tsbApply Keys
        {
            get { return this.ViewState["Keys"] != null ? this.ViewState["Keys"] as tsbApplyT.Domain.tsbApply : null; }
            set { this.ViewState["Keys"] = value; }
        }

        /// <summary>
        /// Mode value parsed from the menu's mnuMode string on the first request and kept in
        /// ViewState.
        /// </summary>
        public string Mod
        {
            get { return this.ViewState["Mod"] != null ? this.ViewState["Mod"] as string : null; }
            set { this.ViewState["Mod"] = value; }
        }

        /// <summary>
        /// Separate copy of the key as it was on the first request. The header update and the whole
        /// delete path address the stored rows through it rather than through Keys.
        /// </summary>
        public tsbApplyT.Domain.tsbApply KeysOld
        {
            // 主鍵值
            get { return this.ViewState["KeysOld"] != null ? this.ViewState["KeysOld"] as tsbApplyT.Domain.tsbApply : null; }
            set { this.ViewState["KeysOld"] = value; }
        }

        /// <summary>
        /// Page settings looked up once per page instance and then served from ViewState on
        /// postbacks.
        /// </summary>
        public ModifyPageSettingViewModel PageSetting
        {
            get { return this.ViewState["PageSetting"] != null ? this.ViewState["PageSetting"] as ModifyPageSettingViewModel : null; }
            set { this.ViewState["PageSetting"] = value; }
        }

        /// <summary>
        /// Decision-detail rows that setShowData loads to find each line's payee. The field is not
        /// persisted, so it holds data only during the request that loaded it.
        /// </summary>
        private List<tsbDecideDtlDTO> tmpLS_tsbDecideDtlDTO;
        /// <summary>
        /// Runs before Page_Load, so default_Year is set before any other handler of the request
        /// runs.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e)
        {
            try
            {
                // The empty catch leaves default_Year at 0 when the session entry is missing or
                // not an integer.
                default_Year = int.Parse(Session["default_Year"].ToString());
            }
            catch { }
        }
        /// <summary>
        /// Permission check, mode parsing and outlay caching run on the first request only; key
        /// restoration and the page-setting lookup run on every request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                String mID = Request.QueryString["MenuID"];

                if (mID != null)
                {
                    // An empty PK_MnuNo in the menu record means the user has no access. The user
                    // then gets a message and the response ends before the page is built.
                    SortedList tmpSlist = DB.SystemData.DAT.SysDataDT.GetMenuModeDT(mID);
                    if (String.IsNullOrEmpty(tmpSlist["PK_MnuNo"] + ""))
                    {
                        ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                        Response.End();
                    }
                    else
                    {
                        // mnuMode is a query-string-like list. For "x=1&mod=edit" the split gives
                        // "x=1" and "mod=edit", the first part containing "mod" is chosen, and the
                        // text after '=' ("edit") becomes Mod.
                        String[] strs = tmpSlist["mnuMode"].ToString().Split('&');
                        String tmpStr = strs.Where(x => x.Contains("mod")).ToList<String>()[0];
                        if (tmpStr.Length > 0) Mod = tmpStr.Split('=')[1];

                    }
                }
                else
                {
                    // A request without MenuID is refused the same way as a user without the
                    // permission.
                    ToolsFun.WebMsgFun.Show("您沒有權限進入此單元。");
                    Response.End();
                }
                // Outlay codes for the session year are fetched once, converted to DTOs and cached
                // in ViewState for Render and OutlayFormat on later postbacks.
                DataTable dt_Out = new codOutlayCodeT.Biz.codOutlayCodeTBase01().getOulayDataForKindNot12(DBConver.ToInt(Session["default_Year"]));
                _codOutlayCode = shareFunction01.DataToEntity.ToList<codOutlayCodeDTO>(dt_Out).ToList();
                this.ViewState["outLayCode"] = _codOutlayCode;
            }

            // Runs on every request so Keys and KeysOld are never null when the handlers read
            // them.
            InitAllKeys();
            if (PageSetting == null)
            {
                // At runtime the page is an instance of the class ASP.NET compiles from the
                // markup, which derives from this one, so BaseType.Name is "OtherApply" and
                // selects this page's settings.
                PageSetting = WebPage.GetPageSettingsByModel<ModifyPageSettingViewModel>(GetType().BaseType.Name);
            }


            sFormStatus1 = Request.QueryString["formStatus1"];

        }
        /// <summary>
        /// Registers every cached outlay code as a legal posted value for ddloulOutlayCode, so a
        /// postback carrying any of those codes passes ASP.NET event validation even if that item
        /// was not rendered server-side. RegisterForEventValidation is only accepted during Render,
        /// so this must run before base.Render.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            List<codOutlayCodeDTO> tmpLS = this.ViewState["outLayCode"] as List<codOutlayCodeDTO>;
            foreach (codOutlayCodeDTO x in tmpLS)
            {
                Page.ClientScript.RegisterForEventValidation(ddloulOutlayCode.UniqueID, x.oulOutlayCode);
            }

            base.Render(writer);
        }
        /// <summary>
        /// On the first request this loads the header and lines for the current mode. On every
        /// request it then re-applies which controls are enabled and which buttons are visible.
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Edit and Detail load the stored header, read its lines from the business layer
                // and build the grid rows, with payee data taken from the decision details.
                if (this.FormStatus == PageFormStatus.Edit || this.FormStatus == PageFormStatus.Detail)
                {
                    ActionForEdit();

                    DataTable dt_based = new tsbApplyDtlT.Biz.tsbApplyDtlTBase01().getApplyDtlDataByYearAndNo(Keys.tsbYear, Keys.tsbApplyNo);
                    this._tsbApplyDtl = tsbApplyDtlT.DAT.tsbApplyDtlT02.ToList<tsbApplyDtlDTO>(dt_based).ToList();

                    setShowData(this._tsbApplyDtl);
                    GridView1.DataSource = tmpLS_ModifyShowViewModel01.AsEnumerable();
                    GridView1.DataBind();
                }
                else
                {
                    this.ActionForNew();
                }
                // In Create mode _tsbApplyDtl is still null here, so the first added line creates
                // the list.
                this.ViewState["tsbApplyDtlData"] = this._tsbApplyDtl;
            }
            // FormView fields are editable only while creating or editing; Detail mode shows them
            // read-only.
            SetControlsEnable((FormStatus == PageFormStatus.Edit || FormStatus == PageFormStatus.Create));
            SetControlsVisible((FormStatus == PageFormStatus.Edit || FormStatus == PageFormStatus.Create));

            // These four fields are filled by code (application number, word number, total of the
            // lines and mark date). They are disabled after the general enable above, so they stay
            // read-only in every mode.
            FormView1.SetControlsEnable("txttsbApplyNo", false);
            FormView1.SetControlsEnable("txttsbApplyWordNum", false);
            FormView1.SetControlsEnable("txttsbMoney", false);
            FormView1.SetControlsEnable("txttsbMarkDate", false);
        }

        #region ActionCommand

        /// <summary>
        /// 初始化所有Keys,KeysOld
        /// </summary>
        private void InitAllKeys()
        {
            // Keeps the ViewState values across postbacks and otherwise starts with blank keys, so
            // later code can read Keys.tsbYear without checking for null.
            Keys = (Keys != null) ? Keys : new tsbApplyT.Domain.tsbApply();
            KeysOld = (KeysOld != null) ? KeysOld : new tsbApplyT.Domain.tsbApply();

            if (!IsPostBack)
            {
                // The key arrives as JSON in the "Keys" parameter. It is deserialized twice, so
                // KeysOld is a separate object from Keys.
                string keys = QueryString.GetValue<String, String>("Keys");
                if (!string.IsNullOrEmpty(keys))
                {
                    ///主表主鍵
                    Keys = JsonConvertExt.GetDeserializeData<tsbApplyT.Domain.tsbApply>(keys);
                    KeysOld = JsonConvertExt.GetDeserializeData<tsbApplyT.Domain.tsbApply>(keys);
                }
            }
        }

        /// <summary>
        /// 初始化資料(新增)
        /// </summary>
        public void ActionForNew()
        {
            // Without a key, ReLoad builds a blank header filled from the session.
            ReLoad();
        }
        /// <summary>
        /// 初始化資料(編輯)
        /// </summary>
        public void ActionForEdit()
        {
            // With the key, ReLoad loads the stored header for that year and application number.
            ReLoad(Keys);
        }

        /// <summary>
        /// 重新讀取所需資料
        /// </summary>
        /// <param name="pKeys"></param>
        public void ReLoad(tsbApplyT.Domain.tsbApply pKeys = null)
        {
            // New header: session year, current user as the work user, and today as the mark date.
            if (pKeys == null)
            {
                _tsbApply = new tsbApplyDTO();
                _tsbApply.tsbYear = DBConver.ToInt(Session["default_Year"]);

                //依照登入帳號給予初始值
                _tsbApply.tsbWorkUserNo = Session["default_UserName"].ToString();
                // The word number is the session year string followed by the next number for that
                // year, left-padded with zeros to five digits. For example, next number "37" gives
                // the year followed by "00037".
                _tsbApply.tsbApplyWordNum = Session["default_Year"].ToString() + new tsbApplyT.Biz.tsbApplyTBase01().getWordNum(int.Parse(Session["default_Year"].ToString())).PadLeft(5, '0');

                //給予起始值
                _tsbApply.tsbMarkDate = DateTime.Now.Date;
            }
            else
            {
                // Edit and Detail read the header by year and application number and take the
                // first match.
                _tsbApply = _tsbApplyService.SelectDataByKeys(pKeys.tsbYear, pKeys.tsbApplyNo).FirstOrDefault();
            }

            // FormView needs a list, so the single header is wrapped in a one-item list. DataBind
            // then raises FormView1_DataBound, which fills the dropdowns.
            FormView1.DataSource = new List<tsbApplyDTO>() { _tsbApply };
            FormView1.DataBind();
        }

        /// <summary>
        /// 取得畫面資料(FormView)
        /// </summary>
        /// <param name="dataModel"></param>
        public tsbApplyDTO GetData()
        {
            // Builds a fresh DTO from the posted FormView values. Fields the form does not post
            // keep their defaults, which is why the edit branch of btnSave_Click copies them from
            // the stored header.
            tsbApplyDTO dataModel = new tsbApplyDTO();

            FormView1.GetControlsValue<tsbApplyDTO>(dataModel);

            // The mark date is read from its text box and set separately as a nullable date,
            // overriding whatever the generic copy produced.
            dataModel.tsbMarkDate = FormView1.GetControlValue("txttsbMarkDate").GetDateTimeNullable();
            return dataModel;
        }

        /// <summary>
        /// 可使用的控制項(FormView)
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetControlsEnable(bool isEnable)
        {
            // Enables or disables every FormView control at once. Page_PreRender then disables the
            // four computed fields again.
            FormView1.SetControlsEnable(isEnable);
        }

        /// <summary>
        /// 可視的控制項(Panel1)
        /// </summary>
        /// <param name="isEnable"></param>
        private void SetControlsVisible(bool isEnable)
        {
            // The choice here comes from FormStatus and sFormStatus1 directly; the isEnable
            // argument is not read.
            if (this.FormStatus == PageFormStatus.Edit || this.FormStatus == PageFormStatus.Create)
            {
                Panel1.SetControlVisible("btnSave", true);
                Panel1.SetControlVisible("btnDelete", false);
            }
            else
            {
                // A read-only page opened with formStatus1=Delete offers only the delete button.
                // Any other read-only page offers neither button.
                if (sFormStatus1 == "Delete")
                {
                    Panel1.SetControlVisible("btnDelete", true);
                    Panel1.SetControlVisible("btnSave", false);
                }
                else
                {
                    Panel1.SetControlVisible("btnDelete", false);
                    Panel1.SetControlVisible("btnSave", false);
                }
                // The detail-line entry area is hidden whenever the page is not creating or
                // editing.
                editDiv.Visible = false;
            }
        }

        /// <summary>
        /// Fills the dropdowns, then selects values. A new record gets the session unit as its work
        /// unit; an existing one gets its stored plan code and work unit.
        /// </summary>
        protected void FormView1_DataBound(object sender, EventArgs e)
        {
            if (this._tsbApply != null)
            {
                this.BindControlsData(this._tsbApply);

                // The dropdowns are filled before a value is selected, because a value can only be
                // selected once it is in the item list.
                if (this.FormStatus == PageFormStatus.Create)
                {
                    FormView1.SetControlValue("ddltsbWorkUnitNo", Session["default_UnitNo"].ToString());
                }
                else
                {
                    FormView1.SetControlValue("ddltsbPlanCode", this._tsbApply.tsbPlanCode);
                    FormView1.SetControlValue("ddltsbWorkUnitNo", this._tsbApply.tsbWorkUnitNo);
                }
            }
        }

        #endregion

        #region BindControls

        /// <summary>
        /// Fills every lookup dropdown. It runs from FormView1_DataBound on the first request, and
        /// the items then persist through ViewState.
        /// </summary>
        private void BindControlsData(tsbApplyDTO dataModel)
        {
            // Only plan codes whose code version equals the session year are listed.
            var plancodeList = this._codePlanCodeService.SelectAllData();
            plancodeList = plancodeList.Where(x => x.codCodeVer == DBConver.ToInt(Session["default_Year"]));

            foreach (codPlanCodeDTO x in plancodeList)
            {
                // Display text is the code in brackets followed by the name. For example, code
                // "A1" named "X" shows "[A1] X"; CodeFormat later strips the brackets again.
                x.plnPlanName = "[" + x.plnPlanCode + "] " + x.plnPlanName;

                var tmpLi = new ListItem(x.plnPlanName, x.plnPlanCode);

                // Entries whose plnLevelEnd is not 99 get the value "0", so they don't submit a
                // real plan code. Level-2 entries with 99 get a full-width space in front of their
                // text as an indent.
                if (x.plnLevelEnd != 99)
                    tmpLi.Value = "0";
                else if (x.plnLevel == 2)
                    tmpLi.Text = "　" + tmpLi.Text;

                ddltsbPlanCode.Items.Add(tmpLi);

            }

            // The same department list feeds both the header's work-unit dropdown and the line's
            // budget-department dropdown.
            var depCodeList = this._codDepartNameService.SelectAllData();

            this.SetDropDownValue("ddltsbWorkUnitNo", "dptName", "dptCode", depCodeList);
            this.SetDropDownValue("ddlcodDepartName", "dptName", "dptCode", depCodeList);

            // Budget origins and account kinds are listed in full, without filtering by year.
            var codeBgtOrigin = this._codBgtOriginService.SelectAllData();
            this.SetDropDownValue("ddlcodBgtOrigin", "orgName", "orgCode", codeBgtOrigin);

            var codAccKindName = this._codAccKindNameService.SelectAllData();
            this.SetDropDownValue("ddlcodAccKindName", "accKindName", "accKind", codAccKindName);

            // Business names, like plan codes, are limited to the session year's code version.
            var codBizName = this._IcodBizNameService.SelectAllData().Where(x => x.codCodeVer == DBConver.ToInt(Session["default_Year"]));
            this.SetDropDownValue("ddlcodBiz", "BizName", "BizCode", codBizName);
        }

        /// <summary>
        /// 選擇將資料於下拉式選單中顯示
        /// </summary>
        /// <param name="objName">下拉式選單名稱</param>
        /// <param name="text">資料呈現文字</param>
        /// <param name="value">資料儲存值</param>
        /// <param name="dataSource">資料來源</param>
        public void SetDropDownValue(string objName, string text, string value, IEnumerable<object> dataSource)
        {
            // Looks for the dropdown inside FormView1 first, then in the form. The text and value
            // arguments are property names on the DTOs, such as "dptName" and "dptCode".
            DropDownList obj = FormView1.FindControl(objName) as DropDownList;
            if (obj == null) obj = form1.FindControl(objName) as DropDownList;

            // A name that matches no dropdown is skipped without an error.
            if (obj != null)
            {
                obj.DataSource = dataSource;
                obj.DataValueField = value;
                obj.DataTextField = text;
                obj.DataBind();
            }
        }

        #endregion

        #region ButtonEvent

        /// <summary>
        /// Saves the header and its lines in Create or Edit mode, then checks the word number and
        /// the budget. Everything is written inside one transaction, so a failed check discards the
        /// writes.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            String saveMessage = "";
            // Writes made on connections opened inside this scope commit only if scope.Complete
            // runs. Any return or exception before that rolls them back when the using block ends.
            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    // At least one detail line and a usage description are required before
                    // anything is written.
                    if (GridView1.Rows.Count < 1)
                    {
                        JavaScriptExt.Alert("請至少登打一筆明細資料才可儲存！");
                        return;
                    }
                    if (string.IsNullOrEmpty(((TextBox)FormView1.FindControl("txttsbTrustSubsidyName")).Text))
                    {
                        JavaScriptExt.Alert("請輸入用途說明！");
                        return;
                    }

                    // Posted header values. Create mode overwrites the system fields on it; Edit
                    // mode copies them from the stored header.
                    var tsbApplyTemp = this.GetData();

                    if (this.FormStatus == PageFormStatus.Create)
                    {
                        // New application number from getSystemNo for the session year. The same
                        // number keys the header, the decision, the pay record and every detail
                        // line written below.
                        int tsbApplyNoNumber = new tsbApplyT.Biz.tsbApplyTBase01().getSystemNo(int.Parse(Session["default_Year"].ToString()),ConfigExt.GetConnectionString("SqlDbConnStr"));

                        var tsbApplyModel = new List<tsbApplyDTO>();
    
                        tsbApplyTemp.tsbApplyNo = tsbApplyNoNumber;                    
                        // System fields for a new record: pass flag "0", session year as both year
                        // and budget year, session user and unit as creator and marker, and kind
                        // "Other".
                        tsbApplyTemp.tsbPassFlag = "0";
                        tsbApplyTemp.tsbYear = StrFun.atoi(Session["default_Year"]);
                        tsbApplyTemp.tsbBgtYear = StrFun.atoi(Session["default_Year"]);
                        tsbApplyTemp.tsbMarkUnitNo = Session["default_UnitNo"].ToString();
                        tsbApplyTemp.tsbMarkUserNo = Session["default_UserName"].ToString();
                        tsbApplyTemp.tsbCreateDTime = DateTime.Now;
                        tsbApplyTemp.tsbCreateUser = Session["default_UserName"].ToString();
                        tsbApplyTemp.tsbModifyDTime = DateTime.Now;
                        tsbApplyTemp.tsbModifyUser = Session["default_UserName"].ToString();
                        tsbApplyTemp.IsInterest = "0";
                        tsbApplyTemp.IsTransfer = "0";
                        tsbApplyTemp.tsbKindNum = "Other";

                        tsbApplyModel.Add(tsbApplyTemp);

                        // 新增會簽主檔資料
                        _tsbApplyService.NewData(tsbApplyModel);


                        // Exactly one decision record is created, numbered 1, carrying the
                        // header's total and using the usage description as its memo.
                        tsbDecideDTO tsbDecideModel = new tsbDecideDTO();
                        tsbDecideModel.tsbYear = StrFun.atoi(Session["default_Year"]);
                        tsbDecideModel.tsbApplyNo = tsbApplyNoNumber;
                        tsbDecideModel.tsbDecideNo = 1; //決行次數固定為1
                        tsbDecideModel.tsbDecideDate = DateTime.Now.Date;
                        tsbDecideModel.tsbMarkUnitNo = Session["default_UnitNo"].ToString();
                        tsbDecideModel.tsbMarkUserNo = Session["default_UserName"].ToString();
                        tsbDecideModel.tsbWorkUnitNo = Session["default_UnitNo"].ToString();
                        tsbDecideModel.tsbWorkUserNo = Session["default_UserName"].ToString();
                        tsbDecideModel.tsbMoney = tsbApplyTemp.tsbMoney;
                        tsbDecideModel.tsbMemo = tsbApplyTemp.tsbTrustSubsidyName;
                        tsbDecideModel.tsbCreateDTime = DateTime.Now;
                        tsbDecideModel.tsbCreateUser = Session["default_UserName"].ToString();
                        tsbDecideModel.tsbModifyDTime = DateTime.Now;
                        tsbDecideModel.tsbModifyUser = Session["default_UserName"].ToString();
                        tsbDecideModel.tsbDecideFlag = "0";
                        _tsbDecideService.NewData(tsbDecideModel);


                        // 新增tsbPay
                        tsbPayDAO tbPayDao = new tsbPayDAO();
                        tsbPay tbPayM = new tsbPay();

                        // The pay tables use short year fields, so the years are narrowed here.
                        // The single pay record takes pay number 1 and today's month and day.
                        tbPayM.tsbYear =  (short) tsbApplyTemp.tsbYear;
                        tbPayM.tsbApplyNo = tsbApplyTemp.tsbApplyNo;
                        tbPayM.tsbDecideNo = 1;
                        tbPayM.tsbPayYear = (short)StrFun.atoi(Session["default_Year"]);
                        
                        tbPayM.tsbPayNo = 1;
                        tbPayM.tspPayMonth = (short)DateTime.Now.Month;
                        tbPayM.tspPayDay = (short)DateTime.Now.Day;
                        tbPayM.tsbMarkDate = DateTime.Now.Date;
                        tbPayM.tsbMarkUnitNo = Session["default_UnitNo"].ToString();
                        tbPayM.tsbMarkUserNo = Session["default_UserName"].ToString();
                        tbPayM.tsbWorkUnitNo = Session["default_UnitNo"].ToString();
                        tbPayM.tsbWorkUserNo = Session["default_UserName"].ToString();
                        tbPayM.tsbMoney = tsbApplyTemp.tsbMoney;
                        tbPayM.tsbMemo = tsbApplyTemp.tsbTrustSubsidyName;
                        tbPayM.tsbSubMemo = tsbApplyTemp.tsbTrustSubsidyName;
                        tbPayM.tsbCreateDTime = DateTime.Now;
                        tbPayM.tsbCreateUser = Session["default_UserName"].ToString();
                        tbPayM.tsbModifyDTime = DateTime.Now;
                        tbPayM.tsbModifyUser = Session["default_UserName"].ToString();

                        // Save is called right after Add, so the pay record is written before any
                        // pay-detail rows.
                        tbPayDao.Add(tbPayM);
                        tbPayDao.Save();
                        tbPayDao.Dispose();

                        // Lines collected by the add, modify and delete-line handlers; the grid
                        // check above means the list has at least one entry.
                        this._tsbApplyDtl = (List<tsbApplyDtlDTO>)this.ViewState["tsbApplyDtlData"];

                        if (this._tsbApplyDtl != null)
                        {
                            tsbPayDtlDAO tbPayDtlDao = new tsbPayDtlDAO();
                            List<tsbDecideDtlDTO> tsbDecideDtlModel = new List<tsbDecideDtlDTO>();
                            foreach (tsbApplyDtlDTO tmpDTO in this._tsbApplyDtl)
                            {
                                // The grid row with the same session year and sequence number
                                // supplies the payee and budget fields for this line's decision
                                // detail and pay detail.
                                ModifyShowViewModel01 tmpLS_ModifyShowViewModel = tmpLS_ModifyShowViewModel01.Where(x => x.tsbYear == DBConver.ToInt(Session["default_Year"].ToString()) & x.tsbApplySeq == tmpDTO.tsbApplySeq).FirstOrDefault();

                                // Each line is stamped with the new application number and the
                                // session year, and its secondary amount is cleared.
                                tmpDTO.tsbApplyNo = tsbApplyNoNumber;
                                tmpDTO.tsbYear = StrFun.atoi(Session["default_Year"]);
                                tmpDTO.tsbBgtYear = StrFun.atoi(Session["default_Year"]);
                                tmpDTO.tsbOutlayYear = StrFun.atoi(Session["default_Year"]);
                                tmpDTO.tsbMoney1 = 0m;

                              
                                /**根據會簽寫入撥款明細**/

                                tsbDecideDtlDTO decideDtlModel = new tsbDecideDtlDTO();
                                // Each line's sequence number serves as both the apply and the
                                // decide sequence, under decision number 1.
                                decideDtlModel.tsbYear = tmpDTO.tsbYear;
                                decideDtlModel.tsbApplyNo = tmpDTO.tsbApplyNo;
                                decideDtlModel.tsbApplySeq = tmpDTO.tsbApplySeq;
                                decideDtlModel.tsbDecideNo = 1;
                                decideDtlModel.tsbDecideSeq = tmpDTO.tsbApplySeq;

                                // Budget kind and case kind are fixed at "0"; the total equals the
                                // line amount because the secondary amount is zero.
                                decideDtlModel.tsbBgtKind = "0";
                                decideDtlModel.tsbBgtYear = tmpDTO.tsbYear;
                                decideDtlModel.tsbOutlayYear = tmpDTO.tsbOutlayYear;
                                decideDtlModel.tsbOutlayCode = tmpDTO.tsbOutlayCode;
                                decideDtlModel.tsbMoney = tmpDTO.tsbMoney;
                                decideDtlModel.tsbMoney1 = 0m;
                                decideDtlModel.tsbMoneyTotal = tmpDTO.tsbMoney;
                                decideDtlModel.tsbContractDTime = DateTime.Now.Date;
                                decideDtlModel.tsbCaseKind = "0";
                                decideDtlModel.tsbPlanCode = tmpDTO.tsbPlanCode;

                                decideDtlModel.tsbPayeeNo = tmpLS_ModifyShowViewModel.tsbPayeeNo;
                                decideDtlModel.tsbPayeeName = tmpLS_ModifyShowViewModel.tsbPayeeName;
                                decideDtlModel.tsbPayeeKind = tmpLS_ModifyShowViewModel.tsbPayeeKind;
                                decideDtlModel.tsbBgtSourceCode = tmpLS_ModifyShowViewModel.tsbBgtSourceCode;
                                decideDtlModel.tsbBgtDepCode = tmpLS_ModifyShowViewModel.tsbBgtDepCode;
                                decideDtlModel.tsbAccKind = tmpLS_ModifyShowViewModel.tsbAccKind;
                                tsbDecideDtlModel.Add(decideDtlModel);

                                // 新增tsbPayDtl
                                tsbPayDtl tbPayDtlM = new tsbPayDtl();
                                // One pay-detail row per line under pay number 1, with final kind
                                // "1", today as the final date and the fee and cash columns at
                                // zero.
                                tbPayDtlM.tsbYear = (short)tmpDTO.tsbYear;
                                tbPayDtlM.tsbApplyNo = tmpDTO.tsbApplyNo;
                                tbPayDtlM.tsbApplySeq = tmpDTO.tsbApplySeq;
                                tbPayDtlM.tsbDecideNo = 1;
                                tbPayDtlM.tsbDecideSeq = (short)tmpDTO.tsbApplySeq;
                                tbPayDtlM.tsbPayYear = (short)tmpDTO.tsbYear;
                                tbPayDtlM.tsbPayNo = 1;
                                tbPayDtlM.tsbOutlayYear = (short)tmpDTO.tsbOutlayYear;
                                tbPayDtlM.tsbOutlayCode = tmpDTO.tsbOutlayCode;
                                tbPayDtlM.tsbFinalKind = "1";
                                tbPayDtlM.tsbFinalDate = DateTime.Now.Date;
                                tbPayDtlM.tsbMoney = tmpDTO.tsbMoney;
                                tbPayDtlM.tsbEstimateMoney = 0m;
                                tbPayDtlM.tsbFee = 0m;
                                tbPayDtlM.tsbPreMoney = 0m;
                                tbPayDtlM.tsbCash = 0m;

                                tbPayDtlM.tsbPlanCode = tmpDTO.tsbPlanCode;
                                tbPayDtlM.tsbPayeeNo = tmpLS_ModifyShowViewModel.tsbPayeeNo;
                                tbPayDtlM.tsbPayeeName = tmpLS_ModifyShowViewModel.tsbPayeeName;

                                tbPayDtlM.tsbBgtSourceCode = tmpLS_ModifyShowViewModel.tsbBgtSourceCode;
                                tbPayDtlM.tsbBgtDepCode = tmpLS_ModifyShowViewModel.tsbBgtDepCode;
                                tbPayDtlM.tsbAccKind = tmpLS_ModifyShowViewModel.tsbAccKind;
                            
                                tbPayDtlDao.Add(tbPayDtlM);
                            }

                            // 一次性新增會簽明細檔及決行明細檔
                            _tsbApplyDtlService.NewData(this._tsbApplyDtl);
                            // Lines and decision details are inserted in one call each after the
                            // loop; the pay-detail rows queued in the DAO are saved right after.
                            _tsbDecideDtlService.NewData(tsbDecideDtlModel);

                            tbPayDtlDao.Save();
                            tbPayDtlDao.Dispose();
                        }
                    }

                    else if (this.FormStatus == PageFormStatus.Edit)
                    {
                        // The stored header is read again so that pass status, kind, creator data
                        // and interest and transfer flags keep their stored values rather than
                        // what GetData produced.
                        _tsbApply = _tsbApplyService.SelectDataByKeys(this.Keys.tsbYear, this.Keys.tsbApplyNo).FirstOrDefault();

                        List<tsbApplyDTO> tsbApplyModel = new List<tsbApplyDTO>();

                        tsbApplyTemp.tsbYear = _tsbApply.tsbYear;
                        tsbApplyTemp.tsbTSBYear = _tsbApply.tsbTSBYear;
                        tsbApplyTemp.tsbBgtYear = _tsbApply.tsbBgtYear;
                        tsbApplyTemp.tsbPassFlag = _tsbApply.tsbPassFlag;
                        tsbApplyTemp.tsbPassDTime = _tsbApply.tsbPassDTime;
                        tsbApplyTemp.tsbPassUser = _tsbApply.tsbPassUser;
                        tsbApplyTemp.tsbKindNum = _tsbApply.tsbKindNum;
                        tsbApplyTemp.tsbMarkUnitNo = _tsbApply.tsbMarkUnitNo;
                        tsbApplyTemp.tsbMarkUserNo = _tsbApply.tsbMarkUserNo;
                        tsbApplyTemp.tsbCreateDTime = _tsbApply.tsbCreateDTime;
                        tsbApplyTemp.tsbModifyDTime = DateTime.Now;
                        tsbApplyTemp.tsbModifyUser = Session["default_UserName"].ToString();
                        tsbApplyTemp.IsInterest = _tsbApply.IsInterest;
                        tsbApplyTemp.IsTransfer = _tsbApply.IsTransfer;

                        tsbApplyModel.Add(tsbApplyTemp);
                        // The update is addressed by KeysOld, the key the page was opened with.
                        _tsbApplyService.EditData(tsbApplyModel, this.KeysOld.tsbYear, this.KeysOld.tsbApplyNo);

                        //決行基本檔
                        tsbDecideDTO tsbDecideModel = _tsbDecideService.SelectDataByKeys(tsbApplyTemp.tsbApplyNo, tsbApplyTemp.tsbYear, 1).FirstOrDefault();

                        // The decision record numbered 1 takes the new total, memo, work unit and
                        // work user, and the mark date as its decide date.
                        tsbDecideModel.tsbMoney = tsbApplyTemp.tsbMoney;
                        tsbDecideModel.tsbMemo = tsbApplyTemp.tsbTrustSubsidyName;
                        tsbDecideModel.tsbDecideDate = tsbApplyTemp.tsbMarkDate;
                        tsbDecideModel.tsbWorkUnitNo = tsbApplyTemp.tsbWorkUnitNo;
                        tsbDecideModel.tsbWorkUserNo = tsbApplyTemp.tsbWorkUserNo;
                        tsbDecideModel.tsbModifyDTime = DateTime.Now;
                        tsbDecideModel.tsbModifyUser = Session["default_UserName"].ToString();
                        _tsbDecideService.EditData(tsbDecideModel, tsbApplyTemp.tsbApplyNo, tsbApplyTemp.tsbYear, 1);

                        //付款檔
                        tsbPayDAO tbPayDao = new tsbPayDAO();
                        // The pay record is loaded and changed in place, and the DAO's Save
                        // persists it. Month and day come from the mark date, so an empty mark
                        // date throws here; the catch reports it and nothing commits.
                        tsbPay tbPayM = tbPayDao.getData(tsbApplyTemp.tsbYear, tsbApplyTemp.tsbApplyNo);
                        tbPayM.tsbMoney = tsbApplyTemp.tsbMoney;
                        tbPayM.tsbMemo = tsbApplyTemp.tsbTrustSubsidyName;
                        tbPayM.tsbSubMemo = tsbApplyTemp.tsbTrustSubsidyName;
                        tbPayM.tspPayMonth = (short)tsbApplyTemp.tsbMarkDate.Value.Month;
                        tbPayM.tspPayDay = (short)tsbApplyTemp.tsbMarkDate.Value.Day;
                        tbPayM.tsbWorkUnitNo = Session["default_UnitNo"].ToString();
                        tbPayM.tsbWorkUserNo = Session["default_UserName"].ToString();

                        tbPayM.tsbModifyDTime = DateTime.Now;
                        tbPayM.tsbModifyUser = Session["default_UserName"].ToString();

                        tbPayDao.Save();
                        tbPayDao.Dispose();

                        // Set to 1 when a line has no pay-detail row yet, so the DAO adds a new
                        // row instead of updating one.
                        int Newvalue = 0;

                        this._tsbApplyDtl = (List<tsbApplyDtlDTO>)this.ViewState["tsbApplyDtlData"];

                        tsbPayDtlDAO tbPayDtlDao = new tsbPayDtlDAO();

                        //已移除的會簽明細：一併刪除其決行明細及撥款明細
                        DataTable dt_based = new tsbApplyDtlT.Biz.tsbApplyDtlTBase01().getApplyDtlDataByYearAndNo(tsbApplyTemp.tsbYear, tsbApplyTemp.tsbApplyNo);
                        // Stored lines whose sequence number is no longer in the ViewState list
                        // are deleted, together with their decision detail and pay detail. For
                        // example, stored 1,2,3 against a list of 1,3 removes seq 2.
                        foreach (tsbApplyDtlDTO tmpOld in tsbApplyDtlT.DAT.tsbApplyDtlT02.ToList<tsbApplyDtlDTO>(dt_based).Where(x => !this._tsbApplyDtl.Any(y => y.tsbApplySeq == x.tsbApplySeq)))
                        {
                            _tsbApplyDtlService.DeleteDataByKeys(tmpOld.tsbApplyNo, tmpOld.tsbYear, tmpOld.tsbApplySeq);
                            // The seq is passed twice because it serves as both the apply and the
                            // decide sequence; 1 is the decision number.
                            _tsbDecideDtlService.DeleteDataByKeys(tmpOld.tsbApplySeq, tmpOld.tsbApplyNo, tmpOld.tsbYear, tmpOld.tsbApplySeq, 1);
                            tsbPayDtl tmpPayDtl = tbPayDtlDao.getData(tmpOld.tsbYear, tmpOld.tsbApplyNo, tmpOld.tsbApplySeq, 1, tmpOld.tsbApplySeq, tmpOld.tsbYear, 1);
                            if (tmpPayDtl != null) tbPayDtlDao.Del(tmpPayDtl);
                        }

                        //會簽明細檔
                        foreach (tsbApplyDtlDTO tmpDTO in this._tsbApplyDtl)
                        {
                            // Every remaining line is written back with its header's number and
                            // year, and its decision detail and pay detail are brought in line
                            // with it.
                            ModifyShowViewModel01 tmpLS_ModifyShowViewModel = tmpLS_ModifyShowViewModel01.Where(x => x.tsbYear == DBConver.ToInt(Session["default_Year"].ToString()) & x.tsbApplySeq == tmpDTO.tsbApplySeq).FirstOrDefault();

                            //會簽明細檔
                            List<tsbApplyDtlDTO> tsbApplyDtlM = new List<tsbApplyDtlDTO>();
                            tmpDTO.tsbApplyNo = tsbApplyTemp.tsbApplyNo;

                            tmpDTO.tsbOutlayYear = tsbApplyTemp.tsbYear;
                            tmpDTO.tsbYear = tsbApplyTemp.tsbYear;
                            tmpDTO.tsbMoney1 = 0;
                            tmpDTO.tsbBgtYear = System.Convert.ToInt32(Session["default_Year"].ToString());                              

                            tsbApplyDtlM.Add(tmpDTO);

                            // Each line is updated alone, keyed by application number, year and
                            // sequence.
                            _tsbApplyDtlService.EditData(tsbApplyDtlM, tmpDTO.tsbApplyNo, tmpDTO.tsbYear, tmpDTO.tsbApplySeq);

                            List<tsbDecideDtlDTO> decideDtlModel = new List<tsbDecideDtlDTO>();
                            tsbDecideDtlDTO tsbDecideDtlModel = _tsbDecideDtlService.SelectDataByKeys(tmpDTO.tsbApplySeq, tmpDTO.tsbApplyNo, tmpDTO.tsbYear, tmpDTO.tsbApplySeq, 1).FirstOrDefault();
                            // A line without a decision detail gets a fresh DTO, filled the same
                            // way before EditData.
                            if (tsbDecideDtlModel == null) tsbDecideDtlModel = new tsbDecideDtlDTO();

                            tsbDecideDtlModel.tsbYear = tmpDTO.tsbYear;
                            tsbDecideDtlModel.tsbApplyNo = tmpDTO.tsbApplyNo;
                            tsbDecideDtlModel.tsbApplySeq = tmpDTO.tsbApplySeq;
                            tsbDecideDtlModel.tsbDecideNo = 1;
                            tsbDecideDtlModel.tsbDecideSeq = tmpDTO.tsbApplySeq;
                            
                            tsbDecideDtlModel.tsbBgtYear = tmpDTO.tsbYear;
                            tsbDecideDtlModel.tsbOutlayYear = tmpDTO.tsbOutlayYear;
                            tsbDecideDtlModel.tsbOutlayCode = tmpDTO.tsbOutlayCode;

                            tsbDecideDtlModel.tsbMoney = tmpDTO.tsbMoney;
                            tsbDecideDtlModel.tsbMoney1 = 0;
                            tsbDecideDtlModel.tsbPlanCode = tmpDTO.tsbPlanCode;

                            tsbDecideDtlModel.tsbPayeeNo = tmpLS_ModifyShowViewModel.tsbPayeeNo;
                            tsbDecideDtlModel.tsbPayeeName = tmpLS_ModifyShowViewModel.tsbPayeeName;
                            tsbDecideDtlModel.tsbPayeeKind = tmpLS_ModifyShowViewModel.tsbPayeeKind;
                            tsbDecideDtlModel.tsbBgtSourceCode = tmpLS_ModifyShowViewModel.tsbBgtSourceCode;
                            tsbDecideDtlModel.tsbBgtDepCode = tmpLS_ModifyShowViewModel.tsbBgtDepCode;
                            tsbDecideDtlModel.tsbAccKind = tmpLS_ModifyShowViewModel.tsbAccKind;
                            decideDtlModel.Add(tsbDecideDtlModel);

                            _tsbDecideDtlService.EditData(decideDtlModel, tmpDTO.tsbApplySeq, tmpDTO.tsbApplyNo, tmpDTO.tsbYear, tmpDTO.tsbApplySeq, 1);

                            //撥款明細檔
                            Newvalue = 0;
                            // The pay detail is looked up by year, application number, sequence,
                            // decision number 1, decide sequence, pay year and pay number 1.
                            tsbPayDtl tbPayDtlM = tbPayDtlDao.getData(tmpDTO.tsbYear, tmpDTO.tsbApplyNo, tmpDTO.tsbApplySeq, 1, tmpDTO.tsbApplySeq, tmpDTO.tsbYear, 1);

                            if (tbPayDtlM == null)
                            {
                                tbPayDtlM = new tsbPayDtl();
                                Newvalue = 1;
                            }

                            tbPayDtlM.tsbYear = (short)tmpDTO.tsbYear;
                            tbPayDtlM.tsbApplyNo = tmpDTO.tsbApplyNo;
                            tbPayDtlM.tsbApplySeq = tmpDTO.tsbApplySeq;
                            tbPayDtlM.tsbDecideNo = 1;
                            tbPayDtlM.tsbDecideSeq = (short)tmpDTO.tsbApplySeq;
                            tbPayDtlM.tsbPayYear = (short)tmpDTO.tsbYear;
                            tbPayDtlM.tsbPayNo = 1;
                            tbPayDtlM.tsbOutlayYear = (short)tmpDTO.tsbOutlayYear;
                            tbPayDtlM.tsbOutlayCode = tmpDTO.tsbOutlayCode;
                            tbPayDtlM.tsbFinalKind = "1";
                            tbPayDtlM.tsbFinalDate = DateTime.Now.Date;
                            tbPayDtlM.tsbMoney = tmpDTO.tsbMoney;
                            tbPayDtlM.tsbPlanCode = tmpDTO.tsbPlanCode;

                            // Only new rows are added. Existing rows come from the same DAO and
                            // are persisted by its Save.
                            if (Newvalue == 1)
                                tbPayDtlDao.Add(tbPayDtlM);

                            tbPayDtlM.tsbPayeeNo = tmpLS_ModifyShowViewModel.tsbPayeeNo;
                            tbPayDtlM.tsbPayeeName = tmpLS_ModifyShowViewModel.tsbPayeeName;
                            tbPayDtlM.tsbBgtSourceCode = tmpLS_ModifyShowViewModel.tsbBgtSourceCode;
                            tbPayDtlM.tsbBgtDepCode = tmpLS_ModifyShowViewModel.tsbBgtDepCode;
                            tbPayDtlM.tsbAccKind = tmpLS_ModifyShowViewModel.tsbAccKind;
                        }

                        // One Save after the loop writes all pay-detail changes, additions and
                        // deletions.
                        tbPayDtlDao.Save();
                        tbPayDtlDao.Dispose();


                    }

                    var isOverSts = false;
                    // The word-number check runs after the writes and for both modes. When it
                    // fails, the handler returns without Complete, so every write above is rolled
                    // back.
                    if (new tsbApplyT.Biz.tsbApplyTBase01().checkWordNum(tsbApplyTemp.tsbYear, tsbApplyTemp.tsbApplyWordNum))
                    {
                         isOverSts = true;

                    }
                    else
                    {
                        saveMessage += "會簽編號重複" + Environment.NewLine;
                        JavaScriptExt.Alert("會簽編號重複");
                        isOverSts = false;
                        return;
                    }
                    // 檢查歲入項目是否超過可使用餘額
                    saveMessage += shareFunction01.fun05.ChekALL(tsbApplyTemp.tsbYear,tsbApplyTemp.tsbApplyNo);
                    // ChekALL returns an empty string when the amounts stay within the available
                    // balance. Any text means overspending; it is shown with an added line and the
                    // scope is left uncompleted.
                    if (saveMessage.Length == 0)
                    {
                        isOverSts = true;

                    }
                    else
                    {
                        saveMessage += "檢查結果：已超支！" + Environment.NewLine;
                        isOverSts = false;
                    }

                    if (isOverSts)
                    {
                        // Commits the transaction. The script then, after 50 ms, alerts success,
                        // reloads the parent page with "&WIN=0" appended and closes the parent's
                        // window.
                        scope.Complete();

                        String tmpScriptStr = "";

                        // 提示訊息
                        tmpScriptStr = @"
setTimeout(function(){
    alert('資料更新成功！');
    parent.location.href = parent.location.href + encodeURI('&WIN=0');
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                        JavaScriptExt.RegisterStartupJS("save", tmpScriptStr);
                    }
                    else
                        JavaScriptExt.Alert(saveMessage);

                }
                catch (Exception ex)
                {
                    // Messages are gathered from the innermost exception outward, with each inner
                    // message prepended. For example, outer "A" wrapping inner "B" shows "B", a
                    // new line, then "A".
                    string message = ex.Message;

                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                        message = ex.Message + Environment.NewLine + message;
                    }
                    JavaScriptExt.Alert(message);

                }
            }
        }

        /// <summary>
        /// Deletes the header, its lines, the decision record, its decision details, the pay record
        /// and its pay details in one transaction, all addressed by KeysOld.
        /// </summary>
        protected void btnDel_Click(object sender, EventArgs e)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    //主檔
                    this._tsbApplyService.DeleteDataByKeys(this.KeysOld.tsbYear, this.KeysOld.tsbApplyNo);

                    //會簽明細檔
                    this._tsbApplyDtl = (List<tsbApplyDtlDTO>)this.ViewState["tsbApplyDtlData"];

                    // Lines are taken from the ViewState list loaded when the page opened, not
                    // queried again.
                    foreach (tsbApplyDtlDTO tmpDTO in this._tsbApplyDtl)
                    {
                        this._tsbApplyDtlService.DeleteDataByKeys(tmpDTO.tsbApplyNo, tmpDTO.tsbYear, tmpDTO.tsbApplySeq);
                    }

                    //決行檔
                    this._tsbDecideService.DeleteDataByKeys(this.KeysOld.tsbApplyNo, this.KeysOld.tsbYear, 1);

                    //決行明細檔
                    new approved.Biz.approvedBase01().Del_tsbDecideDtl(this.KeysOld.tsbYear, this.KeysOld.tsbApplyNo);

                    //付款檔
                    tsbPayDAO tbPayDao = new tsbPayDAO();
                    // The single pay record is fetched and removed. Its details are then read as a
                    // list for decision number 1 and removed one by one.
                    tsbPay tbPayM = tbPayDao.getData(this.KeysOld.tsbYear, this.KeysOld.tsbApplyNo);

                    tbPayDao.Del(tbPayM);
                    tbPayDao.Save();
                    tbPayDao.Dispose();

                    tsbPayDtlDAO tbPayDtlDao = new tsbPayDtlDAO();
                    List<tsbPayDtl> tbPayDtlM = tbPayDtlDao.getList(this.KeysOld.tsbYear, this.KeysOld.tsbApplyNo, 1);

                    foreach (tsbPayDtl temp_M in tbPayDtlM)
                        tbPayDtlDao.Del(temp_M);

                    tbPayDtlDao.Save();
                    tbPayDtlDao.Dispose();

                    ///全部刪除成功
                    String tmpScriptStr = @"
setTimeout(function(){
    alert('刪除成功！');
    parent.location.href = parent.location.href;
    parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose();
}, 50);
";
                    // The script is registered before Complete, but it runs in the browser after
                    // the response is sent.
                    JavaScriptExt.RegisterStartupJS("delete", tmpScriptStr);

                    scope.Complete();
                }
                catch (Exception ex)
                {
                    // Each inner exception is prepended with the delete-failure prefix. When there
                    // is no inner exception, only the outer message is shown, without the prefix.
                    string message = ex.Message;

                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                        message = "刪除失敗。" + Environment.NewLine
                            + ex.Message + Environment.NewLine + message;
                    }
                    JavaScriptExt.Alert(message);
                }
            }
        }

        /// <summary>
        /// Adds one or more detail lines from the entry area to the ViewState list and the grid,
        /// then recomputes the header total. Nothing is written to the database until save.
        /// </summary>
        protected void btnAddApplyDtl_Click(object sender, EventArgs e)
        {

            // Entry-area values keyed by names such as "codBgtOrigin", "tsbPlanCode" and
            // "EtsbPayeeNo", read from the controls inside editDiv.
            Dictionary<string, string> dataModels = new Dictionary<string, string>();
            editDiv.GetControlsValue<Dictionary<string, string>>(dataModels);
            Dictionary<string, string> tmpDIM = new Dictionary<string, string>();
            // Header values from the FormView; tsbApplyNo is used to find the current highest
            // sequence number.
            FormView1.GetControlsValue(tmpDIM);

            // A blank amount stops the add before any lookup.
            if (string.IsNullOrWhiteSpace(txttsbMoney.Text))
            {
                JavaScriptExt.Alert("請輸入金額！");
            }
            else
            {
                //若預算檔中有此筆資料
                short int_bgtYear = System.Convert.ToInt16(Session["default_Year"].ToString());
                String tsbBgtSourceCode = dataModels["codBgtOrigin"];
                String tsbAccKind = dataModels["codAccKindName"];

                // A line is accepted only if the budget table has an entry for the session year,
                // plan, budget source, account kind and the posted outlay code.
                Boolean tmpBoo = shareFunction01.fun03.ChekhavebgtBudget(int_bgtYear, dataModels["tsbPlanCode"], tsbBgtSourceCode, tsbAccKind, Request[ddloulOutlayCode.ClientID].ToString());

                if (!tmpBoo)
                {
                    JavaScriptExt.Alert("預算檔無此筆資料，請檢查");
                        return;
                }
                _tsbApplyDtl = (List<tsbApplyDtlDTO>)this.ViewState["tsbApplyDtlData"];
                TextBox txtTotalMoney = FormView1.FindControl("txttsbMoney") as TextBox;
                int tmpSeq = 0;
                if (_tsbApplyDtl != null && _tsbApplyDtl.Count > 0)
                {
                    tmpSeq = _tsbApplyDtl.Where(x => x.tsbYear == DBConver.ToInt(Session["default_Year"].ToString()) & x.tsbApplyNo == DBConver.ToInt(tmpDIM["tsbApplyNo"])).Max(s => s.tsbApplySeq);
                }
                else
                {
                    // The first line of a new record creates the list and stores it in ViewState.
                    _tsbApplyDtl = new List<tsbApplyDtlDTO>();
                    this.ViewState["tsbApplyDtlData"] = _tsbApplyDtl;
                }

                // txtPayeeReturnData holds the selected payees as JSON rows with No, Name and
                // PayeeKind columns.
                DataTable tmpDT = JsonConvert.DeserializeObject<DataTable>(txtPayeeReturnData.Text);

                // Selected payees are used only when both manual payee boxes are empty. Each
                // selected payee then gets its own line with the same amount and codes.
                if (tmpDT != null && txtEtsbPayeeName.Text.Equals("") && txtEtsbPayeeNo.Text.Equals(""))
                {
                    // A JSON selection with no rows stops the add with a message.
                    if (tmpDT.Rows.Count == 0)
                    {
                        JavaScriptExt.Alert("尚未選取受款人資料");
                        return ;
                    }
                    foreach (DataRow tmpDR in tmpDT.Rows)
                    {
                        tsbApplyDtlDTO tsbApplyDtlModel = new tsbApplyDtlDTO();
                        ModifyShowViewModel01 tmpS = new ModifyShowViewModel01();

                        // Uses the record's year when editing and the session year when Keys is
                        // blank.
                        tsbApplyDtlModel.tsbYear = Keys.tsbYear != 0 ? Keys.tsbYear : int.Parse(Session["default_Year"].ToString());
                        tsbApplyDtlModel.tsbApplyNo = Keys.tsbApplyNo;
                        tsbApplyDtlModel.tsbMoney = StrFun.atoi(txttsbMoney.Text);
                        // Pre-increment gives each selected payee the next number. With three
                        // payees and highest sequence 2, the lines get 3, 4 and 5, and the total
                        // grows by three times the amount.
                        tsbApplyDtlModel.tsbApplySeq = ++tmpSeq;
                        tsbApplyDtlModel.tsbOutlayCode = Request[ddloulOutlayCode.ClientID].ToString();
                        tsbApplyDtlModel.tsbPlanCode = Request[ddltsbPlanCode.ClientID].ToString();
                        tsbApplyDtlModel.tsbPlanCode = dataModels["tsbPlanCode"];
                        tsbApplyDtlModel.tsbBgtSourceCode = dataModels["codBgtOrigin"];
                        tsbApplyDtlModel.tsbAccKind = dataModels["codAccKindName"];
                        tsbApplyDtlModel.tsbBgtDepCode = dataModels["codDepartName"];
                        tsbApplyDtlModel.tsbBizCode = dataModels["codBiz"];

                        tmpS.tsbYear = tsbApplyDtlModel.tsbYear;
                        tmpS.tsbApplyNo = tsbApplyDtlModel.tsbApplyNo;
                        tmpS.tsbMoney = tsbApplyDtlModel.tsbMoney;
                        tmpS.tsbApplySeq = tsbApplyDtlModel.tsbApplySeq;
                        tmpS.tsbOutlayCode = tsbApplyDtlModel.tsbOutlayCode;
                        tmpS.tsbPlanCode = tsbApplyDtlModel.tsbPlanCode;
                        tmpS.tsbBgtSourceCode = tsbApplyDtlModel.tsbBgtSourceCode;
                        tmpS.tsbAccKind = tsbApplyDtlModel.tsbAccKind;
                        tmpS.tsbBgtDepCode = tsbApplyDtlModel.tsbBgtDepCode;
                        tmpS.tsbBizCode = tsbApplyDtlModel.tsbBizCode;

                        tmpS.tsbPayeeNo = tmpDR["No"].ToString();
                        tmpS.tsbPayeeName = tmpDR["Name"].ToString();
                        tmpS.tsbPayeeKind = tmpDR["PayeeKind"].ToString();

                        if (tmpLS_ModifyShowViewModel01 == null) tmpLS_ModifyShowViewModel01 = new List<ModifyShowViewModel01>();
                        tmpLS_ModifyShowViewModel01.Add(tmpS);

                        _tsbApplyDtl.Add(tsbApplyDtlModel);
                    }
                }
                else if (!txtEtsbPayeeName.Text.Equals("") && !txtEtsbPayeeNo.Text.Equals(""))
                {
                    // Manual payee entry, used when both the name and number boxes are filled,
                    // adds exactly one line. If neither condition holds, no line is added.
                    tsbApplyDtlDTO tsbApplyDtlModel = new tsbApplyDtlDTO();
                    ModifyShowViewModel01 tmpS = new ModifyShowViewModel01();

                    tsbApplyDtlModel.tsbYear = Keys.tsbYear != 0 ? Keys.tsbYear : int.Parse(Session["default_Year"].ToString());
                    tsbApplyDtlModel.tsbApplyNo = Keys.tsbApplyNo;
                    tsbApplyDtlModel.tsbMoney = StrFun.atoi(txttsbMoney.Text);
                    // Uses tmpSeq + 1 because this branch adds only one line.
                    tsbApplyDtlModel.tsbApplySeq = tmpSeq + 1;
                    tsbApplyDtlModel.tsbOutlayCode = Request[ddloulOutlayCode.ClientID].ToString();
                    tsbApplyDtlModel.tsbPlanCode = Request[ddltsbPlanCode.ClientID].ToString();
                    tsbApplyDtlModel.tsbPlanCode = dataModels["tsbPlanCode"];
                    tsbApplyDtlModel.tsbBgtSourceCode = dataModels["codBgtOrigin"];
                    tsbApplyDtlModel.tsbAccKind = dataModels["codAccKindName"];
                    tsbApplyDtlModel.tsbBgtDepCode = dataModels["codDepartName"];
                    tsbApplyDtlModel.tsbBizCode = dataModels["codBiz"];

                    tmpS.tsbYear = tsbApplyDtlModel.tsbYear;
                    tmpS.tsbApplyNo = tsbApplyDtlModel.tsbApplyNo;
                    tmpS.tsbMoney = tsbApplyDtlModel.tsbMoney;
                    tmpS.tsbApplySeq = tsbApplyDtlModel.tsbApplySeq;
                    tmpS.tsbOutlayCode = tsbApplyDtlModel.tsbOutlayCode;
                    tmpS.tsbPlanCode = tsbApplyDtlModel.tsbPlanCode;
                    tmpS.tsbBgtSourceCode = tsbApplyDtlModel.tsbBgtSourceCode;
                    tmpS.tsbAccKind = tsbApplyDtlModel.tsbAccKind;
                    tmpS.tsbBgtDepCode = tsbApplyDtlModel.tsbBgtDepCode;
                    tmpS.tsbBizCode = tsbApplyDtlModel.tsbBizCode;

                    // The manual payee values are read from the entry area, including the kind
                    // box.
                    tmpS.tsbPayeeNo = dataModels["EtsbPayeeNo"];
                    tmpS.tsbPayeeName = dataModels["EtsbPayeeName"];
                    tmpS.tsbPayeeKind = dataModels["EtsbPayeeKind"];

                    if (tmpLS_ModifyShowViewModel01 == null) tmpLS_ModifyShowViewModel01 = new List<ModifyShowViewModel01>();
                    tmpLS_ModifyShowViewModel01.Add(tmpS);

                    _tsbApplyDtl.Add(tsbApplyDtlModel);
                }

                //通通丟進去ViewState"tsbApplyDtlData"
                this.ViewState["tsbApplyDtlData"] = _tsbApplyDtl;

                // The grid shows the view-model rows, not the DTOs, because only the view models
                // carry payee data.
                GridView1.DataSource = tmpLS_ModifyShowViewModel01.AsEnumerable();
                GridView1.DataBind();

                // The header total is the sum of all lines; a zero or negative total shows as 0.
                // For example, 1234567 is formatted as "1,234,567".
                txtTotalMoney.Text = _tsbApplyDtl.Sum(x => x.tsbMoney).ToString();
                if (StrFun.atoi(txtTotalMoney.Text) <= 0) txtTotalMoney.Text = "0";
                txtTotalMoney.Text = string.Format("{0:N0}", StrFun.atoi(txtTotalMoney.Text));
            }
        }

        /// <summary>
        /// Updates the line whose sequence number is in txttsbApplySeq, in both the DTO list and
        /// the matching grid row, then recomputes the total.
        /// </summary>
        protected void btnModifyApplyDtl_Click(object sender, EventArgs e)
        {
            Dictionary<string, string> dataModels = new Dictionary<string, string>();
            editDiv.GetControlsValue<Dictionary<string, string>>(dataModels);
            // Same amount and budget checks as adding a line.
            if (string.IsNullOrWhiteSpace(txttsbMoney.Text))
            {
                JavaScriptExt.Alert("請輸入金額！");
            }
            else
            {
                //若預算檔中有此筆資料
                short int_bgtYear = System.Convert.ToInt16(Session["default_Year"].ToString());
                String tsbBgtSourceCode = dataModels["codBgtOrigin"];
                String tsbAccKind = dataModels["codAccKindName"];

                Boolean tmpBoo = shareFunction01.fun03.ChekhavebgtBudget(int_bgtYear, dataModels["tsbPlanCode"], tsbBgtSourceCode, tsbAccKind, Request[ddloulOutlayCode.ClientID].ToString());

                if (!tmpBoo)
                {
                    JavaScriptExt.Alert("預算檔無此筆資料，請檢查");
                    return;
                }

                // Without any lines there is nothing to modify, and the user is told to pick a
                // line first.
                _tsbApplyDtl = (List<tsbApplyDtlDTO>)this.ViewState["tsbApplyDtlData"];

                if (_tsbApplyDtl != null && _tsbApplyDtl.Count > 0)
                {
                    // The matched entries are changed in place in the lists read from ViewState,
                    // and the lists are stored again below.
                    tsbApplyDtlDTO _tsbApplyDtlChk = _tsbApplyDtl.Where(x => x.tsbApplySeq == StrFun.atoi(txttsbApplySeq.Text.Trim())).FirstOrDefault();
                    ModifyShowViewModel01 tmpLS_ModifyShowViewModel = tmpLS_ModifyShowViewModel01.Where(x => x.tsbYear == DBConver.ToInt(Session["default_Year"].ToString()) & x.tsbApplySeq == StrFun.atoi(txttsbApplySeq.Text.Trim())).FirstOrDefault();

                    // No line with the entered sequence number means nothing was picked.
                    if (_tsbApplyDtlChk == null)
                    {
                        JavaScriptExt.Alert("尚未選擇要修改的項目");
                        return;
                    }

                    _tsbApplyDtlChk.tsbOutlayCode = Request[ddloulOutlayCode.ClientID].ToString();
                    _tsbApplyDtlChk.tsbMoney = StrFun.atoi(txttsbMoney.Text);
                    // The plan code comes straight from the posted dropdown value here, while the
                    // other codes come from the entry-area values.
                    _tsbApplyDtlChk.tsbPlanCode = Request[ddltsbPlanCode.ClientID].ToString();
                    _tsbApplyDtlChk.tsbBgtSourceCode = dataModels["codBgtOrigin"];
                    _tsbApplyDtlChk.tsbAccKind = dataModels["codAccKindName"];
                    _tsbApplyDtlChk.tsbBgtDepCode = dataModels["codDepartName"];
                    _tsbApplyDtlChk.tsbBizCode = dataModels["codBiz"];

                    tmpLS_ModifyShowViewModel.tsbYear = _tsbApplyDtlChk.tsbYear;
                    tmpLS_ModifyShowViewModel.tsbApplyNo = _tsbApplyDtlChk.tsbApplyNo;
                    tmpLS_ModifyShowViewModel.tsbMoney = _tsbApplyDtlChk.tsbMoney;
                    tmpLS_ModifyShowViewModel.tsbApplySeq = _tsbApplyDtlChk.tsbApplySeq;
                    tmpLS_ModifyShowViewModel.tsbOutlayCode = _tsbApplyDtlChk.tsbOutlayCode;
                    tmpLS_ModifyShowViewModel.tsbPlanCode = _tsbApplyDtlChk.tsbPlanCode;
                    tmpLS_ModifyShowViewModel.tsbBgtSourceCode = _tsbApplyDtlChk.tsbBgtSourceCode;
                    tmpLS_ModifyShowViewModel.tsbAccKind = _tsbApplyDtlChk.tsbAccKind;
                    tmpLS_ModifyShowViewModel.tsbBgtDepCode = _tsbApplyDtlChk.tsbBgtDepCode;
                    tmpLS_ModifyShowViewModel.tsbBizCode = _tsbApplyDtlChk.tsbBizCode;

                    DataTable tmpDT = JsonConvert.DeserializeObject<DataTable>(txtPayeeReturnData.Text);
                    // A payee selection overrides the manual boxes. Only its first row is used,
                    // because a modified line has a single payee; null JSON counts as no
                    // selection.
                    if (tmpDT?.Rows.Count > 0)
                    {
                        tmpLS_ModifyShowViewModel.tsbPayeeNo = tmpDT.Rows[0]["No"].ToString();
                        tmpLS_ModifyShowViewModel.tsbPayeeKind = tmpDT.Rows[0]["PayeeKind"].ToString();
                        tmpLS_ModifyShowViewModel.tsbPayeeName = tmpDT.Rows[0]["Name"].ToString();
                    }
                    else
                    {
                        // Without a selection, both the manual name and number are required, or
                        // the modify stops.
                        if (!string.IsNullOrEmpty(dataModels["EtsbPayeeName"]) && !string.IsNullOrEmpty(dataModels["EtsbPayeeNo"]))
                        {
                            tmpLS_ModifyShowViewModel.tsbPayeeNo = dataModels["EtsbPayeeNo"];
                            tmpLS_ModifyShowViewModel.tsbPayeeKind = dataModels["EtsbPayeeKind"];
                            tmpLS_ModifyShowViewModel.tsbPayeeName = dataModels["EtsbPayeeName"];
                        }
                        else
                        {
                            JavaScriptExt.Alert("受款人不得為空值");
                            return;
                        }
                    }

                    //通通丟進去ViewState"tsbApplyDtlData"
                    this.ViewState["tsbApplyDtlData"] = _tsbApplyDtl;

                    // Rebinding after each change keeps the grid in sync with the ViewState lists.
                    GridView1.DataSource = tmpLS_ModifyShowViewModel01.AsEnumerable();
                    GridView1.DataBind();

                    TextBox txtTotalMoney = FormView1.FindControl("txttsbMoney") as TextBox;

                    txtTotalMoney.Text = _tsbApplyDtl.Sum(x => x.tsbMoney).ToString();
                    if (StrFun.atoi(txtTotalMoney.Text) <= 0) txtTotalMoney.Text = "0";
                    txtTotalMoney.Text = string.Format("{0:N0}", StrFun.atoi(txtTotalMoney.Text));
                }
                else
                {
                    JavaScriptExt.Alert("尚未點選要修改的會簽明細");
                    return;
                }
            }

        }

        /// <summary>
        /// Removes the line whose sequence number is entered from both lists and recomputes the
        /// total. The other lines keep their numbers; removing 2 from 1, 2, 3 makes the next add
        /// use 4.
        /// </summary>
        protected void btnDeleteApplyDtl_Click(object sender, EventArgs e)
        {
            _tsbApplyDtl = (List<tsbApplyDtlDTO>)this.ViewState["tsbApplyDtlData"];

            // With no lines the click does nothing.
            if (_tsbApplyDtl != null && _tsbApplyDtl.Count > 0)
            {
                // The grid row is matched by session year as well as sequence number; the DTO only
                // by sequence number.
                tsbApplyDtlDTO _tsbApplyDtlChk = _tsbApplyDtl.Where(x => x.tsbApplySeq == StrFun.atoi(txttsbApplySeq.Text.Trim())).FirstOrDefault();
                ModifyShowViewModel01 tmpLS_ModifyShowViewModel = tmpLS_ModifyShowViewModel01.Where(x => x.tsbYear == DBConver.ToInt(Session["default_Year"].ToString()) & x.tsbApplySeq == StrFun.atoi(txttsbApplySeq.Text.Trim())).FirstOrDefault();
               
                if (_tsbApplyDtlChk == null)
                {
                    JavaScriptExt.Alert("尚未選擇要移除的會簽明細");
                    return;
                }

                // Removing the DTO here is what makes btnSave_Click delete the stored line and its
                // related rows in Edit mode.
                _tsbApplyDtl.Remove(_tsbApplyDtlChk);
                tmpLS_ModifyShowViewModel01.Remove(tmpLS_ModifyShowViewModel);

                //通通丟進去ViewState"tsbApplyDtlData"
                this.ViewState["tsbApplyDtlData"] = _tsbApplyDtl;

                GridView1.DataSource = tmpLS_ModifyShowViewModel01.AsEnumerable();
                GridView1.DataBind();

                TextBox txtTotalMoney = FormView1.FindControl("txttsbMoney") as TextBox;

                // Unlike add and modify, the recomputed total is not reformatted with thousands
                // separators.
                txtTotalMoney.Text = _tsbApplyDtl.Sum(x => x.tsbMoney).ToString();
                if (StrFun.atoi(txtTotalMoney.Text) <= 0) txtTotalMoney.Text = "0";
            }
        }

        /// <summary>
        /// Clears both payee sources, so the next add or modify doesn't reuse an earlier payee.
        /// </summary>
        protected void btnPayClear_Click(object sender, EventArgs e)
        {
            txtEtsbPayeeName.Text = "";
            txtEtsbPayeeNo.Text = "";
            lblselectPayeeCount.Text = "";
            txtPayeeReturnData.Text = "";


        }

        #endregion

        #region GridViewBinding

        //格式化用途別代碼
        public String OutlayFormat(object OutlayCode)
        {

            // Returns the code followed by its name, for example "ABC" with name "X" gives "ABC
            // X". A null code shows an alert and returns an empty string.
            String tmpOutlayCode;
            if (OutlayCode == null)
            {
                JavaScriptExt.Alert("用途別代碼空值");
                return "";
            }
            else
            { tmpOutlayCode = OutlayCode.ToString(); }

            // If the ViewState cache is gone, every outlay code is loaded from the service and
            // cached again.
            _codOutlayCode = this.ViewState["outLayCode"] as List<codOutlayCodeDTO>;
            if (_codOutlayCode == null)
            {
                _codOutlayCode = _codOutlayCodeService.SelectAllData().ToList();
                this.ViewState["outLayCode"] = _codOutlayCode;
            }
            // Codes are matched within the record's year, or the session year when Keys is blank.
            var tmpDT = _codOutlayCode.Where(x => x.codCodeVer == (Keys.tsbYear != 0 ? Keys.tsbYear : int.Parse(Session["default_Year"].ToString())) & x.oulOutlayCode == tmpOutlayCode).FirstOrDefault();

            return (tmpOutlayCode + " " + tmpDT.oulOutlayName);

        }
        /// <summary>
        /// Without a dropdown name the value is returned as is. Otherwise it returns that dropdown
        /// item's text with the brackets removed, for example "[A1] X" becomes "A1 X". An empty
        /// value shows an alert and returns "".
        /// </summary>
        public String CodeFormat(string tmpValue, String tmpddlName = null)
        {
            if (tmpValue.Equals(""))
            {
                JavaScriptExt.Alert("代碼空值");
                return "";
            }
            else
            {
                if (string.IsNullOrEmpty(tmpddlName))
                    return tmpValue;
                else
                {
                    string tmpStr = "";
                    // The dropdown is searched for in the form, not inside FormView1.
                    var ddlTemp = form1.FindControl(tmpddlName) as DropDownList;
                    tmpStr = ddlTemp.Items.FindByValue(tmpValue).Text.Replace("]","").Replace("[", "");

                    return tmpStr;
                }
            }

        }
        #endregion

        #region Customer_Function
        /// <summary>
        /// Builds the grid rows for the loaded lines on the first request, taking each line's payee
        /// from its decision detail.
        /// </summary>
        public void setShowData(List<tsbApplyDtlDTO> _tsbApplyDtl)
        {
            // Decision details are loaded by the year and application number of the first line; an
            // empty list loads nothing.
            tsbApplyDtlDTO tempTsbApplyDtl = _tsbApplyDtl.FirstOrDefault();
            //前置作業-----------------------------------------------
            if (tempTsbApplyDtl != null)
            {
                var tmpDataTable = new global::OtherApply.Biz.OtherApplyBase01().gettsbDecideDtl(tempTsbApplyDtl.tsbYear, tempTsbApplyDtl.tsbApplyNo);

                tmpLS_tsbDecideDtlDTO = shareFunction01.DataToEntity.ToList<tsbDecideDtlDTO>(tmpDataTable).ToList();
                // On postbacks the grid rows already live in ViewState and are left as they are.
                if (!IsPostBack)
                {
                    tmpLS_ModifyShowViewModel01 = new List<ModifyShowViewModel01>();
                    foreach (var x in _tsbApplyDtl)
                    {
                        ModifyShowViewModel01 tmpN = new ModifyShowViewModel01();
                        tmpN.tsbYear = x.tsbYear;
                        tmpN.tsbApplyNo = x.tsbApplyNo;
                        tmpN.tsbApplySeq = x.tsbApplySeq;
                        tmpN.tsbBgtYear = x.tsbBgtYear;
                        tmpN.tsbBgtMonth = x.tsbBgtMonth;
                        tmpN.tsbOutlayCode = x.tsbOutlayCode;
                        tmpN.tsbBizCode = x.tsbBizCode;
                        tmpN.tsbMoney = x.tsbMoney;
                        tmpN.tsbMoney1 = x.tsbMoney1;
                        tmpN.tsbMemo = x.tsbMemo;
                        tmpN.tsbMemOfLegislative = x.tsbMemOfLegislative;
                        tmpN.tsbAccKind = x.tsbAccKind;
                        tmpN.tsbBgtSourceCode = x.tsbBgtSourceCode;
                        tmpN.tsbBgtDepCode = x.tsbBgtDepCode;
                        tmpN.tsbPlanCode = x.tsbPlanCode;

                        // Decision details are matched to lines by sequence number only.
                        tsbDecideDtlDTO tmpTemp = tmpLS_tsbDecideDtlDTO.Where(d => d.tsbApplySeq == tmpN.tsbApplySeq).FirstOrDefault();

                        tmpN.tsbPayeeNo = tmpTemp.tsbPayeeNo;
                        tmpN.tsbPayeeName = tmpTemp.tsbPayeeName;
                        tmpN.tsbPayeeKind = tmpTemp.tsbPayeeKind;

                        tmpLS_ModifyShowViewModel01.Add(tmpN);
                    }
                }
            }
        }

        #endregion
    }
}
