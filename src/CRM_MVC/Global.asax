<%@ Application Codebehind="Global.asax.cs" Inherits="CRM_MVC.MvcApplication" Language="C#" %>
