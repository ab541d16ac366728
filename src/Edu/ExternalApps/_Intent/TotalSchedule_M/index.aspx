<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="TotalScheduleNew.index" %>

<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>전사일정</title>
</head>
<body>
    <iframe src="TotalSchedule_Mini.aspx" title="전사일정" width="400" height="800" frameborder="0"></iframe>
</body>
</html>
