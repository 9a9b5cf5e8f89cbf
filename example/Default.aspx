<%@ Page Language="C#" Inherits="ValdaRex.Web.UI.WebPage" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // Controls added by code go into the place holders after any template content.
        AppBar.PlaceHolderControls.Add(new LiteralControl("<span id=\"QuickSave\">Save</span>"));
        Clipboard.PlaceHolderControls.Add(new LiteralControl("<span id=\"Cut\">Cut</span>"));
    }

    protected void AppBar_CustomizeClick(object sender, EventArgs e)
    {
        Status.Text = "Customize clicked";
    }

    protected void Clipboard_DialogLauncherClick(object sender, EventArgs e)
    {
        Status.Text = "Clipboard dialog launcher clicked";
    }

    protected void ToggleMinimize_Click(object sender, EventArgs e)
    {
        AppBar.MinimizeRibbon = !AppBar.MinimizeRibbon;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>ValdaRex.Web.UI ribbon example</title>
</head>
<body>
    <form id="Form" runat="server">
        <div id="ApplicationMenu" runat="server">Application menu</div>
        <div id="CustomizeMenu" runat="server">Customize menu</div>
        <ribbon:ApplicationBar ID="AppBar" runat="server" ApplicationName="Ribbon Example" DocumentName="Report1"
            RibbonTabStripID="RibbonTabs" ApplicationMenuID="ApplicationMenu" CustomizeMenuID="CustomizeMenu"
            CustomizeToolTip="Customize Quick Access Toolbar" OnClientCustomizeClick="showCustomizeMenu();"
            AutoPostBack="true" OnCustomizeClick="AppBar_CustomizeClick">
            <PlaceHolder><a id="QuickUndo" href="#">Undo</a></PlaceHolder>
        </ribbon:ApplicationBar>
        <telerik:RadTabStrip ID="RibbonTabs" runat="server" MultiPageID="RibbonPages" SelectedIndex="0">
            <Tabs>
                <telerik:Tab Text="Home" />
                <telerik:Tab Text="Insert" />
            </Tabs>
        </telerik:RadTabStrip>
        <telerik:RadMultiPage ID="RibbonPages" runat="server">
            <ribbon:RibbonGroup ID="Clipboard" runat="server" Text="Clipboard" ToolTip="Cut, copy and paste"
                ExpandedWidth="120" CollapsedWidth="60" ShowDialogLauncher="true" DialogLauncherToolTip="Show the clipboard"
                OnClientDialogLauncherClick="showClipboard();" AutoPostBack="true"
                OnDialogLauncherClick="Clipboard_DialogLauncherClick">
                <PlaceHolder><a id="Paste" href="#">Paste</a></PlaceHolder>
            </ribbon:RibbonGroup>
            <ribbon:RibbonGroup ID="Font" runat="server" Text="Font" />
        </telerik:RadMultiPage>
        <asp:Button ID="ToggleMinimize" runat="server" Text="Minimize or restore the ribbon" OnClick="ToggleMinimize_Click" />
        <asp:Label ID="Status" runat="server" />
    </form>
</body>
</html>
