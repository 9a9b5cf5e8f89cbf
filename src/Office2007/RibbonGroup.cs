/*
 * Server control that renders one ribbon group as a span holding two alternative layouts: a
 * collapsed block of divs, built only outside design mode, and an expanded table with a template
 * placeholder, a title and an optional dialog launcher button. CreateChildControls builds the
 * child tree, and OnInit forces it to run early. Each part gets a fixed ID so that
 * FinalizeRender's helper methods can look it up with FindControl and apply widths, text,
 * visibility, images and client onclick scripts. Text, both widths and the expanded and open flags
 * live in SharedState entries registered by the constructor; the other settings are plain fields.
 * A dialog launcher click can post back to RaisePostBackEvent, which raises DialogLauncherClick.
 */
namespace ValdaRex.Web.UI.Office2007
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using ValdaRex.Web.UI;

    /// <summary>
    /// ParseChildren(true) makes nested markup map to properties such as the PlaceHolder template
    /// rather than to child controls.
    /// </summary>
    [ParseChildren(true), ToolboxData("<{0}:RibbonGroup runat=\"server\"></{0}:RibbonGroup>")]
    public class RibbonGroup : RibbonControl, IPostBackEventHandler
    {
        #region Fields

        /// <summary>
        /// Template for the group's content; CreateChildControls instantiates it into the
        /// EPlaceHolder cell each time the tree is built.
        /// </summary>
        private ITemplate _placeHolder = null;
        /// <summary>
        /// Created on first read of PlaceHolderControls; holds controls added from code, which
        /// OnLoad moves into the EPlaceHolder cell at run time.
        /// </summary>
        private ControlCollection _placeHolderControls = null;
        private bool _showDialogLauncher = false;
        private string _dialogLauncherScript = string.Empty;
        private string _dialogLauncherToolTip = string.Empty;
        private bool _autoPostBack = false;
        /// <summary>
        /// Empty falls back to the blank image; see the CollapsedImageUrl getter.
        /// </summary>
        private string _collapsedImageUrl = string.Empty;
        private int _collapseSequence = 0;
        private DropDownMenuAlignment _dropDownMenuAlignment = Office2007.DropDownMenuAlignment.Center;

        #endregion

        #region Constructor(s)

        public RibbonGroup()
            : this(string.Empty)
        {
        }

        public RibbonGroup(string id)
            : this(id, string.Empty)
        {
        }

        /// <summary>
        /// All three constructors end here. The SharedState entries must be registered before Text
        /// is assigned, because the Text setter looks up SharedState by name. Defaults are empty
        /// text, both widths 0, expanded true and open false.
        /// </summary>
        public RibbonGroup(string id, string text)
        {
            this.SharedState.Add(new SharedStateItem("Text", typeof(string), string.Empty));
            this.SharedState.Add(new SharedStateItem("ExpandedWidth", typeof(int), 0));
            this.SharedState.Add(new SharedStateItem("CollapsedWidth", typeof(int), 0));
            this.SharedState.Add(new SharedStateItem("Expanded", typeof(bool), true));
            this.SharedState.Add(new SharedStateItem("Open", typeof(bool), false));

            this.ID = id;
            this.Text = text;
        }

        #endregion

        #region Properties

        [Browsable(false), DefaultValue(null), PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate PlaceHolder
        {
            get { return this._placeHolder; }
            set { this._placeHolder = value; }
        }

        [Browsable(false), DefaultValue(null)]
        public ControlCollection PlaceHolderControls
        {
            // The collection is owned by this control, and repeated reads return the same
            // instance.
            get
            {
                if (this._placeHolderControls == null)
                    this._placeHolderControls = new ControlCollection(this);

                return this._placeHolderControls;
            }
        }

        [Category("Appearance"), Description("Specifies the text to display in the group title."), DefaultValue("")]
        public string Text
        {
            get
            {
                return Convert.ToString(this.SharedState["Text"].Value);
            }
            set
            {
                this.SharedState["Text"].Value = value;
            }
        }

        /// <summary>
        /// Controls both whether the launcher is shown and whether any onclick script is attached
        /// to it.
        /// </summary>
        [Category("Behavior"), Description("Specifies whether the dialog launcher button is dislayed."), DefaultValue(false)]
        public bool ShowDialogLauncher
        {
            get
            {
                return this._showDialogLauncher;
            }
            set
            {
                this._showDialogLauncher = value;
            }
        }

        [Category("Behavior"), Description("Specifies the tool tip to display for the dialog launcher button."), DefaultValue("")]
        public string DialogLauncherToolTip
        {
            get
            {
                return this._dialogLauncherToolTip;
            }
            set
            {
                this._dialogLauncherToolTip = value;
            }
        }

        [Category("Behavior"), Description("Specifies the client code to execute when the dialog laucher button is clicked."), DefaultValue("")]
        public virtual string OnClientDialogLauncherClick
        {
            get { return this._dialogLauncherScript; }
            set { this._dialogLauncherScript = value; }
        }

        /// <summary>
        /// When set, the launcher's onclick ends with a post back to this control, which raises
        /// DialogLauncherClick.
        /// </summary>
        [Category("Behavior"), Description("Specifies whether clicking the dialog launcher button causes a post back."), DefaultValue(false)]
        public bool AutoPostBack
        {
            get { return this._autoPostBack; }
            set { this._autoPostBack = value; }
        }

        [Category("Layout"), Description("Specifies the width (in pixels) of the group when expanded."), DefaultValue(0)]
        public int ExpandedWidth
        {
            get
            {
                // Zero means no width, so at run time SetWidth leaves the expanded item unsized.
                return Convert.ToInt32(this.SharedState["ExpandedWidth"].Value);
            }
            set
            {
                this.SharedState["ExpandedWidth"].Value = value;
            }
        }

        [Category("Appearance"), Description("Specifies the image to display when collapsed. 16x16 pixels.")]
        public string CollapsedImageUrl
        {
            get
            {
                // A null or empty field falls back to the blank image, so the getter never returns
                // an empty string.
                if (StringUtil.IsNullOrEmpty(this._collapsedImageUrl))
                    this._collapsedImageUrl = "~/Office2007Client/Images/Empty.gif";

                return this._collapsedImageUrl;
            }
            set
            {
                if (StringUtil.IsNullOrEmpty(value))
                    value = "~/Office2007Client/Images/Empty.gif";

                // The setter stores the resolved URL; SetCollapsedImage resolves it again when
                // rendering.
                value = base.ResolveUrl(value);

                this._collapsedImageUrl = value;
            }
        }

        [Category("Behavior"), Description("Specifies the order in which the group will be collapsed when the browser is resized."), DefaultValue(0)]
        public int CollapseSequence
        {
            get { return this._collapseSequence; }
            set { this._collapseSequence = value; }
        }

        [Category("Layout"), Description("Specifies the width (in pixels) of the group when collapsed."), DefaultValue(0)]
        public int CollapsedWidth
        {
            get
            {
                // SetWidth applies this to the collapsed container and a value 4 pixels smaller to
                // its inner item.
                return Convert.ToInt32(this.SharedState["CollapsedWidth"].Value);
            }
            set
            {
                this.SharedState["CollapsedWidth"].Value = value;
            }
        }

        /// <summary>
        /// SetDropDownMenu maps this to CSS margins on the collapsed drop-down arrow.
        /// </summary>
        [Category("Appearance"), Description("Specifies where the drop down arrow is positioned when the group is collapsed."), DefaultValue(typeof(DropDownMenuAlignment), "Center")]
        public DropDownMenuAlignment DropDownMenuAlignment
        {
            get { return this._dropDownMenuAlignment; }
            set { this._dropDownMenuAlignment = value; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Applies property values to the child tree built by CreateChildControls after the base
        /// class finishes its own step. The client click scripts are attached only outside design
        /// mode, where the collapsed container exists.
        /// </summary>
        public override void FinalizeRender()
        {
            base.FinalizeRender();

            this.SetWidth();
            this.SetText();
            this.SetDialogLaucherButtonState();
            this.SetExpanded();
            this.SetCollapsedImage();
            this.SetDropDownMenu();

            if (!this.DesignMode)
            {
                this.RenderClientOnDialogLauncherClick();
                this.RenderClientOnCollapsedClick();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by RaisePostBackEvent; fires only when AutoPostBack has put a post back reference
        /// into the launcher's onclick script.
        /// </summary>
        public event EventHandler DialogLauncherClick;

        #endregion

        #region Event Handlers

        /// <summary>
        /// The null check skips the call when no handler is attached.
        /// </summary>
        protected virtual void OnDialogLauncherClick(EventArgs e)
        {
            if (this.DialogLauncherClick != null)
                this.DialogLauncherClick(this, e);
        }

        #endregion

        #region Control Overrides

        /// <summary>
        /// Gets a value indicating which HTML element will be used to render the control.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            // The span is the wrapper that CreateChildControls gives the classes
            // ribbonGroupWrapper and ribbonPart.
            get { return HtmlTextWriterTag.Span; }
        }

        /// <summary>
        /// Read-only here. The value comes from the SharedState entry registered with a default of
        /// true, and SetExpanded uses it to choose which container is visible.
        /// </summary>
        protected virtual bool Expanded
        {
            get
            {
                return Convert.ToBoolean(this.SharedState["Expanded"].Value);
            }
        }

        /// <summary>
        /// Reads the Open SharedState entry, whose default is false.
        /// </summary>
        protected virtual bool Open
        {
            get
            {
                return Convert.ToBoolean(this.SharedState["Open"].Value);
            }
        }

        /// <summary>
        /// Building the children in OnInit means the ID-named parts exist before OnLoad's
        /// AddRuntimeControls and FinalizeRender look them up.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // HACK: Had to force this to get around issues with EnsureChildControls.
            this.EnsureChildControls();
        }

        /// <summary>
        /// Controls added through PlaceHolderControls reach the expanded placeholder cell only at
        /// run time; the designer shows just the template content.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!this.DesignMode)
                this.AddRuntimeControls();
        }

        /// <summary>
        /// Builds both layouts under this span. The collapsed block is skipped in design mode, so
        /// lookups of C, CItem, CImage, CText and CDropDownMenuImage return null there. The helpers
        /// either check for null or run only outside design mode.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.ClearControls();

			// Container;
            this.Attributes.Add("class", "ribbonGroupWrapper ribbonPart");

            #region Collapsed

            if (!this.DesignMode)
            {
                HtmlGenericControl cContainer = new HtmlGenericControl("div");
                cContainer.ID = "C";
                cContainer.Attributes.Add("class", "ribbonGroupContainerCollapsed ribbonPart");
                // ToolTip is read while the tree is built, which OnInit forces early, so the title
                // carries the ToolTip value from that point.
                cContainer.Attributes.Add("title", this.ToolTip);
                this.Controls.Add(cContainer);

                HtmlGenericControl cStart = new HtmlGenericControl("div");
                // The inner parts keep no view state. Those that carry per-request values (CItem,
                // CImage, CText and CDropDownMenuImage) get them again from FinalizeRender.
                cStart.EnableViewState = false;
                cStart.ID = "CStart";
                cStart.Attributes.Add("class", "ribbonGroupCollapsedStart ribbonPart");
                cContainer.Controls.Add(cStart);

                HtmlGenericControl cItem = new HtmlGenericControl("div");
                cItem.EnableViewState = false;
                cItem.ID = "CItem";
                cItem.Attributes.Add("class", "ribbonGroupCollapsedItem ribbonPart");
                cContainer.Controls.Add(cItem);

                HtmlGenericControl cImageContainer = new HtmlGenericControl("div");
                cImageContainer.EnableViewState = false;
                cImageContainer.ID = "CImageContainer";
                cImageContainer.Attributes.Add("class", "ribbonGroupCollapsedImageContainer ribbonPart");
                cItem.Controls.Add(cImageContainer);

                HtmlImage cImage = new HtmlImage();
                cImage.EnableViewState = false;
                cImage.ID = "CImage";
                cImage.Attributes.Add("class", "ribbonGroupCollapsedImage ribbonPart");
                cImageContainer.Controls.Add(cImage);

                HtmlGenericControl cText = new HtmlGenericControl("div");
                cText.EnableViewState = false;
                cText.ID = "CText";
                cText.Attributes.Add("class", "ribbonGroupCollapsedText ribbonPart");
                cItem.Controls.Add(cText);

                // SetDropDownMenu assigns the arrow's class and margin style later.
                HtmlGenericControl cDdmImage = new HtmlGenericControl("div");
                cDdmImage.EnableViewState = false;
                cDdmImage.ID = "CDropDownMenuImage";
                cItem.Controls.Add(cDdmImage);

                HtmlGenericControl cEnd = new HtmlGenericControl("div");
                cEnd.EnableViewState = false;
                cEnd.ID = "CEnd";
                cEnd.Attributes.Add("class", "ribbonGroupCollapsedEnd ribbonPart");
                cContainer.Controls.Add(cEnd);
            }

            #endregion

            #region Expanded
            // The expanded layout is an outer one-row table of start, item and end cells. The item
            // cell holds a nested table whose first row is the content placeholder and whose
            // second row is the title with the dialog launcher.
            HtmlGenericControl eContainer = new HtmlGenericControl("div");
            eContainer.ID = "E";
            eContainer.Attributes.Add("class", "ribbonGroupContainer ribbonPart");
            eContainer.Attributes.Add("title", this.ToolTip);
            this.Controls.Add(eContainer);

            Table t1 = new Table();
            t1.CellPadding = 0;
            t1.CellSpacing = 0;
            eContainer.Controls.Add(t1);

            TableRow tr1 = new TableRow();
            t1.Rows.Add(tr1);

            TableCell tc1 = new TableCell();
            tr1.Cells.Add(tc1);

            HtmlGenericControl eStart = new HtmlGenericControl("div");
            eStart.EnableViewState = false;
            eStart.ID = "EStart";
            eStart.Attributes.Add("class", "ribbonGroupStart ribbonPart");
            tc1.Controls.Add(eStart);

            TableCell tc2 = new TableCell();
            // nowrap keeps the group's contents on one line inside the item cell.
            tc2.Attributes.Add("nowrap", "nowrap");
            tr1.Cells.Add(tc2);

            HtmlGenericControl eItem = new HtmlGenericControl("div");
            eItem.EnableViewState = false;
            eItem.ID = "EItem";
            eItem.Attributes.Add("class", "ribbonGroupItem ribbonPart");
            tc2.Controls.Add(eItem);

            Table t2 = new Table();
            t2.CellPadding = 0;
            t2.CellSpacing = 0;

            TableRow tr2 = new TableRow();
            t2.Rows.Add(tr2);

            TableCell tc3 = new TableCell();
            // SetWidth in design mode and AddRuntimeControls find this cell by its ID.
            tc3.ID = "EPlaceHolder";
            tc3.Attributes.Add("nowrap", "nowrap");
            tc3.CssClass = "ribbonGroupPlaceHolder ribbonPart";
            tr2.Cells.Add(tc3);

            // The template is instantiated into a fresh plain Control that is placed in the cell.
            // Without a template the cell stays empty until AddRuntimeControls runs.
            if (this.PlaceHolder != null)
            {
                Control c = new Control();
                this.PlaceHolder.InstantiateIn(c);
                tc3.Controls.Add(c);
            }

            TableRow tr3 = new TableRow();
            t2.Rows.Add(tr3);

            TableCell tc4 = new TableCell();
            tr3.Cells.Add(tc4);

            HtmlGenericControl eTextContainer = new HtmlGenericControl("div");
            eTextContainer.Attributes.Add("class", "ribbonGroupTextContainer");
            tc4.Controls.Add(eTextContainer);

            // SetDialogLaucherButtonState hides this unless ShowDialogLauncher is set; its onclick
            // comes from RenderClientOnDialogLauncherClick.
            HtmlGenericControl eDialogLauncher = new HtmlGenericControl("div");
            eDialogLauncher.ID = "EDialogLauncher";
            eDialogLauncher.Attributes.Add("class", "ribbonGroupDialogLauncher");
            eTextContainer.Controls.Add(eDialogLauncher);

            HtmlGenericControl eText = new HtmlGenericControl("div");
            eText.ID = "EText";
            eText.Attributes.Add("class", "ribbonGroupText ribbonPart");
            eTextContainer.Controls.Add(eText);

            eItem.Controls.Add(t2);

            TableCell tc5 = new TableCell();
            // This is the third cell of the outer row, after the start and item cells.
            tr1.Controls.Add(tc5);

            HtmlGenericControl eEnd = new HtmlGenericControl("div");
            eEnd.EnableViewState = false;
            eEnd.ID = "EEnd";
            eEnd.Attributes.Add("class", "ribbonGroupEnd ribbonPart");
            tc5.Controls.Add(eEnd);
            #endregion
        }

        /// <summary>
        /// Builds the launcher's onclick from the client script and, with AutoPostBack, a post back
        /// reference to this control; with neither, no onclick is added. Example: script
        /// "showDialog()" with AutoPostBack gives "showDialog();" followed by the post back call.
        /// </summary>
        protected virtual void RenderClientOnDialogLauncherClick()
        {
            if (this.ShowDialogLauncher)
            {
                string postBack = string.Empty;
                string functCode = string.Empty;

                HtmlGenericControl eDlButton = this.FindControl("EDialogLauncher") as HtmlGenericControl;

                // The reference targets this control, so the post back reaches RaisePostBackEvent.
                if (this.AutoPostBack)
                    postBack = this.Page.GetPostBackEventReference(this);

                if (!StringUtil.IsNullOrEmpty(this.OnClientDialogLauncherClick))
                    functCode = this.OnClientDialogLauncherClick;

                if (!StringUtil.IsNullOrEmpty(functCode) || !StringUtil.IsNullOrEmpty(postBack))
                {
                    // Client code is placed directly before the post back call, so it runs first;
                    // a return statement in it keeps the post back from running.
                    // Client code without a closing semicolon gets one, so the post back call
                    // after it stays a statement of its own.
                    if (!StringUtil.IsNullOrEmpty(functCode) && !StringUtil.IsNullOrEmpty(postBack) && !functCode.TrimEnd().EndsWith(";"))
                        functCode += ";";

                    string script = functCode + postBack;

                    eDlButton.Attributes.Add("onclick", script);
                }
            }
        }

        /// <summary>
        /// Clicking the collapsed container calls collapsedClicked on the client object named by
        /// ClientMemberName and passes the browser event. Called only outside design mode, since C
        /// exists only there.
        /// </summary>
        protected virtual void RenderClientOnCollapsedClick()
        {
            HtmlGenericControl groupContainer = this.FindControl("C") as HtmlGenericControl;

            string script = this.ClientMemberName + ".collapsedClicked(event);";

            groupContainer.Attributes.Add("onclick", script);
        }

        /// <summary>
        /// At run time the control's own Width is cleared and ExpandedWidth drives the size; in
        /// design mode the Width set in the designer is used. The applied width is 5 pixels less,
        /// so ExpandedWidth 120 gives EItem 115px, while any value of 4 or less gives 0px. In
        /// design mode the width goes to the EPlaceHolder cell instead of EItem.
        /// </summary>
        protected virtual void SetWidth()
        {
            Unit width = this.Width;

            if (!this.DesignMode)
            {
                // Clearing Width keeps the outer span from carrying the size, so only the inner
                // item is sized.
                this.Width = Unit.Empty;

                width = Unit.Empty;

                if (this.ExpandedWidth != 0)
                    width = new Unit(this.ExpandedWidth);
            }

            if (!width.IsEmpty)
            {
                int w = 0;

                if (width.Value > 4)
                    w = Convert.ToInt32(width.Value) - 5;

                if (this.DesignMode)
                {
                    TableCell placeHolder = this.FindControl("EPlaceHolder") as TableCell;

                    placeHolder.Style.Add("width", w.ToString() + "px");
                }
                else 
                {
                    HtmlGenericControl eItem = this.FindControl("EItem") as HtmlGenericControl;

                    eItem.Style.Add("width", w.ToString() + "px");
                }
            }

            if (!this.DesignMode)
            {
                HtmlGenericControl cContainer = this.FindControl("C") as HtmlGenericControl;
                HtmlGenericControl cItem = this.FindControl("CItem") as HtmlGenericControl;

                // At run time the collapsed sizes are written even when CollapsedWidth is 0. A
                // value of 60 gives C 60px and CItem 56px.
                cContainer.Style.Add("width", this.CollapsedWidth.ToString() + "px");
                cItem.Style.Add("width", (this.CollapsedWidth - 4).ToString() + "px");
            }
        }

        /// <summary>
        /// Both titles show the same Text, and InnerText HTML-encodes it. The collapsed title is
        /// absent in design mode, hence the null checks.
        /// </summary>
        protected virtual void SetText()
        {
            HtmlGenericControl eText = this.FindControl("EText") as HtmlGenericControl;

            if (eText != null)
                eText.InnerText = this.Text;

            HtmlGenericControl cText = this.FindControl("CText") as HtmlGenericControl;

            if (cText != null)
                cText.InnerText = this.Text;
        }

        /// <summary>
        /// CImage exists only at run time. The URL from CollapsedImageUrl, the blank image by
        /// default, is resolved before being written to src.
        /// </summary>
        protected virtual void SetCollapsedImage()
        {
            HtmlImage cImage = this.FindControl("CImage") as HtmlImage;

            if (cImage != null)
                cImage.Src = base.ResolveUrl(this.CollapsedImageUrl);
        }

        /// <summary>
        /// Sets the state of the dialog launcher button.
        /// </summary>
        private void SetDialogLaucherButtonState()
        {
            // This also runs in design mode, so the designer hides the launcher too when
            // ShowDialogLauncher is false.
            HtmlGenericControl dlButton = this.FindControl("EDialogLauncher") as HtmlGenericControl;

            dlButton.Visible = this.ShowDialogLauncher;

            dlButton.Attributes.Add("title", this.DialogLauncherToolTip);
        }
        
        /// <summary>
        /// Sets the expanded state for the control.
        /// </summary>
        private void SetExpanded()
        {
            // E exists in both modes but C only at run time, hence the null check on C alone.
            // Expanded true shows E and hides C; false does the reverse.
            HtmlGenericControl eContainer = this.FindControl("E") as HtmlGenericControl;
            HtmlGenericControl cContainer = this.FindControl("C") as HtmlGenericControl;
 
            eContainer.Style.Add("display", (this.Expanded) ? "block" : "none");

            if (cContainer != null)
                cContainer.Style.Add("display", (this.Expanded) ? "none" : "block");
        }

        /// <summary>
        /// Left and Right pin the arrow 4px from that side with auto on the other side; Center uses
        /// auto on both sides to centre the arrow.
        /// </summary>
        protected virtual void SetDropDownMenu()
        {
            HtmlGenericControl cDdmImage = this.FindControl("CDropDownMenuImage") as HtmlGenericControl;

            if (cDdmImage != null)
            {
                cDdmImage.Attributes.Add("class", "ribbonGroupDropDownMenuArrow ribbonPart");

                string align = null;

                switch (this.DropDownMenuAlignment)
                {
                    case Office2007.DropDownMenuAlignment.Left:
                        align = "margin-left: 4px; margin-right: auto;";
                        break;
                    case Office2007.DropDownMenuAlignment.Center:
                        align = "margin-left: auto; margin-right: auto;";
                        break;
                    case Office2007.DropDownMenuAlignment.Right:
                        align = "margin-left: auto; margin-right: 4px;";
                        break;
                }

                cDdmImage.Attributes.Add("style", align);
            }
        }

        /// <summary>
        /// Moves each control from PlaceHolderControls into the EPlaceHolder cell, after any
        /// template content already there.
        /// </summary>
        private void AddRuntimeControls()
        {
            TableCell placeHolder = this.FindControl("EPlaceHolder") as TableCell;

            foreach (Control c in this.PlaceHolderControls)
                placeHolder.Controls.Add(c);
        }

        #endregion
        
        #region IPostBackEventHandler Members

        /// <summary>
        /// The event argument is ignored, because the dialog launcher click is the only post back
        /// this control emits.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            this.OnDialogLauncherClick(EventArgs.Empty);
        }

        #endregion
    }
}
