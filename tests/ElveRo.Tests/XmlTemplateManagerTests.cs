/*
 * Checks that a device's property data, merged with its CPU template into full properties and
 * edited there, splits back into data owned by the device document that differs from the original
 * only in the edited value.
 */
using System.Xml;
using ElveRo.PG5.XMLTools;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// The property values the device document keeps apart from their template.
    /// </summary>
    // DevTool works on one static device: the tests using it run one after the other.
    [Collection("DevTool")]
    public class XmlTemplateManagerTests
    {
        private const string Device = "pcd3.controller.pcd3m5540";

        [Fact]
        public void EditedFullPropertiesSplitBackIntoTheDocumentValues()
        {
            var templates = ProgramStart.Templates();
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("LanverexObjectData"));
            // Points DevTool's static device root at a node built from the device template, which
            // is why the DevTool collection runs these tests one at a time.
            DevTool.xDeviceRoot = (XmlElement)templates.CreateObjectNode(Device, doc.DocumentElement);
            var data = DevTool.GetPropertyListFromSlot(DevTool.GetSlotObject("this.this"));

            var full = templates.MergePropertiesAndData("pcd3.cpu.pcd3m5540", data);
            Assert.Equal("10", full.SelectSingleNode("Category[@name='sbus']/Item[@name='sbusstation']/Value").InnerText);
            // Scopes PropTool to the single sbusstation item so the next set finds it there.
            PropTool.xPropertiesRoot = (XmlElement)full.SelectSingleNode("Category/Item[@name='sbusstation']");
            // The first set reports a change, and repeating the same value returns false.
            Assert.True(PropTool.SetPropertyValueString("sbusstation", "77"));
            Assert.False(PropTool.SetPropertyValueString("sbusstation", "77"));
            var split = templates.SplitPropertiesAndData(doc, "pcd3.cpu.pcd3m5540", full);

            Assert.Same(doc, split.OwnerDocument);
            var station = (XmlElement)split.SelectSingleNode("Category[@name='sbus']/Item[@name='sbusstation']");
            Assert.Equal("<Item name=\"sbusstation\" section=\"SBus\" attrib=\"Station\">77</Item>", station.OuterXml);
            // Putting the original 10 back must make the split equal the slot data, so the split
            // adds nothing else from the template.
            station.InnerText = "10";
            Assert.Equal(data.OuterXml, split.OuterXml);
        }
    }
}
