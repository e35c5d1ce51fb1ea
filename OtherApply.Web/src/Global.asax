<%@ Application Inherits="OtherApply.Web.Global" Language="C#" %>
