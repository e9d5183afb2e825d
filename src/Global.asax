<%@ Application Codebehind="Global.asax.cs" Inherits="DorviRa.Global" Language="C#" %>
