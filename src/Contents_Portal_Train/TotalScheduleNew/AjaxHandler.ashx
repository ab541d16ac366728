<%@ WebHandler Language="C#" CodeBehind="AjaxHandler.ashx.cs" Class="TotalScheduleNew.AjaxHandler" %>
