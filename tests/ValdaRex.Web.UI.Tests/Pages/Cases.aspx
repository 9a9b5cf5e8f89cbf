<%@ Page Language="C#" Inherits="ValdaRex.Web.UI.WebPage" %>
<%@ Register TagPrefix="vr" Namespace="ValdaRex.Web.UI" Assembly="ValdaRex.Web.UI" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Bar.PlaceHolderControls.Add(new LiteralControl("<span id=\"First\">First</span>"));
        Bar.PlaceHolderControls.Add(new LiteralControl("<span id=\"Second\">Second</span>"));
    }
</script>
<!DOCTYPE html>
<html>
<body>
    <%-- Cases the example site does not hold. --%>
    <form id="Form" runat="server">
        <ribbon:ApplicationBar ID="Bar" runat="server" ApplicationName="Editor" EnableSharedState="false" />
        <ribbon:ApplicationBar ID="TabBar" runat="server" CustomizeMenuID="Tabs" OnClientCustomizeClick="showCustomizeMenu()" AutoPostBack="true" />
        <telerik:RadTabStrip ID="Tabs" runat="server" />
        <ribbon:RibbonGroup ID="LeftGroup" runat="server" DropDownMenuAlignment="Left" ShowDialogLauncher="true"
            OnClientDialogLauncherClick="showClipboard()" AutoPostBack="true" />
        <ribbon:RibbonGroup ID="RightGroup" runat="server" DropDownMenuAlignment="Right" />
        <vr:SharedStateWebControl runat="server" />
    </form>
</body>
</html>
