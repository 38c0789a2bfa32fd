<%@ Page Language="C#" CodeFile="Header.aspx.cs" Inherits="Header" %>
<html>
<head><title>Help</title></head>
<body></body>
</html>
