<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="chnagepassword.aspx.cs" Inherits="webapi2.chnagepassword" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Setup: streams</title>
</head>
<body>
    <form id="form1" runat="server">
        <div>
            <asp:Button ID="Button1" runat="server" Text="Create streams and sample row" OnClick="Button1_Click" />
        </div>
    </form>
</body>
</html>
