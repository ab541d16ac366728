<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="TotalSchedule_Mini.aspx.cs" Inherits="TotalScheduleNew.TotalSchedule_Mini" %>
