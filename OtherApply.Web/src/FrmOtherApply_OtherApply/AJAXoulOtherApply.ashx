<%@ WebHandler Language="C#" CodeBehind="AJAXoulOtherApply.ashx.cs" Class="OtherApply.Web.FrmOtherApply_OtherApply.AJAXoulOtherApply" %>
