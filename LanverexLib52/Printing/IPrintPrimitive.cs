using System.Drawing;

namespace ElveRo.PG5.Printing
{
	/// <summary>
	/// How much of a primitive the bounds of this page take.
	/// </summary>
	public enum DrawWithinBounds
	{
		/// <summary>All of it that is left is drawn on this page.</summary>
		FirstPageOnly,
		/// <summary>Part of it is drawn on this page; it goes on on the next page.</summary>
		FirstPage
	}

	/// <summary>
	/// Something the print document lays out in its body, one after the other down the page.
	/// </summary>
	public interface IPrintPrimitive
	{
		/// <summary>
		/// Called once at the start of each print, before any height is asked.
		/// </summary>
		void OnBeginDraw();

		/// <returns>the height the primitive takes from the top of elementBounds, which hold the
		/// rest of the page's body</returns>
		float CalculateHeight(PrintDocument document, Graphics graphics, RectangleF elementBounds, out DrawWithinBounds elementDrawWithinBounds);

		/// <summary>
		/// Draws the primitive at fYPos, in the bounds of the height CalculateHeight gave.
		/// </summary>
		void Draw(PrintDocument document, float fYPos, Graphics graphics, RectangleF elementBounds);
	}
}
