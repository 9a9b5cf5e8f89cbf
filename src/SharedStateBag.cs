using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;

namespace ValdaRex.Web.UI
{
    /// <summary>
    /// Named values of a control that travel in its SharedStateHiddenField as a URL-encoded query
    /// string, Name=Value&amp;Name2=Value2, instead of in view state.
    /// </summary>
    public class SharedStateBag
    {

        #region Local Fields

        private Control _parent;
        private List<SharedStateItem> _items = new List<SharedStateItem>();

        #endregion

        /// <summary>
        /// Does not touch parent.Controls, so a control can build its bag in its constructor.
        /// </summary>
        public SharedStateBag(Control parent)
        {
            _parent = parent;
        }

        #region Public Properties

        public Control Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The ID of the hidden field within its parent.
        /// </summary>
        public string SharedStateFieldID
        {
            get { return "SharedState"; }
        }

        /// <summary>
        /// The item with that name, or null.
        /// </summary>
        public SharedStateItem this[string name]
        {
            get { return _items.Find(delegate(SharedStateItem item) { return item.Name == name; }); }
        }

        #endregion

        #region Public Methods

        public void Add(SharedStateItem item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Sets each named item from the posted field, converted to the item's type; unknown names
        /// are ignored, and an empty or absent field changes nothing.
        /// </summary>
        public void Load()
        {
            SharedStateHiddenField field = _parent.FindControl(SharedStateFieldID) as SharedStateHiddenField;
            if (field == null || StringUtil.IsNullOrEmpty(field.Value))
                return;

            NameValueCollection values = HttpUtility.ParseQueryString(field.Value);
            foreach (string name in values.AllKeys)
            {
                SharedStateItem item = this[name];
                if (item != null)
                    item.Value = Convert.ChangeType(values[name], item.Type, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Writes every item, in the order added, into the hidden field.
        /// </summary>
        public void Save()
        {
            StringBuilder text = new StringBuilder();
            foreach (SharedStateItem item in _items)
            {
                if (text.Length > 0)
                    text.Append('&');
                text.Append(HttpUtility.UrlEncode(item.Name)).Append('=');
                text.Append(HttpUtility.UrlEncode(Convert.ToString(item.Value, CultureInfo.InvariantCulture)));
            }

            SharedStateHiddenField field = _parent.FindControl(SharedStateFieldID) as SharedStateHiddenField;
            if (field != null)
                field.Value = text.ToString();
        }

        #endregion

    }
}
