/*
 * Holds paging fields, a create/edit/detail form state and a Web Forms page base class. The base
 * class keeps search criteria in Session under a key built from the page type, so they last across
 * postbacks within one session. It reads the form state from the formStatus query parameter on
 * every access.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Core.Model;

namespace Core.Model
{
    /// <summary>
    /// 分頁資訊
    /// </summary>
    [Serializable]
    public class PageBar
    {
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        public int ItemsCount { get; set; }
        public int SelectedIndex { get; set; }
    }
}

namespace Core.BaseForm
{
    /// <summary>
    /// 頁面狀態
    /// </summary>
    public enum PageFormStatus
    {
        Create,
        Edit,
        Detail
    }

    /// <summary>
    /// 頁面基底類別
    /// </summary>
    public class basePage : Page
    {
        public string Mod { get; set; }

        public PageBar PageBar { get; set; }

        /// <summary>
        /// 查詢條件，依頁面類別存於 Session
        /// </summary>
        public Dictionary<string, string> SearchValue
        {
            get
            {
                // The key comes from the base type of the running page class, so pages whose
                // classes share that base type share one dictionary.
                string key = "SearchValue_" + GetType().BaseType.FullName;
                // The first read stores an empty dictionary, so callers can add entries to the
                // returned object without assigning it back.
                if (Session[key] == null) Session[key] = new Dictionary<string, string>();
                return (Dictionary<string, string>)Session[key];
            }
            set
            {
                // Assigning null stores an empty dictionary, so the getter never returns null.
                Session["SearchValue_" + GetType().BaseType.FullName] = value ?? new Dictionary<string, string>();
            }
        }

        public PageFormStatus FormStatus
        {
            get
            {
                PageFormStatus status;
                // Case is ignored; a missing or unknown value makes TryParse fail and leaves
                // status at its default, Create.
                Enum.TryParse(Request.QueryString["formStatus"], true, out status);
                return status;
            }
        }
    }
}
