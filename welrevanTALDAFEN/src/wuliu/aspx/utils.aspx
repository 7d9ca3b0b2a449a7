<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.wuliu.aspx.utils" %>
