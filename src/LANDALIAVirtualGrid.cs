using System;

using Syncfusion.Windows.Forms.Grid;



using System.Windows.Forms;	//for Keys enumeration

namespace BelneVel.LogView
{
	/// <summary>
	/// To implement a TabPressed event when CTRL+TAB is pressed
	/// </summary>
	public class LANDALIAVirtualGrid : Syncfusion.Windows.Forms.Grid.GridControl
	{
		private event ControlTabPressedHandler		mControlTabPressed;

		
		public event ControlTabPressedHandler		ControlTabPressed
		{
			add
			{
				lock (this)
				{
					mControlTabPressed += value;
				}
			}
			remove
			{
				lock (this)
				{
					mControlTabPressed -= value;
				}
			}
		}

		public LANDALIAVirtualGrid() : base()
		{
		}

		public override bool PreProcessMessage(ref  Message msg) 
		{ 
			// A key-down message's WParam carries only the key code; modifiers come from
			// Control.ModifierKeys. A character message's WParam is a character ('$' has the code
			// of Keys.Home), so it is no key here.
			int			keyValue	= (int)msg.WParam;

			Keys		operationKeys = msg.Msg == (int)Win32Messages.WM_KEYDOWN || msg.Msg == (int)Win32Messages.WM_SYSKEYDOWN ? (Keys)keyValue : Keys.None;
			bool		control = (Control.ModifierKeys & Keys.Control) != 0;
			bool		shift	= (Control.ModifierKeys & Keys.Shift  ) != 0;
			bool		alt		= (Control.ModifierKeys & Keys.Alt    ) != 0;

			// Ctrl+Tab is always consumed, even with no subscriber, so the grid never uses it
			// itself.
			if (control && !alt && operationKeys == Keys.Tab )
			{
				if (mControlTabPressed != null)
				{
					mControlTabPressed (this, EventArgs.Empty);
				}

				return true;
			}

			// Home and End reach the first or last row with or without Ctrl; Shift extends the
			// selection.
			if (!alt && operationKeys == Keys.Home) 
			{
				this.CurrentCell.Move(GridDirectionType.TopRow, 1, shift);
				return true;
			}
			if (!alt && operationKeys == Keys.End)  
			{
				this.CurrentCell.Move(GridDirectionType.BottomRow, 1, shift);
				return true;
			}

			if (alt || shift)
			{
				if (alt)
				{
					// Alt+Home and Alt+End are swallowed without action.
					if (operationKeys == Keys.End  || operationKeys == Keys.Home) 
					{
						return true;
					}
				}

				// With Alt or Shift, Left and Right scroll one step sideways instead of moving the
				// current cell.
				if (operationKeys == Keys.Left)
				{
					System.Console.WriteLine ("Scroll to left with ALT+LEFT");

					this.HScrollBar.SendScrollMessage (ScrollEventType.SmallDecrement);
					return true;
				}
				else
				{
					if (operationKeys == Keys.Right)
					{
						System.Console.WriteLine ("Scroll to right with ALT+RIGHT");

						this.HScrollBar.SendScrollMessage (ScrollEventType.SmallIncrement);
						return true;
					}
				}
			}

			return base.PreProcessMessage (ref msg); 
		} 
	}
}
