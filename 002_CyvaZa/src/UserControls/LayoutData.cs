/*
 * Holds four values set once through the constructor: a visible child count, a cell size, and row
 * and column counts, read-only from outside.
 */
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
	internal struct LayoutData
	{
		public int VisibleChildCount { get; private set; }
		public Size CellSize { get; private set; }
		public int Rows { get; private set; }
		public int Columns { get; private set; }

		public LayoutData(int visibleChildCount, Size cellSize, int rows, int columns)
		{
			VisibleChildCount = visibleChildCount;
			CellSize = cellSize;
			Rows = rows;
			Columns = columns;
		}
	}
}
