/*
 * Base for the ribbon controls: it forces a client-side object to be generated and defines an XML
 * round trip. Serialize wraps the attributes written by SerializeContent in a RibbonControl
 * element, and Deserialize reads them back. Subclasses add their own state by overriding
 * SerializeContent and Deserialize.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Xml;

namespace ValdaRex.Web.UI.Office2007
{

    public class RibbonControl : SharedStateWebControl
    {

        public RibbonControl()
            : base()
        {
        }

        #region SharedStateWebControl Implementation

        [Category("Behavior"), Description("Specifies whether a client-side button object is created.")]
        [DefaultValue(true)]
        public override bool GenerateClientMember
        {
            // The getter always returns true; assigning true is accepted and ignored, while
            // assigning false throws.
            get { return true; }
            set
            {
                if (!value)
                {
                    String message = "GenerateClientMember must be set to true for this control to function correctly.";
                    throw new NotSupportedException(message);
                }
            }
        }

        #endregion

        #region Public Methods

        public virtual void Serialize(XmlWriter writer)
        {
            // Attributes added by subclass overrides of SerializeContent land in this same
            // element.
            writer.WriteStartElement("RibbonControl");
            SerializeContent(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only Enabled is restored here, and a missing attribute leaves the property unchanged.
        /// </summary>
        public virtual void Deserialize(XmlElement element)
        {
            // Restore local properties from xml
            if (element.HasAttribute("Enabled"))
            {
                string value = element.Attributes["Enabled"].Value;
                Enabled = Convert.ToBoolean(value);
            }
        }

        #endregion

        #region Protected Methods

        protected virtual void SerializeContent(XmlWriter writer)
        {
            // Type holds the runtime class name, so a subclass writes its own name, such as
            // ApplicationBar.
            writer.WriteAttributeString("Type", GetType().Name);
            writer.WriteAttributeString("ID", ID);
            writer.WriteAttributeString("UniqueID", UniqueID);
            writer.WriteAttributeString("Enabled", Enabled.ToString());
        }

        #endregion

    }
}
