/*
 * Renders a title bar as a div that holds a quick-access placeholder, a customize button and a
 * title text. It also tracks whether a ribbon tab strip and its multipage are minimized or open,
 * keeping that state in the shared state bag inherited from SharedStateWebControl. The constructor
 * registers the state keys, and on load, after the base class has loaded shared state, controls
 * queued in PlaceHolderControls are moved into the placeholder div. In PreRender, SaveSharedState
 * turns the configured server IDs into client IDs and records the selected tab, then
 * FinalizeRender sets the title text, the multipage CSS class and the customize button's
 * visibility and onclick. A click on that button can post back through RaisePostBackEvent to raise
 * CustomizeClick, while SerializeContent and Deserialize round-trip the state through XML
 * attributes.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.WebControls;
using System.Xml;

namespace ValdaRex.Web.UI.Office2007
{

    /// <summary>
    /// Inner markup is parsed as properties, so the PlaceHolder template is written as an inner
    /// element of the tag rather than as child controls.
    /// </summary>
    [ToolboxData("<{0}:ApplicationBar runat=\"server\"></{0}:ApplicationBar>")]
    [ParseChildren(true)]
    public class ApplicationBar : RibbonControl, IPostBackEventHandler
    {

        #region Local Fields

        /// <summary>
        /// Backing delegate for CustomizeClick; it stays null while no handler is attached, which
        /// OnCustomizeClick checks before invoking it.
        /// </summary>
        private EventHandler _eventCustomizeClick;
        private ITemplate _placeHolder = null;
        /// <summary>
        /// Created on first use by PlaceHolderControls; its children are moved into the PlaceHolder
        /// div by AddRuntimeControls during OnLoad.
        /// </summary>
        private ControlCollection _placeHolderControls = null;

        private string _customizeScript = string.Empty;
        private string _customizeToolTip = string.Empty;
        private bool _autoPostBack = false;

        /// <summary>
        /// These three hold the server IDs as set in markup, while the shared state entries of the
        /// same names receive the resolved client IDs only in SaveSharedState.
        /// </summary>
        private string _customizeMenuID = string.Empty;
        private string _applicationMenuID = string.Empty;
        private string _ribbonTabStripID = string.Empty;

        #endregion

        /// <summary>
        /// Each key gets its type and default value here, and the getters and SaveSharedState index
        /// the bag by these exact names; -1 for OriginallySelectedTabIndex means no tab has been
        /// recorded yet.
        /// </summary>
        public ApplicationBar()
            : base()
        {
            // Register the local shared state with the base class
            SharedState.Add(new SharedStateItem("ApplicationName", typeof(string), string.Empty));
            SharedState.Add(new SharedStateItem("DocumentName", typeof(string), string.Empty));
            SharedState.Add(new SharedStateItem("ApplicationMenuID", typeof(string), string.Empty));
            SharedState.Add(new SharedStateItem("RibbonTabStripID", typeof(string), string.Empty));
            SharedState.Add(new SharedStateItem("RibbonMultiPageViewID", typeof(string), string.Empty));
            SharedState.Add(new SharedStateItem("CustomizeMenuID", typeof(string), string.Empty));
            SharedState.Add(new SharedStateItem("MinimizeRibbon", typeof(bool), false));
            SharedState.Add(new SharedStateItem("RibbonOpen", typeof(bool), true));
            SharedState.Add(new SharedStateItem("OriginallySelectedTabIndex", typeof(int), -1));
        }

        #region Public Properties

        [Category("Appearance"), DefaultValue(""),
        Description("Specifies the name of the application. The title is displayed in the format ApplicationName - DocumentName.")]
        public string ApplicationName
        {
            // Convert.ToString turns a null stored value into an empty string.
            get { return Convert.ToString(SharedState["ApplicationName"].Value); }
            set { SharedState["ApplicationName"].Value = value; }
        }

        [Category("Appearance"), DefaultValue(""),
        Description("Specifies the name of the document. The title is displayed in the format ApplicationName - DocumentName.")]
        public string DocumentName
        {
            get { return Convert.ToString(SharedState["DocumentName"].Value); }
            set { SharedState["DocumentName"].Value = value; }
        }

        [Category("Behavior"), DefaultValue(""),
        Description("Specifies the ID of the menu associated with the application button.")]
        public virtual string ApplicationMenuID
        {
            get { return _applicationMenuID; }
            set { _applicationMenuID = value; }
        }

        [Category("Behavior"), DefaultValue(""),
        Description("Specifies the ID of the tab strip associated with the ribbon.")]
        public virtual string RibbonTabStripID
        {
            get { return _ribbonTabStripID; }
            set { _ribbonTabStripID = value; }
        }

        [Category("Behavior"), DefaultValue(""),
        Description("Specifies the ID of the menu used for customizing the quick access toolbar.")]
        public virtual string CustomizeMenuID
        {
            get { return _customizeMenuID; }
            set { _customizeMenuID = value; }
        }

        [Category("Behavior"), DefaultValue(""),
        Description("Specifies the tool tip to display for the customize access toolbar button.")]
        public string CustomizeToolTip
        {
            get { return _customizeToolTip; }
            set { _customizeToolTip = value; }
        }

        [Category("Behavior"), DefaultValue(""),
        Description("Specifies the client code to execute when the customization button is clicked.")]
        public virtual string OnClientCustomizeClick
        {
            get { return _customizeScript; }
            set { _customizeScript = value; }
        }

        [Category("Appearance"), DefaultValue(false),
        Description("Specifies whether the ribbon is minimized.")]
        public virtual bool MinimizeRibbon
        {
            get { return Convert.ToBoolean(SharedState["MinimizeRibbon"].Value); }
            set
            {
                // The change is measured before the write because the getter reads the same entry;
                // assigning the value it already has leaves RibbonOpen and the tab strip
                // untouched.
                bool changed = (value != MinimizeRibbon);
                // The write must come before the RibbonOpen assignment, because RibbonOpen's
                // setter reads MinimizeRibbon: minimizing from false stores true first, so
                // RibbonOpen = false is kept, whereas in the reverse order the setter would still
                // see false and force true.
                SharedState["MinimizeRibbon"].Value = value;

                if (changed)
                {
                    // Whenever we set whether the ribbon is minimized, we want to ensure
                    // the ribbon is opened or closed properly based on mouse click and
                    // mouse enter actions (so we ignore MouseClick if we aren't minimized).
                    RibbonOpen = !value;

                    // If the ribbon is minimized, change the selected index so that no tab is selected
                    RadTabStrip tabStrip = ControlFinder.FindUniqueControl(Page, RibbonTabStripID) as RadTabStrip;
                    // The tab strip is looked up by RibbonTabStripID across the page; when none is
                    // found only the shared state changes.
                    if (tabStrip != null)
                    {
                        // Minimizing clears the selection; un-minimizing reselects the index
                        // recorded in SaveSharedState, or leaves the selection alone when none was
                        // recorded.
                        if (value)
                            tabStrip.SelectedIndex = -1;
                        else if (OriginallySelectedTabIndex != -1)
                            tabStrip.SelectedIndex = OriginallySelectedTabIndex;
                    }
                }
            }
        }

        [Browsable(false), DefaultValue(false)]
        public virtual bool RibbonOpen
        {
            get { return Convert.ToBoolean(SharedState["RibbonOpen"].Value); }
            set
            {
                // A ribbon that is not minimized is always open: with MinimizeRibbon false,
                // assigning false still stores true.
                if (!MinimizeRibbon) value = true;
                SharedState["RibbonOpen"].Value = value;
            }
        }

        /// <summary>
        /// Instantiated into the PlaceHolder div each time CreateChildControls runs; when null,
        /// that div stays empty.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null), Browsable(false)]
        public ITemplate PlaceHolder
        {
            get { return _placeHolder; }
            set { _placeHolder = value; }
        }

        [DefaultValue(null), Browsable(false)]
        public ControlCollection PlaceHolderControls
        {
            get
            {
                // Created lazily with this control as owner, so reading the property never yields
                // null.
                if (_placeHolderControls == null)
                    _placeHolderControls = new ControlCollection(this);
                return _placeHolderControls;
            }
        }

        [Category("Behavior"), DefaultValue(false),
        Description("Specifies whether clicking the customize button causes a post back.")]
        public bool AutoPostBack
        {
            get { return _autoPostBack; }
            set { _autoPostBack = value; }
        }

        #endregion

        #region Local Events

        public event EventHandler CustomizeClick
        {
            add { _eventCustomizeClick += value; }
            remove { _eventCustomizeClick -= value; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The outer element renders as a div, which CreateChildControls gives the applicationBar
        /// class.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Written by SaveSharedState and Deserialize, and read by the MinimizeRibbon setter to
        /// restore a selection.
        /// </summary>
        protected virtual int OriginallySelectedTabIndex
        {
            get { return Convert.ToInt32(SharedState["OriginallySelectedTabIndex"].Value); }
            set { SharedState["OriginallySelectedTabIndex"].Value = value; }
        }

        #endregion

        #region SharedStateWebControl Implementation

        /// <summary>
        /// Runs from SharedStateWebControl.OnPreRender after SaveSharedState, so the values read
        /// here already hold the resolved client IDs and the recorded tab index.
        /// </summary>
        public override void FinalizeRender()
        {
            base.FinalizeRender();

            // All three steps find children by the IDs assigned in CreateChildControls.
            SetText();
            SetRibbonBarState();
            SetCustomizeButtonState();

            // DesignMode here is the MyWebControl property, which returns false unless a subclass
            // overrides it.
            if (!DesignMode)
                RenderClientOnCustomizeClick();
        }

        /// <summary>
        /// Called from RaisePostBackEvent; does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnCustomizeClick(EventArgs e)
        {
            if (_eventCustomizeClick != null)
                _eventCustomizeClick(this, e);
        }

        #endregion

        #region WebControl Implementation

        protected override void OnLoad(EventArgs e)
        {
            // The base call runs SharedStateWebControl.OnLoad, which loads the shared state before
            // the queued placeholder controls are moved in.
            base.OnLoad(e);

            if (!DesignMode)
                AddRuntimeControls();
        }

        protected override void CreateChildControls()
        {
            // ClearControls removes every child except the SharedStateHiddenField added in OnInit,
            // so rebuilding the children keeps the shared state field.
            ClearControls();

            this.Attributes.Add("class", "applicationBar");

            // The six divs render in the order they are added, with view state off on each; the
            // IDs PlaceHolder, Customize and Text are what FindControl looks up later, scoped to
            // this control as a naming container.
            HtmlGenericControl divStart = new HtmlGenericControl("div");
            divStart.EnableViewState = false;
            divStart.Attributes.Add("class", "applicationBarStart");
            Controls.Add(divStart);

            HtmlGenericControl divQuickAccessStart = new HtmlGenericControl("div");
            divQuickAccessStart.EnableViewState = false;
            divQuickAccessStart.Attributes.Add("class", "quickAccessStart");
            Controls.Add(divQuickAccessStart);

            HtmlGenericControl divPlaceHolder = new HtmlGenericControl("div");
            divPlaceHolder.EnableViewState = false;
            divPlaceHolder.ID = "PlaceHolder";
            divPlaceHolder.Attributes.Add("class", "quickAccessPlaceHolder");
            if (PlaceHolder != null)
                PlaceHolder.InstantiateIn(divPlaceHolder);
            Controls.Add(divPlaceHolder);

            HtmlGenericControl divQuickAccessEnd = new HtmlGenericControl("div");
            divQuickAccessEnd.EnableViewState = false;
            divQuickAccessEnd.Attributes.Add("class", "quickAccessEnd");
            Controls.Add(divQuickAccessEnd);

            HtmlGenericControl divCustomize = new HtmlGenericControl("div");
            divCustomize.EnableViewState = false;
            divCustomize.ID = "Customize";
            divCustomize.Attributes.Add("class", "quickAccessCustomizeButton");
            Controls.Add(divCustomize);

            HtmlGenericControl divText = new HtmlGenericControl("div");
            divText.EnableViewState = false;
            divText.ID = "Text";
            divText.Attributes.Add("class", "applicationBarText");
            Controls.Add(divText);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Sets the Customize div's onclick from the client script and, with AutoPostBack, a post
        /// back call; for example OnClientCustomizeClick "openMenu()" with AutoPostBack gives
        /// "openMenu();" followed by the post back reference.
        /// </summary>
        protected virtual void RenderClientOnCustomizeClick()
        {
            // Attach the customize script to the app bar client code
            string postBack = string.Empty;
            string customScript = string.Empty;

            HtmlGenericControl customize = this.FindControl("Customize") as HtmlGenericControl;

            // Without a customize menu no onclick is set, matching SetCustomizeButtonState, which
            // hides the button in that case.
            if (!StringUtil.IsNullOrEmpty(this.CustomizeMenuID))
            {
                // The reference targets this control, so the click comes back through
                // RaisePostBackEvent.
                if (AutoPostBack)
                    postBack = this.Page.GetPostBackEventReference(this);

                if (!StringUtil.IsNullOrEmpty(this.OnClientCustomizeClick))
                    customScript = this.OnClientCustomizeClick;

                // With neither a script nor a post back, the div gets no onclick at all.
                if ((!StringUtil.IsNullOrEmpty(customScript)) || (!StringUtil.IsNullOrEmpty(postBack)))
                {
                    // Client code without a closing semicolon gets one, so the post back call
                    // after it stays a statement of its own.
                    if (!StringUtil.IsNullOrEmpty(customScript) && !StringUtil.IsNullOrEmpty(postBack) && !customScript.TrimEnd().EndsWith(";"))
                        customScript += ";";

                    string clientClick = customScript + postBack;
                    customize.Attributes.Add("onclick", clientClick);
                }
            }
        }

        /// <summary>
        /// Runs from RenderContents, which for a RibbonControl happens outside design mode since
        /// GenerateClientMember is always true.
        /// </summary>
        protected override void RegisterClientMemberScript(HtmlTextWriter writer)
        {
            // Render member object to client
            base.RegisterClientMemberScript(writer);

            // Attach client script to close ribbon properly after click
            // Run as a startup script so the client member created during render exists before the
            // handler is attached.
            string script = ClientMemberName + ".attachTabStripEventHandler();";
            // Keyed by UniqueID, so each instance registers a single startup script that calls
            // attachTabStripEventHandler on the client object written by the base call.
            Page.RegisterStartupScript(UniqueID, "<script type='text/javascript'>" + script + "</script>");
        }

        /// <summary>
        /// The three IDs are resolved before base.SaveSharedState so the saved bag holds client
        /// IDs; GetClientID returns an ID unchanged when it is empty or no control with it is
        /// found.
        /// </summary>
        protected override void SaveSharedState()
        {
            if (Page != null)
            {
                string clientID = GetClientID(Page, ApplicationMenuID);
                SharedState["ApplicationMenuID"].Value = clientID;

                clientID = GetClientID(Page, CustomizeMenuID);
                SharedState["CustomizeMenuID"].Value = clientID;

                clientID = GetClientID(Page, RibbonTabStripID);
                SharedState["RibbonTabStripID"].Value = clientID;

                // Here the tab strip is located by RibbonControlFinder, rather than by
                // RibbonTabStripID as in MinimizeRibbon and SerializeContent.
                RibbonControlFinder finder = new RibbonControlFinder(Page);
                RadTabStrip radTabStrip = finder.FindRibbonTabStrip();
                if (radTabStrip != null)
                {
                    if (radTabStrip.MultiPage != null)
                        SharedState["RibbonMultiPageViewID"].Value = radTabStrip.MultiPage.ClientID;
                    // Skipped when nothing is selected, as after minimizing sets SelectedIndex to
                    // -1, so the index recorded earlier survives in shared state and
                    // MinimizeRibbon = false can restore it.
                    if (radTabStrip.SelectedIndex != -1)
                        OriginallySelectedTabIndex = radTabStrip.SelectedTab.Index;
                }
            }

            base.SaveSharedState();
        }

        /// <summary>
        /// Builds "DocumentName - ApplicationName" and drops the separator when either is empty:
        /// "Budget" and "Editor" give "Budget - Editor", only "Editor" gives "Editor", and neither
        /// gives an empty title.
        /// </summary>
        protected virtual void SetText()
        {
            string text = string.Empty;

            if (!StringUtil.IsNullOrEmpty(DocumentName))
                text += DocumentName;

            if (!StringUtil.IsNullOrEmpty(DocumentName) && !StringUtil.IsNullOrEmpty(ApplicationName))
                text += " - ";

            if (!StringUtil.IsNullOrEmpty(ApplicationName))
                text += ApplicationName;

            HtmlGenericControl divText = this.FindControl("Text") as HtmlGenericControl;
            if (divText != null)
                divText.InnerText = text;
        }

        /// <summary>
        /// Does nothing without a page, a tab strip or a multipage.
        /// </summary>
        protected virtual void SetRibbonBarState()
        {
            if (Page != null)
            {
                RibbonControlFinder finder = new RibbonControlFinder(Page);
                RadTabStrip radTabStrip = finder.FindRibbonTabStrip();
                if (radTabStrip != null)
                {
                    // Update the ribbon display based on the state of MinimizeRibbon and RibbonOpen flags
                    RadMultiPage multipage = radTabStrip.MultiPage;

                    // Update the multipage view to either be, not-minimized (when MinimizeRibbon is false),
                    // open and closed (when MinimizeRibbon is true)
                    if (multipage != null)
                    {
                        // Not minimized gives ribbonBar, minimized and open gives ribbonBarFloat,
                        // and minimized and closed gives ribbonBarClosed.
                        if (!MinimizeRibbon)
                        {
                            multipage.CssClass = "ribbonBar";
                        }
                        else
                        {
                            if (RibbonOpen)
                                multipage.CssClass = "ribbonBarFloat";
                            else
                                multipage.CssClass = "ribbonBarClosed";
                        }
                    }
                }
            }
        }

        protected virtual void SetCustomizeButtonState()
        {
            // The button is hidden when no customize menu is set, and the tool tip renders as its
            // title attribute.
            HtmlGenericControl divCustomize = (HtmlGenericControl)this.FindControl("Customize");
            divCustomize.Visible = !StringUtil.IsNullOrEmpty(CustomizeMenuID);
            divCustomize.Attributes.Add("title", CustomizeToolTip);
        }

        /// <summary>
        /// Moves each control queued in PlaceHolderControls into the PlaceHolder div created by
        /// CreateChildControls.
        /// </summary>
        private void AddRuntimeControls()
        {
            HtmlGenericControl divPlaceHolder = this.FindControl("PlaceHolder") as HtmlGenericControl;

            foreach (Control child in PlaceHolderControls)
                divPlaceHolder.Controls.Add(child);
        }

        #endregion

        #region RibbonControl Implementation

        /// <summary>
        /// These attributes follow those written by RibbonControl.SerializeContent; booleans are
        /// written as "True" or "False", which Convert.ToBoolean in Deserialize reads back.
        /// </summary>
        protected override void SerializeContent(XmlWriter writer)
        {
            base.SerializeContent(writer);

            writer.WriteAttributeString("ApplicationName", ApplicationName);
            writer.WriteAttributeString("DocumentName", DocumentName);
            writer.WriteAttributeString("MinimizeRibbon", MinimizeRibbon.ToString());
            writer.WriteAttributeString("RibbonOpen", RibbonOpen.ToString());
            writer.WriteAttributeString("OriginallySelectedTabIndex", OriginallySelectedTabIndex.ToString());

            // SelectedTabIndex is written only when the tab strip is found, and it is -1 when
            // nothing is selected.
            RadTabStrip tabStrip = ControlFinder.FindUniqueControl(Page, RibbonTabStripID) as RadTabStrip;
            if (tabStrip != null)
                writer.WriteAttributeString("SelectedTabIndex", tabStrip.SelectedIndex.ToString());
        }

        /// <summary>
        /// Every attribute is optional, and the order matters: MinimizeRibbon is applied before
        /// RibbonOpen and SelectedTabIndex because its setter can rewrite both.
        /// </summary>
        public override void Deserialize(XmlElement element)
        {
            base.Deserialize(element);

            if (element.HasAttribute("ApplicationName"))
            {
                string value = element.Attributes["ApplicationName"].Value;
                ApplicationName = value;
            }

            if (element.HasAttribute("DocumentName"))
            {
                string value = element.Attributes["DocumentName"].Value;
                DocumentName = value;
            }

            if (element.HasAttribute("MinimizeRibbon"))
            {
                // Convert.ToBoolean and Convert.ToInt32 throw on text that is not a boolean or an
                // integer.
                bool value = Convert.ToBoolean(element.Attributes["MinimizeRibbon"].Value);
                MinimizeRibbon = value;
            }

            if (element.HasAttribute("RibbonOpen"))
            {
                bool value = Convert.ToBoolean(element.Attributes["RibbonOpen"].Value);
                // Applied after MinimizeRibbon so the stored value wins while minimized; when the
                // ribbon is not minimized the setter stores true anyway.
                RibbonOpen = value;
            }

            if (element.HasAttribute("OriginallySelectedTabIndex"))
            {
                int value = Convert.ToInt32(element.Attributes["OriginallySelectedTabIndex"].Value);
                // A restore triggered by MinimizeRibbon above used the index held before this
                // line, not this value.
                OriginallySelectedTabIndex = value;
            }

            if (element.HasAttribute("SelectedTabIndex"))
            {
                RadTabStrip tabStrip = ControlFinder.FindUniqueControl(Page, RibbonTabStripID) as RadTabStrip;
                if (tabStrip != null)
                {
                    int value = Convert.ToInt32(element.Attributes["SelectedTabIndex"].Value);
                    // Applied last, so it overrides any selection made by the MinimizeRibbon
                    // setter, and the multipage is moved to the same index.
                    tabStrip.SelectedIndex = value;

                    if (tabStrip.MultiPage != null)
                        tabStrip.MultiPage.SelectedIndex = value;
                }
            }
        }

        #endregion

        #region IPostBackEventHandler Implementation

        public void RaisePostBackEvent(string eventArgument)
        {
            // The event argument is ignored, so every post back addressed to this control raises
            // CustomizeClick.
            OnCustomizeClick(EventArgs.Empty);
        }

        #endregion

    }
}
