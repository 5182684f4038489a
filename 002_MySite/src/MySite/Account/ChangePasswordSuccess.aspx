<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" Inherits="Skyhook.TransactionControl.Account.ChangePasswordSuccess" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>Your password has been changed.</p>
</asp:Content>
