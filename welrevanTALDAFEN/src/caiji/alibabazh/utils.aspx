<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.caiji.alibabazh.utils" %>
