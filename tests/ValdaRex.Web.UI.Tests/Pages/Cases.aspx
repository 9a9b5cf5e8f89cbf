<%@ Page Language="C#" Inherits="ValdaRex.Web.UI.WebPage" %>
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
        <ribbon:RibbonGroup ID="LeftGroup" runat="server" DropDownMenuAlignment="Left" />
        <ribbon:RibbonGroup ID="RightGroup" runat="server" DropDownMenuAlignment="Right" />
    </form>
</body>
</html>
