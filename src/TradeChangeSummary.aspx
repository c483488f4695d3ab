<%@ Page Language="C#" %>
<html><head><title>Trade Change Summary</title></head><body><table><%= Session["KeyVal1"] %></table></body></html>
