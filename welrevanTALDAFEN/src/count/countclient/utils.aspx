<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.count.countclient.utils" %>
