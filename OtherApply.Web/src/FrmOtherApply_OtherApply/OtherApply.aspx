<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="OtherApply.aspx.cs" Inherits="OtherApply.Web.FrmOtherApply_OtherApply.OtherApply" %>
<%@ Import Namespace="Newtonsoft.Json" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>其他會簽</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:FormView ID="FormView1" runat="server" OnDataBound="FormView1_DataBound">
            <ItemTemplate>
                系統編號 <asp:TextBox ID="txttsbApplyNo" runat="server" Text='<%# Eval("tsbApplyNo") %>' />
                會簽編號 <asp:TextBox ID="txttsbApplyWordNum" runat="server" Text='<%# Eval("tsbApplyWordNum") %>' />
                日期 <asp:TextBox ID="txttsbMarkDate" runat="server" Text='<%# Eval("tsbMarkDate", "{0:yyyy/MM/dd}") %>' />
                總金額 <asp:TextBox ID="txttsbMoney" runat="server" Text='<%# Eval("tsbMoney", "{0:0}") %>' />
                <br />
                用途說明 <asp:TextBox ID="txttsbTrustSubsidyName" runat="server" Text='<%# Eval("tsbTrustSubsidyName") %>' />
                單位 <asp:DropDownList ID="ddltsbWorkUnitNo" runat="server" />
                承辦人 <asp:TextBox ID="txttsbWorkUserNo" runat="server" Text='<%# Eval("tsbWorkUserNo") %>' />
            </ItemTemplate>
        </asp:FormView>
        <div id="editDiv" runat="server">
            計畫 <asp:DropDownList ID="ddltsbPlanCode" runat="server" />
            預算來源 <asp:DropDownList ID="ddlcodBgtOrigin" runat="server" />
            會計科目 <asp:DropDownList ID="ddlcodAccKindName" runat="server" />
            單位 <asp:DropDownList ID="ddlcodDepartName" runat="server" />
            業務 <asp:DropDownList ID="ddlcodBiz" runat="server" />
            用途別 <asp:DropDownList ID="ddloulOutlayCode" runat="server" />
            金額 <asp:TextBox ID="txttsbMoney" runat="server" />
            <br />
            受款人 <asp:TextBox ID="txtEtsbPayeeName" runat="server" />
            統一編號 <asp:TextBox ID="txtEtsbPayeeNo" runat="server" />
            類別 <asp:TextBox ID="txtEtsbPayeeKind" runat="server" />
            <input type="button" id="btnPayee" runat="server" value="選擇受款人" onclick="togglePayee()" />
            已選 <asp:Label ID="lblselectPayeeCount" runat="server" /> 筆
            <asp:TextBox ID="txtPayeeReturnData" runat="server" style="display:none" />
            <asp:Button ID="btnPayClear" runat="server" Text="清除受款人" OnClick="btnPayClear_Click" />
            <div id="payeeList" style="display:none">
                <% foreach (System.Data.DataRow dr in MyLibrary.DataBaseExt.SelectQueryData("SELECT pyeNo, pyeName, pyeKind FROM codPayee ORDER BY pyeNo").Rows) { %>
                <label><input type="checkbox" data-payee="<%= HttpUtility.HtmlAttributeEncode(JsonConvert.SerializeObject(new { No = dr["pyeNo"], Name = dr["pyeName"], PayeeKind = dr["pyeKind"] })) %>" />
                    <%= HttpUtility.HtmlEncode(dr["pyeNo"] + " " + dr["pyeName"]) %></label>
                <% } %>
                <input type="button" value="確定" onclick="returnPayee()" />
            </div>
            <br />
            序號 <asp:TextBox ID="txttsbApplySeq" runat="server" />
            <asp:Button ID="btnAddApplyDtl" runat="server" Text="新增明細" OnClick="btnAddApplyDtl_Click" />
            <asp:Button ID="btnModifyApplyDtl" runat="server" Text="修改明細" OnClick="btnModifyApplyDtl_Click" />
            <asp:Button ID="btnDeleteApplyDtl" runat="server" Text="刪除明細" OnClick="btnDeleteApplyDtl_Click" />
        </div>
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:TemplateField HeaderText="序號">
                    <ItemTemplate><a href="#" onclick="return pickLine(this)" data-line="<%# HttpUtility.HtmlAttributeEncode(JsonConvert.SerializeObject(Container.DataItem)) %>"><%# Eval("tsbApplySeq") %></a></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="計畫"><ItemTemplate><%# CodeFormat((string)Eval("tsbPlanCode"), "ddltsbPlanCode") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="預算來源"><ItemTemplate><%# CodeFormat((string)Eval("tsbBgtSourceCode"), "ddlcodBgtOrigin") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="會計科目"><ItemTemplate><%# CodeFormat((string)Eval("tsbAccKind"), "ddlcodAccKindName") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="單位"><ItemTemplate><%# CodeFormat((string)Eval("tsbBgtDepCode"), "ddlcodDepartName") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="業務"><ItemTemplate><%# CodeFormat((string)Eval("tsbBizCode"), "ddlcodBiz") %></ItemTemplate></asp:TemplateField>
                <asp:TemplateField HeaderText="用途別"><ItemTemplate><%# OutlayFormat(Eval("tsbOutlayCode")) %></ItemTemplate></asp:TemplateField>
                <asp:BoundField HeaderText="金額" DataField="tsbMoney" DataFormatString="{0:N0}" />
                <asp:BoundField HeaderText="受款人" DataField="tsbPayeeName" />
                <asp:BoundField HeaderText="統一編號" DataField="tsbPayeeNo" />
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
        <asp:Panel ID="Panel1" runat="server">
            <asp:Button ID="btnSave" runat="server" Text="存檔" OnClick="btnSave_Click" />
            <asp:Button ID="btnDelete" runat="server" Text="刪除" OnClick="btnDel_Click" OnClientClick="return confirm('確定刪除？');" />
            <asp:Button ID="btnClose" runat="server" Text="關閉" OnClientClick="parent.MyLibraryJs.JqPluginExt.fnKendoWindowClose(); return false;" />
        </asp:Panel>
    </form>
    <script type="text/javascript">
        function $id(id) { return document.getElementById(id); }

        function togglePayee() {
            var list = $id('payeeList');
            list.style.display = list.style.display == 'none' ? 'block' : 'none';
        }

        function returnPayee() {
            var ticked = [].map.call(document.querySelectorAll('#payeeList input:checked'), function (c) { return JSON.parse(c.getAttribute('data-payee')); });
            $id('txtPayeeReturnData').value = JSON.stringify(ticked);
            $id('lblselectPayeeCount').textContent = ticked.length;
            togglePayee();
        }

        function pickLine(a) {
            var d = JSON.parse(a.getAttribute('data-line'));
            var fields = { txttsbApplySeq: d.tsbApplySeq, ddltsbPlanCode: d.tsbPlanCode, ddlcodBgtOrigin: d.tsbBgtSourceCode, ddlcodAccKindName: d.tsbAccKind,
                ddlcodDepartName: d.tsbBgtDepCode, ddlcodBiz: d.tsbBizCode, ddloulOutlayCode: d.tsbOutlayCode, txttsbMoney: d.tsbMoney,
                txtEtsbPayeeName: d.tsbPayeeName, txtEtsbPayeeNo: d.tsbPayeeNo, txtEtsbPayeeKind: d.tsbPayeeKind };
            for (var id in fields) if ($id(id)) $id(id).value = fields[id] == null ? '' : fields[id];
            return false;
        }

        (function () {
            var ddl = $id('ddloulOutlayCode');
            if (!ddl) return;
            var xhr = new XMLHttpRequest();
            xhr.open('POST', 'AJAXoulOtherApply.ashx');
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onload = function () {
                (JSON.parse(xhr.responseText).codOutlayCodeItem || []).forEach(function (item) { ddl.add(new Option(item.IText, item.IValue)); });
            };
            xhr.send('q=0&tsbYear=<%= default_Year %>');
        })();
    </script>
</body>
</html>
