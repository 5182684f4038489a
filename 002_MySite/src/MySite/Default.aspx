<%@ Page Title="Home" Language="C#" MasterPageFile="~/Site.Master" Inherits="Skyhook.TransactionControl._Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:Button ID="cmdRunTransactionInline" runat="server" Text="Run transaction" OnClick="cmdRunTransactionInline_Click" />
</asp:Content>
