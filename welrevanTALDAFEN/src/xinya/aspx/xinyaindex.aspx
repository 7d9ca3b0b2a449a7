<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.xinya.aspx.xinyaindex" %>
