namespace ValdaRex.Web.UI.Office2007
{
    /// <summary>
    /// Where a collapsed group's drop down arrow is positioned.
    /// </summary>
    public enum DropDownMenuAlignment
    {
        Left,
        Center,
        Right
    }
}
