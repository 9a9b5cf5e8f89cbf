/*
 * Application page base class that adds nothing to System.Web.UI.Page.
 */
namespace ValdaRex.Web.UI
{
    public class WebPage : System.Web.UI.Page
    {
        public WebPage()
        {
        }
    }
}
