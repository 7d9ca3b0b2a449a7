<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.install.installaspx.utils" %>
