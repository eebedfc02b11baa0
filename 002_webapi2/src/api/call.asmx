<%@ WebService Language="C#" CodeBehind="call.asmx.cs" Class="webapi2.api.call" %>
