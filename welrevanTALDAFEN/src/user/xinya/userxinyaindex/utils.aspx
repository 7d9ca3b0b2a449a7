<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.user.xinya.userxinyaindex.utils" %>
