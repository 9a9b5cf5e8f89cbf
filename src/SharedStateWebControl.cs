using System;
using System.Collections.Generic;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.ComponentModel;

namespace ValdaRex.Web.UI
{
    /// <summary>
    /// Adds a state bag kept in its own hidden field instead of view state, plus an optional
    /// client-side script object named after the control.
    /// </summary>
    public class SharedStateWebControl : MyWebControl
    {

        #region Local Fields

        private bool _enableSharedState = true;
        private SharedStateBag _sharedState = null;

        private bool _generateClientMember = false;
        private string _clientMemberName = string.Empty;

        #endregion

        public SharedStateWebControl()
        {
        }

        #region Public Properties

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool EnableSharedState
        {
            get { return _enableSharedState; }
            set { _enableSharedState = value; }
        }

        /// <summary>
        /// Specifies whether to client member code is generated.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public virtual bool GenerateClientMember
        {
            get { return _generateClientMember; }
            set { _generateClientMember = value; }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        public string ClientMemberName
        {
            get { return _clientMemberName; }
            set { _clientMemberName = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Finalizes the rendering of the control by updating the shared state
        /// and/or marshalling data onto the web page as required.  This method
        /// should be called in the PreRender event of the page.
        /// </summary>
        public virtual void FinalizeRender()
        {
        }

        #endregion

        #region MyWebControl Implementation

        /// <summary>
        /// Created lazily on first use, so a derived constructor can register its items before any
        /// page event runs.
        /// </summary>
        protected virtual SharedStateBag SharedState
        {
            get
            {
                if (_sharedState == null)
                    _sharedState = new SharedStateBag(this);

                return _sharedState;
            }
            set
            {
                // A bag may only belong to the control that owns it; passing null is allowed and
                // leads the getter to build a fresh bag.
                if ((value != null) && (value.Parent != this))
                {
                    String message = "The parent of the shared state bag must be the same as the control it is added to.";
                    throw new ArgumentException(message, "SharedState");
                }
                _sharedState = value;
            }
        }

        /// <summary>
        /// Meauser an estimated size of the string passed in based on the control font size specified
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <returns>Returns the estimated size of the string</returns>
        protected Size MeasureString(string text, Font font)
        {
            SizeF ret = new SizeF();
            // Measures at two points above the control's font size as a margin, e.g. a 10pt font
            // is measured at 12pt.
            float fSize = font.Size + 2;

            //use the default font name if not specified
            using (Font f = new Font(font.Name, fSize))
            // A small bitmap is only needed to obtain a Graphics object; the result does not
            // depend on its size.
            using (Bitmap image = new Bitmap(8, 8))
            using (Graphics g = Graphics.FromImage(image))
            {
                ret = g.MeasureString(text, f);
            }

            return ret.ToSize();
        }

        /// <summary>
        /// Returns the size of the rendered string based on wrapping conditions
        /// </summary>
        /// <param name="text"></param>
        /// <param name="font"></param>
        /// <returns></returns>
        protected Size MeasureWrappedString(string text, Font font)
        {
            Size ret = Size.Empty;
            string[] wrappedStrings = GetWrappedTextCombinations(text);

            foreach (string s in wrappedStrings)
            {
                Size curSize = MeasureString(s, font);

                // Size.Empty marks "nothing measured yet"; a text whose measured size is empty is
                // also replaced by the next one.
                if (ret == Size.Empty || curSize.Width < ret.Width)
                    ret = curSize;
            }

            return ret;
        }

        /// <summary>
        /// Returns one entry per space, each split into two lines at that space, or the whole text
        /// alone when it has no space; null is treated as empty.
        /// </summary>
        private string[] GetWrappedTextCombinations(string text)
        {
            //We support a max of 2 line to wrap to for text, we always attempt to wrap the items to 2 lines
            string[] ret = new string[0];
            if (text == null)
                text = string.Empty;

            IList wrapCharIndex = new ArrayList();

            /*
             * This is a bit of an kludge. We don't know how tab-strip is deciding to wrap text or even if 
             * it is a good wrap or a bad one but we need to know how much space we need for a tab so we
             * are just going to decide for it. We compute all the combinations of wrapping along word iindexes
             * and leave the tab strip deal as it may.
             */

            //First find the wrappable indexes inside the strings
            for (int i = 0; i < text.Length; i++)
            {
                // Reset on every pass, so each space counts as a wrap point, runs of spaces
                // included.
                char lastChar = '\0';
                char currentChar = text[i];

                if (currentChar == ' ' && lastChar != ' ')
                    wrapCharIndex.Add(i);

                lastChar = currentChar;
            }

            //if we didn't find any wrappable characters then just return the single string
            if (wrapCharIndex.Count == 0)
            {
                ret = new string[] { text };
            }
            else
            {
                ArrayList strings = new ArrayList();

                for (int i = 0; i < wrapCharIndex.Count; i++)
                {
                    string string1 = text.Substring(0, (int)wrapCharIndex[i]).Trim();

                    //the tabstrip wraps words, we don't break them so we don't use the index number here
                    //so, normal mode: "This text wraps", strings: "This text" "wraps"
                    //but when we don't have appropriate wrap characters like an &: 
                    //"&Rendered" strings: "R" "endered"
                    string string2 = text.Substring((int)wrapCharIndex[i]).Trim();

                    string combinedString = string1 + Environment.NewLine + string2;
                    strings.Add(combinedString);
                }
                ret = (string[])strings.ToArray(typeof(string));
            }
            return ret;
        }


        /// <summary>
        /// The hidden field must be in the tree during Init so its posted value exists before
        /// LoadSharedState runs in OnLoad.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Add a shared state hidden field if enabled.  It must be created in the Init event,
            // as the view state is ignroed, instead maintaining the own state hidden field.
            if (EnableSharedState)
            {
                SharedStateHiddenField hidden = new SharedStateHiddenField();
                hidden.ID = SharedState.SharedStateFieldID;
                hidden.EnableViewState = false;
                Controls.Add(hidden);
            }

            // Default member name is the ID with a lowercased first letter and an underscore, e.g.
            // "AppBar" becomes "_appBar"; a control without an ID gets none.
            if (_clientMemberName == string.Empty && !StringUtil.IsNullOrEmpty(ID))
                ClientMemberName = "_" + Char.ToLower(ID[0]) + ID.Substring(1);
        }

        /// <summary>
        /// Loading before base.OnLoad lets Load handlers, including derived overrides that call
        /// base first, read the posted state.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Load the shared state after the control loads to ensure control
            // state is registered (viewstate postback events and such)
            LoadSharedState();
            base.OnLoad(e);
        }

        /// <summary>
        /// Saving before FinalizeRender means derived controls finalize using the values that were
        /// just written to the hidden field.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            // Save the shared state after the control renders but before the page
            // renders so that the hidden field state is updated properly
            if (EnableSharedState)
                SaveSharedState();

            // Finalize the rendering of the control
            FinalizeRender();

            // Complete the event as expected
            base.OnPreRender(e);
        }

