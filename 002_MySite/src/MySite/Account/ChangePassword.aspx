<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" Inherits="Skyhook.TransactionControl.Account.ChangePassword" %>
<script runat="server">
    // Mono's ChangePassword does not read SuccessPageUrl: only a successful change goes there.
    void ChangeUserPassword_ChangedPassword(object sender, EventArgs e)
    {
        Response.Redirect("ChangePasswordSuccess.aspx");
    }
</script>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ChangePassword ID="ChangeUserPassword" runat="server" OnChangedPassword="ChangeUserPassword_ChangedPassword" />
</asp:Content>
