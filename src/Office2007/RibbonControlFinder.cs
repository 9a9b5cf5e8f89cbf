using System.Web.UI;
using Telerik.WebControls;

namespace ValdaRex.Web.UI.Office2007
{
    /// <summary>
    /// Finds the parts of the ribbon on a page.
    /// </summary>
    public class RibbonControlFinder
    {
        private Page _page;

        public RibbonControlFinder(Page page)
        {
            _page = page;
        }

        /// <summary>
        /// The first RadTabStrip in the page's control tree, or null.
        /// </summary>
        public RadTabStrip FindRibbonTabStrip()
        {
            return FindTabStrip(_page);
        }

        private static RadTabStrip FindTabStrip(Control source)
        {
            foreach (Control child in source.Controls)
            {
                RadTabStrip found = (child as RadTabStrip) ?? FindTabStrip(child);
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}
