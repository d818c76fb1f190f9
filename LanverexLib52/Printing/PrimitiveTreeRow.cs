using System.Collections.Generic;
using System.Drawing;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// One cell of a table row: its text and its share (0..1) of the row's width.
	/// </summary>
	public class PrimitiveCell
	{
		public PrimitiveCell(string text, float width)
		{
			Text = text;
			Width = width;
		}

		public string Text { get; set; }

		public float Width { get; private set; }
	}

	/// <summary>
	/// A table row of a tree: indented by its level, its cells side by side, each as wide as its
	/// share of the width left, the text wrapped within the cell. A row is never split: one that
	/// does not fit the rest of a page starts the next page.
	/// </summary>
	public class PrimitiveTreeRow : IPrintPrimitive
	{
		/// <summary>
		/// The indent of one level, in the page unit (1/100 inch).
		/// </summary>
		private const float IndentWidth = 15f;

		/// <summary>
		/// The space below each row that holds text.
		/// </summary>
		private const float RowSpacing = 2f;

		private readonly Font font;
		private readonly int identLevel;

		public PrimitiveTreeRow(Font font, List<PrimitiveCell> cells, int identLevel)
		{
			this.font = font;
			this.identLevel = identLevel;
			Cells = cells;
		}

		public List<PrimitiveCell> Cells { get; private set; }

		public void OnBeginDraw()
		{
		}

		public float CalculateHeight(PrintDocument document, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds)
		{
			elementDrawWithinBounds = DrawWithinBounds.FirstPageOnly;
			RectangleF[] cells = GetCellBounds(elementBounds);
			float height = 0;
			for (int i = 0; i < cells.Length; i++)
			{
				height = System.Math.Max(height, graphics.MeasureString(Cells[i].Text, font, new SizeF(cells[i].Width, float.MaxValue)).Height);
			}
			return height > 0 ? height + RowSpacing : 0;
		}

		public void Draw(PrintDocument document, float fYPos, Graphics graphics, RectangleF elementBounds)
		{
			elementBounds.Y = fYPos;
			RectangleF[] cells = GetCellBounds(elementBounds);
			for (int i = 0; i < cells.Length; i++)
			{
				graphics.DrawString(Cells[i].Text, font, Brushes.Black, cells[i]);
			}
		}

		private RectangleF[] GetCellBounds(RectangleF rowBounds)
		{
			RectangleF[] cells = new RectangleF[Cells.Count];
			float x = rowBounds.X + identLevel * IndentWidth;
			float width = rowBounds.Right - x;
			for (int i = 0; i < cells.Length; i++)
			{
				cells[i] = new RectangleF(x, rowBounds.Y, Cells[i].Width * width, rowBounds.Height);
				x += cells[i].Width;
			}
			return cells;
		}
	}
}
