using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using ElveRo.PG5.Printing;
using Xunit;
using PrintDocument = ElveRo.PG5.Printing.PrintDocument;

namespace ElveRo.Tests
{
    /// <summary>
    /// The page layout of a table of tree rows, as the device configurator prints its document.
    /// </summary>
    public class PrintingTests
    {
        /// <summary>
        /// One table of rows, as the device configurator's print document sets up its body; its
        /// pages are drawn on a bitmap, as a preview would.
        /// </summary>
        private class TableDocument : PrintDocument
        {
            private readonly List<PrimitiveTreeRow> rows;

            public TableDocument(List<PrimitiveTreeRow> rows)
            {
                this.rows = rows;
                PrintController = new PreviewPrintController();
            }

            public override void SetupBody()
            {
                BodyElements = new List<PrintElement>();
                PrintElementTable table = new PrintElementTable();
                foreach (var row in rows)
                {
                    table.AddPrimitive(row);
                }
                BodyElements.Add(table);
            }

            public int CountPages()
            {
                OnBeginPrint(new PrintEventArgs());
                using (var page = new Bitmap(850, 1100))
                using (var graphics = Graphics.FromImage(page))
                {
                    int pages = 0;
                    PrintPageEventArgs e;
                    do
                    {
                        e = new PrintPageEventArgs(graphics, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null);
                        OnPrintPage(e);
                        pages++;
                    }
                    while (e.HasMorePages && pages < 10);
                    return pages;
                }
            }
        }

        private static PrimitiveTreeRow Row(int ident, params string[] texts)
        {
            var cells = texts.Select(text => new PrimitiveCell(text, texts.Length == 1 ? 1.0f : 0.5f)).ToList();
            return new PrimitiveTreeRow(new Font("Arial", 7), cells, ident);
        }

        [Fact]
        public void ARowThatDoesNotFitTheRestOfAPageStartsTheNextAndOneTallerThanAPageStandsAlone()
        {
            string tallValue = string.Join("\n", Enumerable.Repeat("value", 200));
            var rows = new List<PrimitiveTreeRow> { Row(1, "Slot 0"), Row(4, "Property", tallValue), Row(1, "Slot 1") };

            Assert.Equal(3, new TableDocument(rows).CountPages());
            Assert.Equal(1, new TableDocument(new List<PrimitiveTreeRow> { Row(1, "Slot 0"), Row(4, "Property", "value"), Row(1, "Slot 1") }).CountPages());
        }
    }
}
