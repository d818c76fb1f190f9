using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Linq;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// What the header and footer of each page tell.
	/// </summary>
	public class PrintInfo
	{
		public string FileName { get; set; }
		public string CpuName { get; set; }
		public string ProjectName { get; set; }
		public string UserName { get; set; }
	}

	/// <summary>
	/// A document of body elements laid out on pages: a header (file, project and CPU names)
	/// and a footer (user name, date, page number) within the margins, and between them the
	/// primitives of the body elements one below the other. A primitive that does not fit the
	/// rest of a page starts the next page, unless the page is still empty; one that reports
	/// DrawWithinBounds.FirstPage ends the page and goes on on the next.
	/// </summary>
	public abstract class PrintDocument : System.Drawing.Printing.PrintDocument
	{
		/// <summary>
		/// The resolution of the pages printed as bitmaps (under Mono).
		/// </summary>
		private const int RasterDpi = 300;

		private static readonly Font headerFont = new Font(FontFamily.GenericSansSerif, 8);

		private readonly List<IPrintPrimitive> primitives = new List<IPrintPrimitive>();
		private int currentPrimitive;
		private int pageNumber;

		protected PrintDocument()
		{
			PrintInfo = new PrintInfo();
		}

		public PrintInfo PrintInfo { get; private set; }

		public SpecificPrintSettings SpecificPrintSettings { get; set; }

		protected List<PrintElement> BodyElements { get; set; }

		/// <summary>
		/// Fills BodyElements; called at the start of each print.
		/// </summary>
		public abstract void SetupBody();

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			SetupBody();
			primitives.Clear();
			if (BodyElements != null)
			{
				foreach (PrintElement element in BodyElements)
				{
					primitives.AddRange(element.primitives);
				}
			}
			foreach (IPrintPrimitive primitive in primitives)
			{
				primitive.OnBeginDraw();
			}
			currentPrimitive = 0;
			pageNumber = 0;
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			if (Type.GetType("Mono.Runtime") == null || PrintController.IsPreview)
			{
				e.HasMorePages = PrintPage(e.Graphics, e.MarginBounds);
				return;
			}
			// Mono's printer (PostScript) output places text in points whatever the page unit and
			// drops text drawn aligned or within a rectangle, so there the page is drawn on a
			// bitmap, in the same unit (1/100 inch), and the bitmap is printed.
			using (Bitmap page = new Bitmap(e.PageBounds.Width * RasterDpi / 100, e.PageBounds.Height * RasterDpi / 100))
			{
				page.SetResolution(100, 100);
				using (Graphics graphics = Graphics.FromImage(page))
				{
					graphics.Clear(Color.White);
					graphics.ScaleTransform(RasterDpi / 100f, RasterDpi / 100f);
					e.HasMorePages = PrintPage(graphics, e.MarginBounds);
				}
				e.Graphics.DrawImage(page, e.PageBounds);
			}
		}

		/// <returns>whether pages follow</returns>
		private bool PrintPage(Graphics graphics, Rectangle marginBounds)
		{
			RectangleF body = DrawHeaderAndFooter(graphics, marginBounds, ++pageNumber);
			float y = body.Top;
			while (currentPrimitive < primitives.Count)
			{
				IPrintPrimitive primitive = primitives[currentPrimitive];
				RectangleF bounds = RectangleF.FromLTRB(body.Left, y, body.Right, body.Bottom);
				DrawWithinBounds within;
				float height = primitive.CalculateHeight(this, graphics, bounds, out within);
				if (height > bounds.Height && y > body.Top)
				{
					break;
				}
				GraphicsState state = graphics.Save();
				primitive.Draw(this, y, graphics, new RectangleF(body.Left, y, body.Width, height));
				graphics.Restore(state);
				if (within == DrawWithinBounds.FirstPage)
				{
					break;
				}
				y += height;
				currentPrimitive++;
			}
			return currentPrimitive < primitives.Count;
		}

		/// <returns>the bounds left for the body</returns>
		private RectangleF DrawHeaderAndFooter(Graphics graphics, Rectangle margins, int page)
		{
			float lineHeight = headerFont.GetHeight(graphics);
			StringFormat right = new StringFormat { Alignment = StringAlignment.Far };
			StringFormat center = new StringFormat { Alignment = StringAlignment.Center };

			graphics.DrawString(PrintInfo.FileName ?? "", headerFont, Brushes.Black, margins.Left, margins.Top);
			string projectAndCpu = string.Join(" - ", new[] { PrintInfo.ProjectName, PrintInfo.CpuName }.Where(s => !string.IsNullOrEmpty(s)));
			graphics.DrawString(projectAndCpu, headerFont, Brushes.Black, margins.Right, margins.Top, right);
			float headerBottom = margins.Top + lineHeight + 2;
			graphics.DrawLine(Pens.Black, margins.Left, headerBottom, margins.Right, headerBottom);

			float footerTop = margins.Bottom - lineHeight - 2;
			graphics.DrawLine(Pens.Black, margins.Left, footerTop, margins.Right, footerTop);
			graphics.DrawString(PrintInfo.UserName ?? "", headerFont, Brushes.Black, margins.Left, footerTop + 2);
			graphics.DrawString(DateTime.Now.ToShortDateString(), headerFont, Brushes.Black, (margins.Left + margins.Right) / 2f, footerTop + 2, center);
			graphics.DrawString("Page " + page, headerFont, Brushes.Black, margins.Right, footerTop + 2, right);

			return RectangleF.FromLTRB(margins.Left, headerBottom + lineHeight / 2, margins.Right, footerTop - lineHeight / 2);
		}
	}
}
