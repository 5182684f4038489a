<%@ Application Language="C#" Inherits="Skyhook.TransactionControl.Global" %>