        /// <summary>
        /// Runs backwards so removing a child does not shift the indexes not yet visited; the
        /// shared state hidden field is kept so its state survives a rebuild.
        /// </summary>
        protected virtual void ClearControls()
        {
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Control child = Controls[i];
                if (!(child is SharedStateHiddenField))
                    Controls.Remove(child);
            }
        }

        /// <summary>
        /// Resolves a server ID to its client ID; an unknown ID, or a null source, gives the input
        /// ID back unchanged.
        /// </summary>
        protected virtual string GetClientID(Control source, string id)
        {
            string clientID = id;

            if (source != null && !StringUtil.IsNullOrEmpty(id))
            {
                Control target = ControlFinder.FindUniqueControl(source, id);
                if (target != null)
                    clientID = target.ClientID;
            }

            return clientID;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);

            // The script is written inside the control's own tag, after its children.
            if (!DesignMode && GenerateClientMember)
                RegisterClientMemberScript(writer);
        }

        protected virtual void RegisterClientMemberScript(HtmlTextWriter writer)
        {
            if (StringUtil.IsNullOrEmpty(ID))
            {
                string error = "The control must have an ID in order to create a client member variable.";
                throw new InvalidOperationException(error);
            }

            if (StringUtil.IsNullOrEmpty(ClientMemberName))
            {
                string error = "The control must have a client member name assigned.";
                throw new InvalidOperationException(error);
            }

            string controlName = GetType().Name;
            // The client constructor has the same name as the server class, so derived classes
            // need a matching client-side type.
            string script = "<script language=\"javascript\" type=\"text/javascript\">" + ClientMemberName + " = new " + controlName +
                "(\"" + ClientID + "\");</script>";
            writer.Write(script);
        }

        protected virtual void LoadSharedState()
        {
            SharedState.Load();
        }

        protected virtual void SaveSharedState()
        {
            SharedState.Save();
        }

        #endregion

    }
}
