using System.Web.UI;

namespace ValdaRex.Web.UI
{
    public static class ControlFinder
    {
        /// <summary>
        /// Returns the first control with the given ID anywhere below source, across naming
        /// containers; null when there is none or source is null.
        /// </summary>
        public static Control FindUniqueControl(Control source, string id)
        {
            if (source == null)
                return null;

            foreach (Control child in source.Controls)
            {
                if (child.ID == id)
                    return child;

                Control found = FindUniqueControl(child, id);
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}
