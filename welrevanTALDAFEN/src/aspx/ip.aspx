<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.aspx.ip" %>
