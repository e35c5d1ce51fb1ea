<%@ WebHandler Language="C#" CodeBehind="AJAXsetPass.ashx.cs" Class="OtherApply.Web.FrmOtherApply_OtherApply.AJAXsetPass" %>
