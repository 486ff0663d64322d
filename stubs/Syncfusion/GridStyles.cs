// Stand-in for Syncfusion's grid styles, ranges and event arguments (outside code, paid licence):
// only what LogView's designer code and grid handlers name. Appearance settings the stand-in grid
// does not paint are kept as plain properties.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
	#region Enums

	public enum GridBorderStyle
	{
		None,
		Solid
	}

	public enum GridHorizontalAlignment
	{
		Left
	}

	public enum GridVerticalAlignment
	{
		Middle
	}

	public enum GridCellActivateAction
	{
		None
	}

	public enum GridShowCurrentCellBorder
	{
		HideAlways
	}

	public enum GridDirectionType
	{
		Up,
		Down,
		TopRow,
		BottomRow
	}

	#endregion

	#region Styles

	/// <summary>
	/// Serialized into the plug-in's resources by the designer; the stand-in grid keeps nothing in it.
	/// </summary>
	[Serializable]
	public class GridData
	{
	}

	public class GridBorder
	{
		public GridBorder(GridBorderStyle style)
		{
			Style = style;
		}

		public GridBorderStyle Style { get; private set; }
	}

	public class GridBordersInfo
	{
		public GridBorder Top { get; set; }
		public GridBorder Bottom { get; set; }
		public GridBorder Left { get; set; }
		public GridBorder Right { get; set; }
	}

	public class GridFontInfo
	{
		public GridFontInfo()
		{
			Unit = GraphicsUnit.Point;
		}

		public bool Bold { get; set; }
		public bool Italic { get; set; }
		public bool Strikeout { get; set; }
		public bool Underline { get; set; }
		public string Facename { get; set; }
		public float Size { get; set; }
		public GraphicsUnit Unit { get; set; }

		/// <summary>
		/// What is not set (face name, size) comes from the fallback font.
		/// </summary>
		internal Font ToFont(Font fallback)
		{
			FontStyle style = (Bold ? FontStyle.Bold : 0) | (Italic ? FontStyle.Italic : 0)
				| (Strikeout ? FontStyle.Strikeout : 0) | (Underline ? FontStyle.Underline : 0);
			return Size > 0
				? new Font(Facename ?? fallback.Name, Size, style, Unit)
				: new Font(Facename ?? fallback.Name, fallback.SizeInPoints, style, GraphicsUnit.Point);
		}
	}

	public class GridStyleInfo
	{
		object cellValue;
		// Set on the style the grid's indexer hands out: a value set on it is stored in that cell.
		internal GridControl owner;
		internal int row;
		internal int col;

		public GridStyleInfo()
		{
			Font = new GridFontInfo();
			Borders = new GridBordersInfo();
			ImageIndex = -1;
			Enabled = true;
		}

		public object CellValue
		{
			get
			{
				return cellValue;
			}
			set
			{
				cellValue = value;
				if (owner != null)
				{
					owner.StoreValue(row, col, value);
				}
			}
		}

		public string Text
		{
			get
			{
				return cellValue == null ? string.Empty : cellValue.ToString();
			}
			set
			{
				CellValue = value;
			}
		}

		public int ImageIndex { get; set; }
		public ImageList ImageList { get; set; }
		public Color BackColor { get; set; }
		public Color TextColor { get; set; }
		public BrushInfo Interior { get; set; }
		public GridFontInfo Font { get; private set; }
		public GridBordersInfo Borders { get; private set; }
		public string BaseStyle { get; set; }
		public string CellType { get; set; }
		public bool Clickable { get; set; }
		public bool Enabled { get; set; }
		public bool ReadOnly { get; set; }
		public bool Themed { get; set; }
		public bool WrapText { get; set; }
		public StringTrimming Trimming { get; set; }
		public GridHorizontalAlignment HorizontalAlignment { get; set; }
		public GridVerticalAlignment VerticalAlignment { get; set; }
	}

	public class GridBaseStyle
	{
		public GridBaseStyle()
		{
			StyleInfo = new GridStyleInfo();
		}

		public string Name { get; set; }
		public GridStyleInfo StyleInfo { get; private set; }
	}

	public class GridBaseStylesMap : List<GridBaseStyle>
	{
		/// <summary>
		/// The base style of that name, or null.
		/// </summary>
		public GridBaseStyle this[string name]
		{
			get
			{
				return Find(delegate(GridBaseStyle style) { return style.Name == name; });
			}
		}
	}

	#endregion

	#region Ranges

	/// <summary>
	/// A range of whole rows; Empty has Top 0 (below the first body row).
	/// </summary>
	public class GridRangeInfo
	{
		public static readonly GridRangeInfo Empty = new GridRangeInfo(0, 0);

		GridRangeInfo(int top, int bottom)
		{
			Top = top;
			Bottom = bottom;
		}

		public int Top { get; private set; }
		public int Bottom { get; private set; }

		public static GridRangeInfo Row(int rowIndex)
		{
			return new GridRangeInfo(rowIndex, rowIndex);
		}
	}

	public class GridRangeInfoList
	{
		readonly GridControl grid;
		GridRangeInfo activeRange = GridRangeInfo.Empty;

		internal GridRangeInfoList(GridControl grid)
		{
			this.grid = grid;
		}

		public GridRangeInfo ActiveRange
		{
			get
			{
				return activeRange;
			}
		}

		public void Clear()
		{
			Set(GridRangeInfo.Empty);
		}

		/// <summary>
		/// One range at a time (list-box selection of one row); a change raises SelectionChanged.
		/// </summary>
		internal void Set(GridRangeInfo range)
		{
			if (range.Top != activeRange.Top || range.Bottom != activeRange.Bottom)
			{
				activeRange = range;
				grid.RaiseSelectionChanged(new GridSelectionChangedEventArgs(range));
			}
		}
	}

	public class GridSelections
	{
		readonly GridControl grid;

		internal GridSelections(GridControl grid)
		{
			this.grid = grid;
			Ranges = new GridRangeInfoList(grid);
		}

		public GridRangeInfoList Ranges { get; private set; }

		public void SelectRange(GridRangeInfo range, bool select)
		{
			if (grid.ListBoxSelectionMode == SelectionMode.None)
			{
				return;
			}
			if (select)
			{
				Ranges.Set(range);
			}
			else if (range.Top == Ranges.ActiveRange.Top)
			{
				Ranges.Clear();
			}
		}
	}

	#endregion

	#region Event arguments

	public class GridCellEventArgs : EventArgs
	{
		public GridCellEventArgs(int rowIndex, int colIndex)
		{
			RowIndex = rowIndex;
			ColIndex = colIndex;
		}

		public int RowIndex { get; private set; }
		public int ColIndex { get; set; }
	}

	public class GridQueryCellInfoEventArgs : GridCellEventArgs
	{
		public GridQueryCellInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex)
		{
			Style = style;
		}

		public GridStyleInfo Style { get; private set; }
		public bool Handled { get; set; }
	}

	public class GridPrepareViewStyleInfoEventArgs : GridCellEventArgs
	{
		public GridPrepareViewStyleInfoEventArgs(int rowIndex, int colIndex, GridStyleInfo style) : base(rowIndex, colIndex)
		{
			Style = style;
		}

		public GridStyleInfo Style { get; private set; }
	}

	public class GridCurrentCellMovingEventArgs : GridCellEventArgs
	{
		public GridCurrentCellMovingEventArgs(int rowIndex, int colIndex) : base(rowIndex, colIndex)
		{
		}
	}

	public class GridCurrentCellActivatingEventArgs : GridCellEventArgs
	{
		public GridCurrentCellActivatingEventArgs(int rowIndex, int colIndex) : base(rowIndex, colIndex)
		{
		}
	}

	public class GridRowColCountEventArgs : EventArgs
	{
		public GridRowColCountEventArgs(int count)
		{
			Count = count;
		}

		public int Count { get; set; }
		public bool Handled { get; set; }
	}

	public class GridSelectionChangedEventArgs : EventArgs
	{
		public GridSelectionChangedEventArgs(GridRangeInfo range)
		{
			Range = range;
		}

		public GridRangeInfo Range { get; private set; }
	}

	public delegate void GridQueryCellInfoEventHandler(object sender, GridQueryCellInfoEventArgs e);
	public delegate void GridPrepareViewStyleInfoEventHandler(object sender, GridPrepareViewStyleInfoEventArgs e);
	public delegate void GridCurrentCellMovingEventHandler(object sender, GridCurrentCellMovingEventArgs e);
	public delegate void GridCurrentCellActivatingEventHandler(object sender, GridCurrentCellActivatingEventArgs e);
	public delegate void GridRowColCountEventHandler(object sender, GridRowColCountEventArgs e);
	public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);

	#endregion
}
