/*
 * Checks the HTML that the served pages return, by fetching them and posting forms back through
 * the shared SiteFixture, then matching the markup with regular expressions. Tag, Content and
 * SharedState pull out an element's opening tag, its inner markup, or the decoded value of a
 * control's shared-state hidden field. Post replays the page's hidden fields, so a test that
 * changes a field such as AppBar$SharedState between requests can check what the server reads
 * back. Several tests chain posts, each built from the previous response, so the order of their
 * steps matters.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace ValdaRex.Web.UI.Tests
{
    /// <summary>
    /// The page jobs, on the example's Default.aspx and the tests' Cases.aspx as ASP.NET serves them.
    /// </summary>
    public class PageTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// One running site serves every test in the class; xUnit builds the class fixture once and
        /// hands it to the constructor.
        /// </summary>
        private readonly SiteFixture _site;

        public PageTests(SiteFixture site)
        {
            _site = site;
        }

        /// <summary>
        /// The opening tag of the element with that id; empty when there is none.
        /// </summary>
        private static string Tag(string page, string id)
        {
            // The id goes into the pattern as is; the whitespace required before id= keeps the
            // pattern from matching attributes such as data-id=.
            return Regex.Match(page, "<\\w+[^>]*\\sid=\"" + id + "\"[^>]*>").Value;
        }

        /// <summary>
        /// What the element with that id holds up to the first closing tag of that kind.
        /// </summary>
        private static string Content(string page, string id, string tag)
        {
            // The lazy .*? with Singleline spans line breaks but stops at the first closing tag of
            // that kind, so for nested elements of the same tag the result ends at the inner
            // element's closing tag; no match gives an empty string.
            return Regex.Match(page, "id=\"" + id + "\"[^>]*>(.*?)</" + tag + ">", RegexOptions.Singleline).Groups[1].Value;
        }

        private static string SharedState(string page, string id)
        {
            // The field's name is the control's ID plus $SharedState; HTML-decoding the value
            // turns the rendered &amp; separators back into the raw query string that Load parses.
            string field = Regex.Match(page, "name=\"" + Regex.Escape(id + "$SharedState") + "\" value=\"([^\"]*)\"").Groups[1].Value;
            return HttpUtility.HtmlDecode(field);
        }

        [Fact]
        public void TitleJoinsDocumentAndApplicationName()
        {
            // Default.aspx sets a document name and gets "Report1 - Ribbon Example"; the bar on
            // Cases.aspx has only an application name, so the title is just "Editor" with no
            // separator.
            Assert.Equal("Report1 - Ribbon Example", Content(_site.Get("Default.aspx"), "AppBar_Text", "div"));
            Assert.Equal("Editor", Content(_site.Get("Cases.aspx"), "Bar_Text", "div"));
        }

        [Fact]
        public void QuickAccessHoldsTemplateAndAddedControls()
        {
            // Template content is expected to come before the controls added to the placeholder,
            // in that order.
            Assert.Matches("QuickUndo.*QuickSave", Content(_site.Get("Default.aspx"), "AppBar_PlaceHolder", "div"));
            Assert.Matches("First.*Second", Content(_site.Get("Cases.aspx"), "Bar_PlaceHolder", "div"));
        }

        [Fact]
        public void CustomizeButtonRunsClientCodeThenPostsBack()
        {
            string page = _site.Get("Default.aspx");
            // The tag is decoded so that the quotes and apostrophes in the script compare as plain
            // characters.
            string customize = HttpUtility.HtmlDecode(Tag(page, "AppBar_Customize"));
            Assert.Contains("title=\"Customize Quick Access Toolbar\"", customize);
            Assert.Contains("onclick=\"showCustomizeMenu();__doPostBack('AppBar','')\"", customize);
            string cases = _site.Get("Cases.aspx");
            // The bar on Cases.aspx renders no customize button, so Tag finds nothing and returns
            // an empty string.
            Assert.Equal("", Tag(cases, "Bar_Customize"));
            Assert.Contains("onclick=\"showCustomizeMenu();__doPostBack('TabBar','')\"", HttpUtility.HtmlDecode(Tag(cases, "TabBar_Customize")));

            // Setting __EVENTTARGET to AppBar does what the button's __doPostBack does, and the
            // page reports the click in its Status span.
            Assert.Equal("Customize clicked", Content(_site.Post("Default.aspx", page, "__EVENTTARGET", "AppBar"), "Status", "span"));
        }

        [Fact]
        public void MinimizingClosesTheRibbonAndRestoringBringsBackTheTab()
        {
            // The Minimize post should give the pages panel the ribbonBarClosed class and leave no
            // tab marked selected.
            string minimized = _site.Post("Default.aspx", _site.Get("Default.aspx"), "ToggleMinimize", "Minimize");
            Assert.Contains("class=\"ribbonBarClosed\"", Tag(minimized, "RibbonPages"));
            Assert.DoesNotContain("selected", Content(minimized, "RibbonTabs", "div"));

            // A plain postback must keep the ribbon closed.
            string later = _site.Post("Default.aspx", minimized);
            Assert.Contains("class=\"ribbonBarClosed\"", Tag(later, "RibbonPages"));

            // Editing RibbonOpen in the shared-state field does what the client does when it opens
            // the minimized ribbon, and the panel should then float.
            string state = SharedState(later, "AppBar").Replace("RibbonOpen=False", "RibbonOpen=True");
            string open = _site.Post("Default.aspx", later, "AppBar$SharedState", state);
            Assert.Contains("class=\"ribbonBarFloat\"", Tag(open, "RibbonPages"));

            // Setting OriginallySelectedTabIndex to 1 and restoring in the same post should select
            // tab 1, Insert, which shows as selected on the next postback.
            state = SharedState(open, "AppBar").Replace("OriginallySelectedTabIndex=0", "OriginallySelectedTabIndex=1");
            string restored = _site.Post("Default.aspx", open, "AppBar$SharedState", state, "ToggleMinimize", "Restore");
            Assert.Contains("class=\"ribbonBar\"", Tag(restored, "RibbonPages"));
            Assert.Contains("<span class=\"selected\">Insert</span>", _site.Post("Default.aspx", restored));
        }

        [Fact]
        public void SharedStateTravelsInItsOwnFieldAndIsReadBack()
        {
            string page = _site.Get("Default.aspx");
            // The app bar's shared state is expected to carry the IDs of its menus, tab strip and
            // multipage.
            string appBar = SharedState(page, "AppBar");
            foreach (string clientID in new[] { "ApplicationMenuID=ApplicationMenu", "CustomizeMenuID=CustomizeMenu", "RibbonTabStripID=RibbonTabs", "RibbonMultiPageViewID=RibbonPages" })
                Assert.Contains(clientID, appBar);
            // View state is base64; its decoded bytes must not contain the document name, because
            // that value travels in the shared-state field.
            string viewState = Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.DoesNotContain("Report1", Encoding.UTF8.GetString(Convert.FromBase64String(viewState)));

            // An unknown name is put first to check that Load skips it, and Expanded is flipped so
            // that the group renders collapsed: the _C element shown and _E hidden.
            string collapsed = "Unknown=1&" + SharedState(page, "Clipboard").Replace("Expanded=True", "Expanded=False");
            string posted = _site.Post("Default.aspx", page, "Clipboard$SharedState", collapsed);
            // Posting a change to Clipboard's field alone must leave AppBar's state as it was.
            Assert.Equal(appBar, SharedState(posted, "AppBar"));
            Assert.Contains("display:block", Tag(posted, "Clipboard_C"));
            Assert.Contains("display:none", Tag(posted, "Clipboard_E"));

            string cases = _site.Get("Cases.aspx");
            // On Cases.aspx, Bar is expected to have no shared-state field and TabBar an empty
            // multipage ID, while a control without an ID gets a generated ctlN name.
            Assert.DoesNotContain("\"Bar$SharedState", cases);
            Assert.Contains("RibbonMultiPageViewID=&", SharedState(cases, "TabBar"));
            Assert.Matches("name=\"ctl\\d+\\$SharedState\"", cases);
        }

        [Fact]
        public void GroupLaysOutItsWidthsTextImageAndArrow()
        {
            string page = _site.Get("Default.aspx");
            // Both the expanded and the collapsed views show the group text, and each part has its
            // width set in pixels.
            Assert.Equal("Clipboard", Content(page, "Clipboard_EText", "div"));
            Assert.Equal("Clipboard", Content(page, "Clipboard_CText", "div"));
            Assert.Contains("width:115px", Tag(page, "Clipboard_EItem"));
            Assert.Contains("width:60px", Tag(page, "Clipboard_C"));
            Assert.Contains("width:56px", Tag(page, "Clipboard_CItem"));
            Assert.Contains("title=\"Cut, copy and paste\"", Tag(page, "Clipboard_C"));
            Assert.Contains("title=\"Cut, copy and paste\"", Tag(page, "Clipboard_E"));

            // The collapsed image's src is resolved against Root and downloaded; GIF8 is how every
            // GIF header starts.
            string image = Regex.Match(Tag(page, "Clipboard_CImage"), "src=\"([^\"]*)\"").Groups[1].Value;
            Assert.EndsWith("/Office2007Client/Images/Empty.gif", image);
            using (WebClient client = new WebClient())
                Assert.StartsWith("GIF8", Encoding.ASCII.GetString(client.DownloadData(new Uri(new Uri(SiteFixture.Root), image))));

            string cases = _site.Get("Cases.aspx");
            // The default arrow alignment centers the arrow with auto margins on both sides; the
            // arrows of LeftGroup and RightGroup get 4px on the left or on the right.
            Assert.Contains("margin-left: auto; margin-right: auto;", Tag(page, "Clipboard_CDropDownMenuImage"));
            Assert.Contains("margin-left: 4px; margin-right: auto;", Tag(cases, "LeftGroup_CDropDownMenuImage"));
            Assert.Contains("margin-left: auto; margin-right: 4px;", Tag(cases, "RightGroup_CDropDownMenuImage"));
        }

        [Fact]
        public void DialogLauncherRunsClientCodeThenPostsBack()
        {
            string page = _site.Get("Default.aspx");
            // The launcher's onclick runs its client code first, then posts back with the group as
            // the event target.
            string launcher = HttpUtility.HtmlDecode(Tag(page, "Clipboard_EDialogLauncher"));
            Assert.Contains("title=\"Show the clipboard\"", launcher);
            Assert.Contains("onclick=\"showClipboard();__doPostBack('Clipboard','')\"", launcher);
            // The Font group has no launcher, so Tag finds nothing.
            Assert.Equal("", Tag(page, "Font_EDialogLauncher"));
            string casesLauncher = HttpUtility.HtmlDecode(Tag(_site.Get("Cases.aspx"), "LeftGroup_EDialogLauncher"));
            Assert.Contains("onclick=\"showClipboard();__doPostBack('LeftGroup','')\"", casesLauncher);

            // Posting with the group as event target is expected to raise the launcher's server
            // event.
            string posted = _site.Post("Default.aspx", page, "__EVENTTARGET", "Clipboard");
            Assert.Equal("Clipboard dialog launcher clicked", Content(posted, "Status", "span"));
        }

        [Fact]
        public void GroupHoldsTemplateAndAddedControls()
        {
            // Template content such as Paste is expected before added controls such as Cut, in the
            // expanded placeholder cell.
            Assert.Matches("Paste.*Cut", Content(_site.Get("Default.aspx"), "Clipboard_EPlaceHolder", "td"));
        }

        [Fact]
        public void ControlsWriteTheirClientMembers()
        {
            string page = _site.Get("Default.aspx");
            // The client object is expected to be created inside the control's own script element,
            // while the tab strip handler may be attached anywhere on the page.
            Assert.Contains("_appBar = new ApplicationBar(\"AppBar\");", Content(page, "AppBar", "script"));
            Assert.Contains("_appBar.attachTabStripEventHandler();", page);
            // The search only looks at markup between the Clipboard and Font elements, so the
            // constructor call found here must belong to Clipboard.
            Assert.Contains("_clipboard = new RibbonGroup(\"Clipboard\");", Regex.Match(page, "id=\"Clipboard\".*id=\"Font\"", RegexOptions.Singleline).Value);
            Assert.Contains("onclick=\"_clipboard.collapsedClicked(event);\"", Tag(page, "Clipboard_C"));
        }
    }
}
