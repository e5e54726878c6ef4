<%@ Page Language="C#" CodeFile="SinaReturnUrl.aspx.cs" Inherits="Account_SinaReturnUrl" %>
