<%@ Page Language="C#" AutoEventWireup="true" Inherits="welrevan._TALDAFEN.indexaspx.upload" %>
