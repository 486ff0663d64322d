// Stand-in for Syncfusion's GridControl (outside code, paid licence): a virtual grid that asks its
// owner for the row and column counts and for every visible cell (QueryRowCount, QueryColCount,
// QueryCellInfo, then PrepareViewStyleInfo) and paints from that; row 0 is the header row. Rows are
// selected list-box style by mouse, keys and the current cell. Only what LogView uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Grid
{
	public class GridControl : Control, ISupportInitialize
	{
		#region Fields

		// Cell values set through the indexer (the header texts), by row and column.
		readonly Dictionary<long, object> values = new Dictionary<long, object>();
		readonly VScrollBar vScrollBar = new GridVScrollBar();
		readonly GridHScrollBar hScrollBar = new GridHScrollBar();
		int rowCount;
		int colCount;
		// Volatile data: the counts last queried, -1 when not asked yet.
		int queriedRowCount = -1;
		int queriedColCount = -1;
		int topRow = 1;
		int visibleRows = 1;
		Rectangle view;

		#endregion

		#region Constructor

		public GridControl()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			DefaultRowHeight = 17;
			Cols = new GridCols(this);
			ColWidths = new GridIndexedValues<int>(this, 65);
			BaseStylesMap = new GridBaseStylesMap();
			TableStyle = new GridStyleInfo();
			Properties = new GridProperties();
			Selections = new GridSelections(this);
			CurrentCell = new GridCurrentCell(this);
			vScrollBar.Visible = hScrollBar.Visible = false;
			vScrollBar.ValueChanged += delegate { topRow = vScrollBar.Value + 1; Invalidate(); };
			hScrollBar.ValueChanged += delegate { Invalidate(); };
			Controls.Add(vScrollBar);
			Controls.Add(hScrollBar);
		}

		#endregion

		#region Events

		public event GridRowColCountEventHandler QueryRowCount;
		public event GridRowColCountEventHandler QueryColCount;
		public event GridQueryCellInfoEventHandler QueryCellInfo;
		public event GridPrepareViewStyleInfoEventHandler PrepareViewStyleInfo;
		public event GridSelectionChangedEventHandler SelectionChanged;
		public event GridCurrentCellMovingEventHandler CurrentCellMoving;
		public event GridCurrentCellActivatingEventHandler CurrentCellActivating;

		#endregion

		#region Properties

		public GridCols Cols { get; private set; }
		public GridIndexedValues<int> ColWidths { get; private set; }
		public GridBaseStylesMap BaseStylesMap { get; private set; }
		public GridStyleInfo TableStyle { get; set; }
		public GridProperties Properties { get; private set; }
		public GridSelections Selections { get; private set; }
		public GridCurrentCell CurrentCell { get; private set; }
		public GridData Data { get; set; }
		public int DefaultRowHeight { get; set; }
		/// <summary>
		/// Stored only: this stub keeps at most one selected row, while Syncfusion's grid lets
		/// several rows be selected when this is MultiSimple or MultiExtended.
		/// </summary>
		public SelectionMode ListBoxSelectionMode { get; set; }
		public BorderStyle BorderStyle { get; set; }
		public Color AlphaBlendSelectionColor { get; set; }
		/// <summary>
		/// Stored only, like ShowCurrentCellBorderBehavior below: this stub never activates a cell
		/// for editing and never draws a current-cell border, while Syncfusion's grid does both
		/// according to these two settings.
		/// </summary>
		public GridCellActivateAction ActivateCurrentCellBehavior { get; set; }
		public GridShowCurrentCellBorder ShowCurrentCellBorderBehavior { get; set; }
		/// <summary>
		/// Stored only: this stub always scrolls sideways by pixels, while Syncfusion's grid
		/// scrolls by whole columns unless HScrollPixel is true.
		/// </summary>
		public bool HScrollPixel { get; set; }
		/// <summary>
		/// Stored only, like NumberedRowHeaders: this stub never writes column letters or row
		/// numbers into the header cells, which Syncfusion's grid does when these are true.
		/// </summary>
		public bool NumberedColHeaders { get; set; }
		public bool NumberedRowHeaders { get; set; }
		public bool SmartSizeBox { get; set; }
		public bool IgnoreReadOnly { get; set; }

		/// <summary>
		/// Scrolls the columns sideways, in pixels.
		/// </summary>
		public GridHScrollBar HScrollBar
		{
			get
			{
				return hScrollBar;
			}
		}

		/// <summary>
		/// Body rows (header row 0 not counted): QueryRowCount's answer, else the value set.
		/// </summary>
		public int RowCount
		{
			get
			{
				if (queriedRowCount < 0)
				{
					queriedRowCount = QueryCount(QueryRowCount, rowCount);
				}
				return queriedRowCount;
			}
			set
			{
				rowCount = value;
				ResetVolatileData();
			}
		}

		/// <summary>
		/// Columns after column 0: QueryColCount's answer, else the value set.
		/// </summary>
		public int ColCount
		{
			get
			{
				if (queriedColCount < 0)
				{
					queriedColCount = QueryCount(QueryColCount, colCount);
				}
				return queriedColCount;
			}
			set
			{
				colCount = value;
				ResetVolatileData();
			}
		}

		/// <summary>
		/// The cell's style as the grid shows it: its stored value plus what QueryCellInfo sets.
		/// A value set on it is stored in the cell.
		/// </summary>
		public GridStyleInfo this[int rowIndex, int colIndex]
		{
			get
			{
				GridStyleInfo style = QueryStyle(rowIndex, colIndex);
				style.owner = this;
				style.row = rowIndex;
				style.col = colIndex;
				return style;
			}
		}

		#endregion

		#region Public methods

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		/// <summary>
		/// Forgets the queried counts, so they are asked again.
		/// </summary>
		public void ResetVolatileData()
		{
			queriedRowCount = queriedColCount = -1;
			Invalidate();
		}

		public override void Refresh()
		{
			ResetVolatileData();
			base.Refresh();
		}

		/// <summary>
		/// Empties the body (rows above 0); the header row too when clearHeaders.
		/// </summary>
		public void Clear(bool clearHeaders)
		{
			foreach (long key in new List<long>(values.Keys))
			{
				if (clearHeaders || (key >> 32) != 0)
				{
					values.Remove(key);
				}
			}
			CurrentCell.RowIndex = 0;
			topRow = 1;
			ResetVolatileData();
		}

		#endregion

		#region Internal

		internal void StoreValue(int row, int col, object value)
		{
			values[((long)row << 32) | (uint)col] = value;
			Invalidate();
		}

		internal void RaiseSelectionChanged(GridSelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, e);
			}
			Invalidate();
		}

		/// <summary>
		/// Makes the cell current (the handlers may change its column), selects its row and
		/// scrolls it into view. False when the row does not exist.
		/// </summary>
		internal bool MoveCurrentCell(int row, int col)
		{
			if (row < 1 || row > RowCount)
			{
				return false;
			}
			GridCurrentCellMovingEventArgs moving = new GridCurrentCellMovingEventArgs(row, col);
			if (CurrentCellMoving != null)
			{
				CurrentCellMoving(this, moving);
			}
			GridCurrentCellActivatingEventArgs activating = new GridCurrentCellActivatingEventArgs(row, moving.ColIndex);
			if (CurrentCellActivating != null)
			{
				CurrentCellActivating(this, activating);
			}
			CurrentCell.RowIndex = row;
			CurrentCell.ColIndex = activating.ColIndex;
			Selections.SelectRange(GridRangeInfo.Row(row), true);
			UpdateScrollBars();
			if (row < topRow)
			{
				topRow = row;
			}
			else if (row >= topRow + visibleRows)
			{
				topRow = row - visibleRows + 1;
			}
			UpdateScrollBars();
			Invalidate();
			return true;
		}

		internal int VisibleRows
		{
			get
			{
				UpdateScrollBars();
				return visibleRows;
			}
		}

		#endregion

		#region Queries

		int QueryCount(GridRowColCountEventHandler handler, int count)
		{
			GridRowColCountEventArgs e = new GridRowColCountEventArgs(count);
			if (handler != null)
			{
				handler(this, e);
			}
			return e.Handled ? e.Count : count;
		}

		GridStyleInfo QueryStyle(int row, int col)
		{
			GridStyleInfo style = new GridStyleInfo();
			object value;
			if (values.TryGetValue(((long)row << 32) | (uint)col, out value))
			{
				style.CellValue = value;
			}
			// Of TableStyle this stub uses only ImageList here and Font in OnPaint, while
			// Syncfusion's grid applies all of TableStyle to every cell as its base style.
			style.ImageList = TableStyle.ImageList;
			if (QueryCellInfo != null)
			{
				QueryCellInfo(this, new GridQueryCellInfoEventArgs(row, col, style));
			}
			return style;
		}

		/// <summary>
		/// The Interior of the named base style, or of the base styles it builds on.
		/// </summary>
		BrushInfo BaseInterior(string name)
		{
			for (int i = 0; i < BaseStylesMap.Count && name != null; i++)
			{
				GridBaseStyle baseStyle = BaseStylesMap[name];
				if (baseStyle == null)
				{
					break;
				}
				if (baseStyle.StyleInfo.Interior != null)
				{
					return baseStyle.StyleInfo.Interior;
				}
				name = baseStyle.StyleInfo.BaseStyle;
			}
			return null;
		}

		#endregion

		#region Layout and painting

		int BorderWidth
		{
			get
			{
				return BorderStyle == BorderStyle.Fixed3D ? 2 : BorderStyle == BorderStyle.FixedSingle ? 1 : 0;
			}
		}

		/// <summary>
		/// Shows the scroll bars the content needs and keeps the top row and the sideways offset
		/// within it.
		/// </summary>
		void UpdateScrollBars()
		{
			Rectangle r = ClientRectangle;
			r.Inflate(-BorderWidth, -BorderWidth);
			int h = Math.Max(1, DefaultRowHeight);
			int rows = RowCount;
			int width = 0;
			for (int col = 0; col <= ColCount; col++)
			{
				width += Cols.Hidden[col] ? 0 : ColWidths[col];
			}
			bool needH = width > r.Width;
			bool needV = (rows + 1) * h > r.Height - (needH ? hScrollBar.Height : 0);
			needH = width > r.Width - (needV ? vScrollBar.Width : 0);
			needV = (rows + 1) * h > r.Height - (needH ? hScrollBar.Height : 0);
			view = new Rectangle(r.X, r.Y, Math.Max(0, r.Width - (needV ? vScrollBar.Width : 0)),
				Math.Max(0, r.Height - (needH ? hScrollBar.Height : 0)));
			visibleRows = Math.Max(1, view.Height / h - 1);
			topRow = Math.Max(1, Math.Min(topRow, rows - visibleRows + 1));

			vScrollBar.SetBounds(view.Right, r.Y, vScrollBar.Width, view.Height);
			vScrollBar.Maximum = Math.Max(0, rows - 1);
			vScrollBar.LargeChange = visibleRows;
			vScrollBar.Value = topRow - 1;
			vScrollBar.Visible = needV;

			hScrollBar.SetBounds(r.X, view.Bottom, view.Width, hScrollBar.Height);
			hScrollBar.Maximum = Math.Max(0, width - 1);
			hScrollBar.LargeChange = Math.Max(1, view.Width);
			hScrollBar.Value = needH ? Math.Min(hScrollBar.Value, width - Math.Max(1, view.Width)) : 0;
			hScrollBar.Visible = needH;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			UpdateScrollBars();
			Graphics g = e.Graphics;
			using (SolidBrush back = new SolidBrush(Properties.BackgroundColor.IsEmpty ? BackColor : Properties.BackgroundColor))
			{
				g.FillRectangle(back, ClientRectangle);
			}
			if (BorderWidth == 2)
			{
				ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
			}
			else if (BorderWidth == 1)
			{
				ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid);
			}
			g.SetClip(view);
			int h = Math.Max(1, DefaultRowHeight);
			int rows = RowCount;
			using (Font font = TableStyle.Font.ToFont(Font))
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				PaintRow(g, font, format, 0, view.Y);
				for (int row = topRow, y = view.Y + h; row <= rows && y < view.Bottom; row++, y += h)
				{
					PaintRow(g, font, format, row, y);
				}
			}
			g.ResetClip();
			base.OnPaint(e);
		}

		void PaintRow(Graphics g, Font font, StringFormat format, int row, int y)
		{
			int cols = ColCount;
			int x = view.X - hScrollBar.Value;
			for (int col = 0; col <= cols && x < view.Right; col++)
			{
				if (!Cols.Hidden[col])
				{
					if (x + ColWidths[col] > view.X)
					{
						PaintCell(g, font, format, row, col, new Rectangle(x, y, ColWidths[col], Math.Max(1, DefaultRowHeight)));
					}
					x += ColWidths[col];
				}
			}
			GridRangeInfo selected = Selections.Ranges.ActiveRange;
			if (row > 0 && row >= selected.Top && row <= selected.Bottom && AlphaBlendSelectionColor.A > 0)
			{
				using (SolidBrush blend = new SolidBrush(AlphaBlendSelectionColor))
				{
					g.FillRectangle(blend, view.X, y, x - view.X, DefaultRowHeight);
				}
			}
		}

		void PaintCell(Graphics g, Font font, StringFormat format, int row, int col, Rectangle r)
		{
			GridStyleInfo style = QueryStyle(row, col);
			if (PrepareViewStyleInfo != null)
			{
				PrepareViewStyleInfo(this, new GridPrepareViewStyleInfoEventArgs(row, col, style));
			}
			// From the base styles this stub takes only Interior, from "Column Header" for row 0
			// and "Standard" for the others, while Syncfusion's grid merges all their properties
			// into each cell.
			BrushInfo interior = !style.BackColor.IsEmpty ? new BrushInfo(style.BackColor)
				: style.Interior ?? BaseInterior(row == 0 ? "Column Header" : "Standard");
			if (interior != null)
			{
				using (Brush brush = interior.CreateBrush(r))
				{
					g.FillRectangle(brush, r);
				}
			}
			Pen line = row == 0 ? SystemPens.ControlDark : SystemPens.ControlLight;
			g.DrawLine(line, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
			g.DrawLine(line, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);

			Rectangle text = Rectangle.FromLTRB(r.Left + 2, r.Top, r.Right - 2, r.Bottom - 1);
			ImageList images = style.ImageList;
			if (images != null && style.ImageIndex >= 0 && style.ImageIndex < images.Images.Count)
			{
				images.Draw(g, r.X, r.Y + (r.Height - images.ImageSize.Height) / 2, style.ImageIndex);
				text.X += images.ImageSize.Width;
				text.Width -= images.ImageSize.Width;
			}
			using (SolidBrush brush = new SolidBrush(style.TextColor.IsEmpty ? SystemColors.WindowText : style.TextColor))
			{
				g.DrawString(style.Text, font, brush, text, format);
			}
		}

		#endregion

		#region Mouse and keys

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			int h = Math.Max(1, DefaultRowHeight);
			if (e.Button == MouseButtons.Left && view.Contains(e.Location) && e.Y >= view.Y + h)
			{
				int col = 0;
				for (int x = view.X - hScrollBar.Value; col < ColCount; col++)
				{
					x += Cols.Hidden[col] ? 0 : ColWidths[col];
					if (e.X < x)
					{
						break;
					}
				}
				MoveCurrentCell(topRow + (e.Y - view.Y - h) / h, col);
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			topRow -= e.Delta / 120 * 3;
			UpdateScrollBars();
			Invalidate();
		}

		/// <summary>
		/// The grid uses the arrow and paging keys itself and lets Enter and Escape reach KeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				// Left and Right, like Enter and Escape, are kept as input keys, but OnKeyDown in
				// this stub does nothing with them, while Syncfusion's grid moves the current cell
				// sideways on Left and Right.
				case Keys.Left:
				case Keys.Right:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
				case Keys.Enter:
				case Keys.Escape:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			switch (e.KeyCode)
			{
				case Keys.Up:
					e.Handled = CurrentCell.Move(GridDirectionType.Up, 1, e.Shift);
					break;
				case Keys.Down:
					e.Handled = CurrentCell.Move(GridDirectionType.Down, 1, e.Shift);
					break;
				case Keys.PageUp:
					e.Handled = CurrentCell.Move(GridDirectionType.Up, VisibleRows, e.Shift);
					break;
				case Keys.PageDown:
					e.Handled = CurrentCell.Move(GridDirectionType.Down, VisibleRows, e.Shift);
					break;
				case Keys.Home:
					e.Handled = CurrentCell.Move(GridDirectionType.TopRow, 1, e.Shift);
					break;
				case Keys.End:
					e.Handled = CurrentCell.Move(GridDirectionType.BottomRow, 1, e.Shift);
					break;
			}
		}

		#endregion
	}

	#region Helpers

	public class GridCurrentCell
	{
		readonly GridControl grid;

		internal GridCurrentCell(GridControl grid)
		{
			this.grid = grid;
		}

		public int RowIndex { get; internal set; }
		public int ColIndex { get; internal set; }

		public bool MoveTo(GridRangeInfo range)
		{
			return grid.MoveCurrentCell(range.Top, ColIndex);
		}

		/// <summary>
		/// With one row selectable at a time, extendSelection changes nothing.
		/// </summary>
		public bool Move(GridDirectionType direction, int count, bool extendSelection)
		{
			switch (direction)
			{
				case GridDirectionType.TopRow:
					return grid.MoveCurrentCell(1, ColIndex);
				case GridDirectionType.BottomRow:
					return grid.MoveCurrentCell(grid.RowCount, ColIndex);
				case GridDirectionType.Up:
					return grid.MoveCurrentCell(Math.Max(1, RowIndex - count), ColIndex);
				default:
					return grid.MoveCurrentCell(Math.Min(grid.RowCount, RowIndex + count), ColIndex);
			}
		}
	}

	/// <summary>
	/// The grid's scroll bars never take the focus from the grid.
	/// </summary>
	class GridVScrollBar : VScrollBar
	{
		public GridVScrollBar()
		{
			SetStyle(ControlStyles.Selectable, false);
		}
	}

	public class GridHScrollBar : System.Windows.Forms.HScrollBar
	{
		public GridHScrollBar()
		{
			SetStyle(ControlStyles.Selectable, false);
		}

		public void SendScrollMessage(ScrollEventType type)
		{
			if (type == ScrollEventType.SmallIncrement)
			{
				Value = Math.Max(Value, Math.Min(Maximum - LargeChange + 1, Value + SmallChange));
			}
			else if (type == ScrollEventType.SmallDecrement)
			{
				Value = Math.Max(Minimum, Value - SmallChange);
			}
		}
	}

	/// <summary>
	/// A value per row or column index, with a default for those never set.
	/// </summary>
	public class GridIndexedValues<T>
	{
		readonly Dictionary<int, T> values = new Dictionary<int, T>();
		readonly Control owner;
		readonly T defaultValue;

		internal GridIndexedValues(Control owner, T defaultValue)
		{
			this.owner = owner;
			this.defaultValue = defaultValue;
		}

		public T this[int index]
		{
			get
			{
				T value;
				return values.TryGetValue(index, out value) ? value : defaultValue;
			}
			set
			{
				values[index] = value;
				owner.Invalidate();
			}
		}
	}

	public class GridCols
	{
		internal GridCols(Control owner)
		{
			Hidden = new GridIndexedValues<bool>(owner, false);
		}

		public GridIndexedValues<bool> Hidden { get; private set; }
	}

	public class GridProperties
	{
		public Color BackgroundColor { get; set; }
	}

	#endregion
}
