// Stand-in for Telerik's RadMultiPage (the commercial suite is not available here): a plain
// container that renders its child content inside its own tag with its CssClass.
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
    [ParseChildren(false)]
    public class RadMultiPage : WebControl
    {
        /// <summary>
        /// Kept across postbacks in view state.
        /// </summary>
        [DefaultValue(0)]
        public int SelectedIndex
        {
            get { object value = ViewState["SelectedIndex"]; return value == null ? 0 : (int)value; }
            set { ViewState["SelectedIndex"] = value; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }
    }
}
