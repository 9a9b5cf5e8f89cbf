// Stand-in for Telerik's RadTabStrip (the commercial suite is not available here): a plain,
// server-side tab strip with the members this project calls and what markup needs to fill them.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
    /// <summary>
    /// Renders its tab texts, the selected one marked with the class "selected".
    /// </summary>
    [ParseChildren(true)]
    public class RadTabStrip : WebControl
    {
        private TabCollection _tabs = new TabCollection();

        /// <summary>
        /// The selected tab's index, -1 for none; kept across postbacks in view state.
        /// </summary>
        [DefaultValue(-1)]
        public int SelectedIndex
        {
            get { object value = ViewState["SelectedIndex"]; return value == null ? -1 : (int)value; }
            set { ViewState["SelectedIndex"] = value; }
        }

        public Tab SelectedTab
        {
            get { return SelectedIndex >= 0 && SelectedIndex < _tabs.Count ? _tabs[SelectedIndex] : null; }
        }

        [DefaultValue("")]
        public string MultiPageID
        {
            get { return (string)ViewState["MultiPageID"] ?? string.Empty; }
            set { ViewState["MultiPageID"] = value; }
        }

        /// <summary>
        /// The RadMultiPage named by MultiPageID in this control's naming container, or null.
        /// </summary>
        public RadMultiPage MultiPage
        {
            get { return string.IsNullOrEmpty(MultiPageID) ? null : NamingContainer.FindControl(MultiPageID) as RadMultiPage; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabCollection Tabs
        {
            get { return _tabs; }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Tab tab in _tabs)
            {
                if (tab.Index == SelectedIndex)
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                writer.WriteEncodedText(tab.Text);
                writer.RenderEndTag();
            }
        }
    }

    public class Tab
    {
        internal TabCollection Owner;

        [DefaultValue("")]
        public string Text { get; set; }

        /// <summary>
        /// The tab's position in its strip.
        /// </summary>
        public int Index
        {
            get { return Owner == null ? -1 : Owner.IndexOf(this); }
        }
    }

    public class TabCollection : Collection<Tab>
    {
        protected override void InsertItem(int index, Tab item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }
    }
}
