using System;

namespace ValdaRex.Web.UI
{
    /// <summary>
    /// One named, typed value of a SharedStateBag.
    /// </summary>
    public class SharedStateItem
    {

        #region Local Fields

        private string _name;
        private Type _type;
        private object _value;

        #endregion

        public SharedStateItem(string name, Type type, object value)
        {
            _name = name;
            _type = type;
            _value = value;
        }

        #region Public Properties

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The type a loaded value is converted to.
        /// </summary>
        public Type Type
        {
            get { return _type; }
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        #endregion

    }
}
