<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="index.aspx.cs" Inherits="webapi2.index" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Setup: user accounts</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            <asp:Button ID="Button1" runat="server" Text="Create user_login and sample accounts" OnClick="Button1_Click" />
        </div>
    </form>
</body>
</html>
