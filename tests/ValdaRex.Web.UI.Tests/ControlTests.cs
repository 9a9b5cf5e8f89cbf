/*
 * Tests ribbon controls directly on in-memory Page objects: the XML round trip of an application
 * bar, the rule tying RibbonOpen to MinimizeRibbon, the wrapping of measured text, and two cases
 * that must throw. Nested subclasses expose protected members, OriginallySelectedTabIndex and the
 * two string measuring methods, so the tests can set and read them. OnPage gives each control a
 * parent page before it is used. Serialized turns a control's XML output back into an element, the
 * form that Deserialize takes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Web.UI;
using System.Xml;
using ValdaRex.Web.UI;
using ValdaRex.Web.UI.Office2007;
using Xunit;

namespace ValdaRex.Web.UI.Tests
{
    /// <summary>
    /// The jobs that need no served page.
    /// </summary>
    public class ControlTests
    {
        /// <summary>
        /// Exposes the protected OriginallySelectedTabIndex as a public property, so the round-trip
        /// test can set it before serializing and check it afterwards.
        /// </summary>
        private class TabIndexBar : ApplicationBar
        {
            public int OriginalTabIndex
            {
                get { return OriginallySelectedTabIndex; }
                set { OriginallySelectedTabIndex = value; }
            }
        }

        /// <summary>
        /// Makes MeasureString and MeasureWrappedString callable from the tests, both with the
        /// system default font.
        /// </summary>
        private class MeasuringControl : SharedStateWebControl
        {
            public Size Measure(string text) { return MeasureString(text, SystemFonts.DefaultFont); }
            public Size MeasureWrapped(string text) { return MeasureWrappedString(text, SystemFonts.DefaultFont); }
        }

        /// <summary>
        /// Adds the control to a new Page and returns it, so the control has a parent page before
        /// it is used; each call builds its own page.
        /// </summary>
        private static T OnPage<T>(T control) where T : Control
        {
            new Page().Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Writes the control's XML into a string, then parses that text into a new document and
        /// returns its root element.
        /// </summary>
        private static XmlElement Serialized(RibbonControl control)
        {
            StringWriter text = new StringWriter();
            // Disposing the writer before the text is read flushes all of its buffered output into
            // the StringWriter.
            using (XmlWriter writer = XmlWriter.Create(text))
                control.Serialize(writer);
            XmlDocument document = new XmlDocument();
            document.LoadXml(text.ToString());
            return document.DocumentElement;
        }

        [Fact]
        public void SerializeThenDeserializeRestoresTheApplicationBar()
        {
            // Enabled = false is set here, so a restored bar that reports false must have taken
            // that value from the XML rather than from a default.
            TabIndexBar bar = OnPage(new TabIndexBar { ID = "AppBar", ApplicationName = "Editor", DocumentName = "Report1", Enabled = false });
            bar.MinimizeRibbon = true;
            bar.RibbonOpen = true;
            bar.OriginalTabIndex = 1;

            // A second bar on its own page, with the same ID; every value asserted below must come
            // from the element.
            TabIndexBar restored = OnPage(new TabIndexBar { ID = "AppBar" });
            restored.Deserialize(Serialized(bar));

            Assert.Equal("Editor", restored.ApplicationName);
            Assert.Equal("Report1", restored.DocumentName);
            Assert.True(restored.MinimizeRibbon);
            Assert.True(restored.RibbonOpen);
            Assert.Equal(1, restored.OriginalTabIndex);
            Assert.False(restored.Enabled);
        }

        [Fact]
        public void RibbonStaysOpenUnlessMinimized()
        {
            ApplicationBar bar = OnPage(new ApplicationBar());
            // Without MinimizeRibbon, setting RibbonOpen to false is expected to have no effect.
            bar.RibbonOpen = false;
            Assert.True(bar.RibbonOpen);

            // Once the ribbon is minimized, the setter is expected to take effect: setting true
            // and then false leaves it false.
            bar.MinimizeRibbon = true;
            bar.RibbonOpen = true;
            bar.RibbonOpen = false;
            Assert.False(bar.RibbonOpen);
        }

        [Fact]
        public void DeserializeThrowsOnABadEnabledValue()
        {
            XmlDocument document = new XmlDocument();
            // Enabled must parse as a Boolean, so "maybe" is expected to make Deserialize throw a
            // FormatException.
            document.LoadXml("<RibbonControl Enabled=\"maybe\" />");

            Assert.Throws<FormatException>(() => OnPage(new ApplicationBar()).Deserialize(document.DocumentElement));
        }

        [Fact]
        public void RibbonControlsAlwaysGenerateAClientMember()
        {
            // A RibbonGroup is expected to refuse a false GenerateClientMember with a
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => new RibbonGroup().GenerateClientMember = false);
        }

        [Fact]
        public void MeasureWrappedStringTakesTheNarrowestTwoLineSplit()
        {
            MeasuringControl control = new MeasuringControl();
            // Measures both ways of splitting the three words into two lines; the wrapped measure
            // must equal whichever of the two is narrower.
            Size first = control.Measure("Paste" + Environment.NewLine + "Special Options");
            Size second = control.Measure("Paste Special" + Environment.NewLine + "Options");

            Assert.Equal(first.Width < second.Width ? first : second, control.MeasureWrapped("Paste Special Options"));
            // A single word cannot be split, so its wrapped measure must equal its plain one.
            Assert.Equal(control.Measure("Clipboard"), control.MeasureWrapped("Clipboard"));
        }
    }
}
