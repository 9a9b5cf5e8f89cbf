using System.Web.UI.WebControls;

namespace ValdaRex.Web.UI
{
    /// <summary>
    /// The hidden field that carries a control's shared state; its posted value is loaded before
    /// the control's OnLoad.
    /// </summary>
    public class SharedStateHiddenField : HiddenField
    {
    }
}
