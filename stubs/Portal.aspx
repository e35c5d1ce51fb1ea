<%-- Stand-in for the portal's sign-in and menu (a sign-in service, not rebuilt here): sets the session values that the pages read and links to the list. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.HttpMethod == "POST")
        {
            Session["default_Year"] = Request.Form["year"];
            Session["default_UserName"] = Request.Form["userName"];
            Session["default_UnitNo"] = Request.Form["unitNo"];
            Session["default_UserSysNo"] = Request.Form["userSysNo"];
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>入口網站 (替代)</title></head>
<body>
    <form method="post" action="Portal.aspx">
        年度 <input name="year" value="115" />
        使用者 <input name="userName" value="admin" />
        單位 <input name="unitNo" value="A01" />
        使用者編號 <input name="userSysNo" value="1" />
        <input type="submit" value="登入" />
    </form>
    <% if (Session["default_UserName"] != null) { %>
    <p><%= HttpUtility.HtmlEncode(Session["default_UserName"]) %> 已登入：
        <a href="FrmOtherApply_OtherApply/Default.aspx?MenuID=A0101">其他會簽</a></p>
    <% } %>
</body>
</html>
