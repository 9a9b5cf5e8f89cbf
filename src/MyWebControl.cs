using System.Web.UI;
using System.Web.UI.WebControls;

namespace ValdaRex.Web.UI
{
    /// <summary>
    /// Base for the composite controls here: child controls are built on first access to Controls,
    /// DataBind or Render, so callers never see an empty collection.
    /// </summary>
    public class MyWebControl : WebControl, INamingContainer
    {
        public virtual bool DesignMode
        {
            get { return false; }
        }

        public override void DataBind()
        {
            // Ensure controls are created before databinding is attempted
            EnsureChildControls();

            // Continue on databinding as expected
            base.DataBind();
        }

        protected override void Render(HtmlTextWriter w)
        {
            // Ensure controls are created before the control is rendered
            EnsureChildControls();

            // Continue on rendering as expected
            base.Render(w);
        }

        protected virtual void RecreateChildControls()
        {
            CreateChildControls();
        }

        /// <summary>
        /// Every read of Controls builds the children first, so code that touches Controls early
        /// (such as OnInit adding the hidden field) gets the created tree.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                EnsureChildControls();
                return base.Controls;
            }
        }
    }
}
