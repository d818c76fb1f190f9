/*
 * Builds the printed body of a device view. The view's document formats its printout into a list
 * of tree rows using the device-specific print settings, and those rows become one table that
 * replaces any earlier body elements. ViewForm must be set before SetupBody runs.
 */
using System;
using System.Collections.Generic;

namespace ElveRo.PG5.DeviceConfigurator
{
    using ElveRo.PG5.Printing;

    public class DevConfPrintDocument : PrintDocument
    {
        protected DevConfSpecificPrintSettings SpecificPrintSettings
        {
            get { return (DevConfSpecificPrintSettings)base.SpecificPrintSettings; }
        }

        public ViewForm ViewForm { get; set; }

        public override void SetupBody()
        {
            this._rows = new List<PrimitiveTreeRow>();
            // Any exception from formatting is dropped, so the table holds only the rows added
            // before it.
            try
            {
                this.ViewForm.Document.FormatPrintout(this._rows, this.SpecificPrintSettings);
            }
            catch (Exception)
            {
            }


            if (BodyElements == null)
            {
                BodyElements = new List<PrintElement>();
            }
            BodyElements.Clear();


            PrintElementTable table = new PrintElementTable();
            foreach (var row in _rows)
            {
                table.AddPrimitive(row);
            }

            BodyElements.Add(table);
        }

        private List<PrimitiveTreeRow> _rows;
    }
}
