using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using ElveRo.PG5.XMLTools;
using ElveRo.PG5.XmlPropertyGrid;
using Xunit;

namespace ElveRo.Tests
{
    /// <summary>
    /// Edits of a CPU's properties through the property grid's rows, as the WinForms grid makes
    /// them.
    /// </summary>
    // DevTool works on one static device: the tests using it run one after the other.
    [Collection("DevTool")]
    public class XmlPropertyGridTests
    {
        [Fact]
        public void AnEditWritesTheXmlValueRaisesItsEventAndUndoes()
        {
            var templates = ProgramStart.Templates();
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("LanverexObjectData"));
            var device = (XmlElement)templates.CreateObjectNode("pcd3.controller.pcd3m5540", doc.DocumentElement);
            DevTool.xDeviceRoot = device;
            var full = templates.MergePropertiesAndData("pcd3.cpu.pcd3m5540", DevTool.GetPropertyListFromSlot(DevTool.GetSlotObject("this.this")));
            var grid = new XmlPropertyGrid();
            var changed = new List<string>();
            grid.PropertyValueChanged += (s, e) => changed.Add(e.PropertyName);
            grid.SetProperties("CPU", "this.this", full, device, "", false);
            var rows = TypeDescriptor.GetProperties(grid.Controls.OfType<PropertyGrid>().Single().SelectedObject);
            var events = new List<PropTool.PropToolEventArgs>();
            PropTool.PropToolEventHandler handler = (s, e) => events.Add(e);
            PropTool.OnIOHandlingEnableChanged += handler;
            try
            {
                rows["iohandlingenabled"].SetValue(null, false);
                rows["mode"].SetValue(null, "Parity");

                Assert.Equal("0", full.SelectSingleNode("Category/Item[@name='iohandlingenabled']/Value").InnerText);
                // a list item keeps the value of the text chosen
                Assert.Equal("parity", full.SelectSingleNode("Category/Item[@name='mode']/Value").InnerText);
                Assert.Equal(new[] { "iohandlingenabled", "mode" }, changed);
                var raised = Assert.Single(events);
                Assert.Equal(false, raised.value);
                Assert.Equal("this.this", raised.sCurrentSlotFullPath);
                Assert.Same(device, raised.xDeviceRoot);
                Assert.True(rows["pcdtype"].IsReadOnly);

                grid.Undo();
                grid.Undo();
                Assert.Equal("1", full.SelectSingleNode("Category/Item[@name='iohandlingenabled']/Value").InnerText);
                Assert.Equal(true, events.Last().value);
                Assert.False(grid.CanUndo);
                grid.Redo();
                Assert.Equal("0", full.SelectSingleNode("Category/Item[@name='iohandlingenabled']/Value").InnerText);
            }
            finally
            {
                PropTool.OnIOHandlingEnableChanged -= handler;
            }
        }
    }
}
