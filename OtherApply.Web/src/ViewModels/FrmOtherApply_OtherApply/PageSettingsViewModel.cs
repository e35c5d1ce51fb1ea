/*
 * Holds serializable page-setting and view-model types for the application pages. The Default list
 * builds its PageBar from DefaultPageSettingViewModel.PageSize, while the view and modify settings
 * carry no members. ModifyShowViewModel01 holds one line of an application, with nullable fields
 * where a value may be absent.
 */
using DBModel;
using Unity;
using MyLibrary;
using shareFunction01;
using System;
using tsbApplyT.Interface.Service;

namespace OtherApply.Web.ViewModels.FrmOtherApply_OtherApply
{
    [Serializable]
    public class DefaultPageSettingViewModel
    {
        public DefaultPageSettingViewModel()
        {
            // Ten rows per page unless the loaded settings supply another size.
            this.PageSize = 10;
        }

        public int PageSize { get; set; }
    }

    [Serializable]
    public class ViewPageSettingViewModel
    {
        public ViewPageSettingViewModel()
        {
        }
    }

    [Serializable]
    public class ModifyPageSettingViewModel
    {
        public ModifyPageSettingViewModel()
        {
        }
    }

    [Serializable]
    public class ModifyShowViewModel01
    {
        public int tsbYear { get; set; }

        public int tsbApplyNo { get; set; }

        public int tsbApplySeq { get; set; }

        /// <summary>
        /// The nullable year, month, money and outlay-year fields hold no value rather than 0 when
        /// unset.
        /// </summary>
        public int? tsbBgtYear { get; set; }

        public int? tsbBgtMonth { get; set; }

        public int? tsbOutlayYear { get; set; }

        public string tsbOutlayCode { get; set; }

        public string tsbBgtSourceCode { get; set; }

        public string tsbAccKind { get; set; }

        public string tsbBizCode { get; set; }

        public decimal? tsbMoney { get; set; }

        public decimal? tsbMoney1 { get; set; }

        public string tsbMemo { get; set; }

        public string tsbPlanCode { get; set; }

        public string tsbMemOfLegislative { get; set; }

        public string tsbBgtDepCode { get; set; }

        //支付類別
        public string tsbPayeeKind { get; set; }
        //支付對象
        public string tsbPayeeName { get; set; }
        //統一編號or身分證字號
        public string tsbPayeeNo { get; set; }
    }
}
