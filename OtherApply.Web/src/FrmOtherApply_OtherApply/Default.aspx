<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="OtherApply.Web.FrmOtherApply_OtherApply.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>其他會簽</title>
    <style>
        #win { display: none; position: fixed; top: 5%; left: 5%; width: 90%; height: 90%; background: #fff; border: 1px solid #888; }
        #win iframe { width: 100%; height: 100%; border: 0; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <h3><asp:Label ID="lab_title" runat="server" Text="其他會簽" /></h3>
        <asp:Panel ID="pnlSearch" runat="server">
            會簽編號 <asp:TextBox ID="txttsbApplyWordNum" runat="server" />
            計畫 <asp:DropDownList ID="ddltsbPlanCode" runat="server" />
            承辦人 <asp:TextBox ID="txttsbWorkUserNo" runat="server" />
            用途說明 <asp:TextBox ID="txttsbTrustSubsidyName" runat="server" />
            <br />
            月份 <asp:DropDownList ID="ddltsbMarkDate" runat="server" />
            單位 <asp:DropDownList ID="ddltsbWorkUnitNo" runat="server" />
            審核 <asp:DropDownList ID="ddltsbPassFlag" runat="server">
                <asp:ListItem Text="....." Value="" />
                <asp:ListItem Text="未審核" Value="0" />
                <asp:ListItem Text="已審核" Value="1" />
            </asp:DropDownList>
            <asp:Button ID="btnSearch" runat="server" Text="查詢" OnClick="btnSearch_Click" />
            <asp:Button ID="btnSearch2" runat="server" Text="進階查詢" OnClick="btnSearch2_Click" />
            <asp:Button ID="btnSearchClear" runat="server" Text="清除" OnClick="btnSearchClear_Click" />
        </asp:Panel>
        <input type="button" value="新增" onclick="openApply('Create')" />
        <input type="button" value="修改" onclick="openApply('Edit')" />
        <input type="button" value="檢視" onclick="openApply('Detail')" />
        <input type="button" value="刪除" onclick="openApply('Detail', true)" />
        <asp:Button ID="btnsetPass" runat="server" Text="審核存檔" OnClientClick="return setPass();" />
        <input type="hidden" id="hdfMenuID" runat="server" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="GridView1_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="會簽編號">
                    <ItemTemplate>
                        <asp:HyperLink ID="hlkSelect" runat="server" Text="選" />
                        <%# Eval("tsbApplyWordNum") %>
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField HeaderText="日期" DataField="tsbMarkDate" DataFormatString="{0:yyyy/MM/dd}" />
                <asp:TemplateField HeaderText="計畫">
                    <ItemTemplate><%# FormatPlanCode(Eval("tsbYear").ToString(), (string)Eval("tsbPlanCode")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="單位">
                    <ItemTemplate><%# DepartNameFormat((string)Eval("tsbWorkUnitNo")) %></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField HeaderText="承辦人" DataField="tsbWorkUserNo" />
                <asp:BoundField HeaderText="用途說明" DataField="tsbTrustSubsidyName" />
                <asp:BoundField HeaderText="金額" DataField="tsbMoney" DataFormatString="{0:N0}" />
                <asp:TemplateField HeaderText="審核">
                    <ItemTemplate><asp:CheckBox ID="chkPass" runat="server" Checked='<%# "1".Equals(Eval("tsbPassFlag")) %>' /></ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
        <asp:Panel ID="divPagination" runat="server" />
    </form>
    <div id="win"><iframe id="winFrame"></iframe></div>
    <script type="text/javascript">
        var menuId = document.getElementById('hdfMenuID').value;
        var MyLibraryJs = { JqPluginExt: { fnKendoWindowClose: function () {
            document.getElementById('win').style.display = 'none';
            document.getElementById('winFrame').src = 'about:blank';
        } } };

        // 資料列的 title 為 年度_會簽號_決行次_付款次_付款年度
        function rowKeys(tr) {
            var p = tr.title.split('_');
            return { Year: p[0], ApplyNo: p[1] };
        }

        function openApply(status, isDelete) {
            var url = 'OtherApply.aspx?MenuID=' + encodeURIComponent(menuId) + '&formStatus=' + status + (isDelete ? '&formStatus1=Delete' : '');
            if (status != 'Create') {
                var selected = [].filter.call(document.querySelectorAll('#GridView1 tr[title]'), function (tr) { return tr.querySelector('a').textContent == 'V'; })[0];
                if (!selected) { alert('請先選取一筆資料'); return; }
                var k = rowKeys(selected);
                url += '&Keys=' + encodeURIComponent(JSON.stringify({ tsbYear: +k.Year, tsbApplyNo: +k.ApplyNo }));
            }
            document.getElementById('winFrame').src = url;
            document.getElementById('win').style.display = 'block';
        }

        function setPass() {
            var items = [].map.call(document.querySelectorAll('#GridView1 tr[title]'), function (tr) {
                var k = rowKeys(tr);
                k.IsCheck = String(tr.querySelector('input[type=checkbox]').checked);
                return k;
            });
            var xhr = new XMLHttpRequest();
            xhr.open('POST', 'AJAXsetPass.ashx');
            xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');
            xhr.onload = function () { alert(JSON.parse(xhr.responseText).msg); location.reload(); };
            xhr.send('MenuID=' + encodeURIComponent(menuId) + '&Array=' + encodeURIComponent(JSON.stringify(items)));
            return false;
        }

        (function () {
            var d = document.getElementById('divPagination');
            var pages = Math.ceil(d.getAttribute('ItemsCount') / d.getAttribute('PageSize'));
            for (var i = 0; i < pages; i++) {
                var a = document.createElement(i == d.getAttribute('PageIndex') ? 'b' : 'a');
                a.href = 'Default.aspx?MenuID=' + encodeURIComponent(menuId) + '&pageIndex=' + i;
                a.textContent = ' ' + (i + 1) + ' ';
                d.appendChild(a);
            }
        })();
    </script>
</body>
</html>
