/*
 * Holds the LogView settings and text keys, a list that raises a change event as it grows, row and
 * message helpers, and a printer for a text file. LogViewData raises DataChanged when its count
 * reaches the first threshold, at each multiple of the general step, and on every Clear.
 * MessageHelper reads one static model reference, so that reference must be set before any helper
 * is called. PrintLog.Print opens the file and lets pd_PrintPage draw it page by page from a
 * single shared reader. It then closes the reader and deletes the file.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using BelneVel.KRCModel;
using BelneVel.LogView;
using BelneVel.KrcEventLog;


namespace BelneVel.LogView
{
	public class Constants
	{
		public Constants()
		{

		}
		public static readonly string strLandaliaRegKey = "SOFTWARE\\LANDALIA Roboter GmbH\\";
		public static readonly string strModulesRegKey = @"LANDALIA BOF\OCX Control's\";
		public static readonly string strVersionRegKey = "Version";
		public static readonly string strCurrentFilter = "CurrentFilter";
		public static readonly string strMaxLogEntries = "MaxLogEntries";
		public static readonly string strIsFilterActive = "IsFilterActive";
		public static readonly string strExportFile = "ExportFile";
		public static readonly string strInstallationDir = "InstallationDir";
		public static readonly string strStopReadingBufferOverrun = "StopReadingBufferOverrun";

		public static readonly string ModuleName = "LogView";
		public static readonly string SKBPageLog = "LogViewPageLog";
		public static readonly string SKBPageFilter = "LogViewPageFilter";
		public static readonly string SKBConfigure = "LogViewConfig";
		public static readonly string SKBUnknown = "LogViewUnknown";

		public static readonly string SKBMain = "skMain";

		/// <summary>
		/// Read once during static initialization, from the second element of Log.timeStampFormat.
		/// </summary>
		public static readonly string dateTimeFormatStr = Log.timeStampFormat[1];
		public static readonly int FilterAll = 7967;
	}

	public enum KeyCommands
	{
		Main							= 10,
		PgDown							= 11,
		PgUp							= 12,
		Refresh							= 13,
		NextTab							= 14,
		ApplyFilter						= 15,
		CheckFilter						= 16,
		Configure						= 20,
		Print							= 1010,
		Export						    = 1020
	}

	public enum DBKeys
	{
		Time,	
		Module,
		MsgNo,
		Optional,
		ItemCount,
		Details,
		LogViewColumnNo,
		LogViewColumnEntry,
		LogViewTabLog,
		LogEntriesFrame,
		LogEntriesDesc,
		LogEntriesText,
		LogViewConfigTitle,
		LogViewConfigQuestion,
		LogViewTabFilter,
		FilterAll,
		FilterClasses,
		FilterTypes,
		FilterBoot,
		FilterUser,
		FilterProcess,
		FilterInstallation,
		FilterSystem,
		FilterError,
		FilterWarning,
		FilterInfo,
		PrintConfig,
		PrintConfigFrame,
		FileNameText,
		BufferOverrunHandling,
		StopReadingBufferOverrun,
		BufferOverrunMessage,
		CountingLogs
	}

	public delegate void ControlTabPressedHandler(object sender, EventArgs e);

	public class LogViewData : ArrayList
	{
		public event DataChangedHandler	DataChanged;
		int firstUpdate;
		int generalUpdate;

		/// <summary>
		/// generalUpdate must not be zero, because Add takes Count modulo it and would throw
		/// DivideByZeroException.
		/// </summary>
		public LogViewData(int firstUpdate, int generalUpdate)
		{
			this.firstUpdate = firstUpdate;
			this.generalUpdate = generalUpdate;
		}

		public int FirstUpdate
		{
			get
			{ 
				return firstUpdate;
			}
		}

		public int GeneralUpdate
		{
			get
			{ 
				return generalUpdate;
			}
		
		}
		public override int Add(object value)
		{
			int retval = base.Add(value);
			// With firstUpdate 10 and generalUpdate 100, the event fires at counts 10, 100, 200
			// and so on, so items 101 to 199 raise no event until the 200th arrives.
			if ( (Count % generalUpdate) == 0 || Count == firstUpdate)
			{
				FireDataChanged(this, new EventArgs());
			}
			return retval;
		}

		public override void Clear()
		{
			base.Clear();
			// Fires even when the list was already empty, so listeners always refresh after a
			// Clear.
			FireDataChanged(this, new EventArgs());
		}

		private void FireDataChanged(object sender, EventArgs e)
		{
			// With no subscribers nothing is raised, and the list still changes.
			if(DataChanged != null)
			{
				DataChanged(sender, e);
			}
		}		
		
	}

	public delegate void DataChangedHandler(object sender, EventArgs e);

	public class RowData
	{
		private int imageIndex;
		private string number;
		private LogItem logItem;

		public RowData(int imageIndex, string number, LogItem logItem)
		{
			this.imageIndex = imageIndex;
			this.number = number;
			this.logItem = logItem;
		}

		public int ImageIndex
		{
			get
			{ 
				return imageIndex;
			}
		}

		public string Number
		{
			get
			{ 
				return number;
			}
		}

		public LogItem _LogItem
		{
			get
			{ 
				return logItem;
			}
		}

		public bool AfterBufferOverrun
		{
			get
			{
				// A row with no log item counts as not after an overrun instead of throwing.
				if (logItem == null)
				{
					return false;
				}
				else
				{
					return logItem.AfterBufferOverrun;
				}
			}
		}
	}

	/// <summary>
	/// Every method dereferences krcModel, and both source and module are the module name. Each
	/// message passes the enum's numeric value as its id and the enum's name as its text key.
	/// </summary>
	internal sealed class MessageHelper
	{
		internal static readonly string thisSource = Constants.ModuleName;
		internal static readonly string thisModule = Constants.ModuleName;

		internal static IKRCModel krcModel;

		internal static BelneVel.KRCModel.Messages.MessageData CreateInfo(Messages id, params string[] parameter)
		{
			// For Messages.OkLogExport this passes id 4 and the text key "OkLogExport".
			return krcModel.Messages.CreateMessage(BelneVel.KRCModel.Messages.MessageData.MessageTypes.Info,thisSource, (int)id, thisModule, id.ToString(), parameter);
		}

		internal static BelneVel.KRCModel.Messages.MessageData CreateState(Messages id, params string[] parameter)
		{
			return krcModel.Messages.CreateMessage(BelneVel.KRCModel.Messages.MessageData.MessageTypes.State, thisSource, (int)id, thisModule, id.ToString(), parameter);
		}

		internal static BelneVel.KRCModel.Messages.MessageData CreateQuitt(Messages id, params string[] parameter)
		{
			return krcModel.Messages.CreateMessage(BelneVel.KRCModel.Messages.MessageData.MessageTypes.Quit, thisSource, (int)id, thisModule, id.ToString(), parameter);
		}

		internal static BelneVel.KRCModel.Messages.DialogData CreateDialog(Messages id, params string[] answers)
		{
			return krcModel.Messages.CreateDialog(thisSource, (int)id, thisModule, id.ToString(), answers);
		}

		internal static LogBook.LogData CreateLog(LogMessages id,params string[] parameter)
		{
			// Every log entry gets the fixed class Meldung and type Userdef, and the id is cast to
			// uint.
			return krcModel.LogBook.CreateLog(LogBook.LogData.LogClasses.Meldung, LogBook.LogData.LogTypes.Userdef, thisSource, (uint)id, thisModule, id.ToString(), parameter); 
		}

		internal static BelneVel.KRCModel.Messages.DialogData ShowDialog(Messages id, params string[] answers)
		{
			// Returns the object that Messages.Add gives back, cast to DialogData, rather than the
			// dialog built here.
			return (BelneVel.KRCModel.Messages.DialogData)krcModel.Messages.Add(CreateDialog(id,answers));
		}

		internal static void SendInfo(Messages id, params string[] parameter)
		{
			krcModel.Messages.Add(CreateInfo(id,parameter));
		}

		internal static void SendInfo(Messages id)
		{
			krcModel.Messages.Add(CreateInfo(id));
		}

		internal static BelneVel.KRCModel.Messages.MessageData SendState(Messages id, params string[] parameter)
		{
			// Returns the object from Messages.Add, so the caller keeps a reference to the posted
			// state message.
			return krcModel.Messages.Add(CreateState(id, parameter));
		}

		internal static void WriteLog(LogMessages id, params string[] parameter)
		{
			krcModel.LogBook.Add(CreateLog(id,parameter)); 
		}
	}

	public enum Messages
	{
		ErrNoLogEntries,
		ErrNoValidFilter,
		ErrNoExportFileName,
		ErrGettingItems,
		OkLogExport,
		StartLogExport,
		NoPrinterDevice	
	}

	public enum LogMessages
	{
	}

	public class PrintLog
	{
		private Font printFont;
		private StreamReader streamToPrint;
		private string filePath;
		private string robName;
		/// <summary>
		/// Kept across PrintPage calls and pre-incremented for the footer, so the first page shows
		/// 1.
		/// </summary>
		private int pageNr = 0;   

		public PrintLog(string filePath, string robName)
		{
			this.filePath = filePath;			
			this.robName = robName;
		}

		private void pd_PrintPage(object sender, 
			System.Drawing.Printing.PrintPageEventArgs ev)
		{    
			float linesPerPage = 0;
			float yPos = 0;
			int count = 0;

			float leftMargin = ev.MarginBounds.Left;    
			float topMargin = ev.MarginBounds.Top;     
			string line=null;

			// MarginBounds is in hundredths of an inch, so the count is fractional. A 980 high
			// area with a 16 high font gives 61.25, and the loop then prints 62 lines, with count
			// running from 0 to 61.
			linesPerPage = ev.MarginBounds.Height / printFont.GetHeight(ev.Graphics);
     
			// Print each line of the file.
			while (count < linesPerPage && ((line=streamToPrint.ReadLine()) != null)) 
			{ 
				yPos = topMargin + (count *  printFont.GetHeight(ev.Graphics));
				ev.Graphics.DrawString(line, printFont, Brushes.Black,   leftMargin, yPos);     
				count++;
			}      
			
			string printText = string.Format("Robot: {0} - Page: {1}", robName, ++pageNr);
			SizeF measuredStringSize = ev.Graphics.MeasureString(printText,printFont);
			// Right-aligns the footer in the bottom margin, one footer height below the margin
			// bounds, clear of the last body line, which may reach up to one line past them. The
			// sizes are rounded up so the rectangle never clips the measured text.
			Rectangle r = new Rectangle((int)Math.Ceiling(ev.MarginBounds.Right - measuredStringSize.Width), (int)Math.Ceiling(ev.MarginBounds.Bottom + measuredStringSize.Height), (int)Math.Ceiling(measuredStringSize.Width), (int) Math.Ceiling(measuredStringSize.Height));			
			ev.Graphics.DrawString(printText, printFont, Brushes.Black, r);     
			
			// If more lines exist, print another page.
			if (streamToPrint.Peek() >= 0)
			{
				// The page filled before the reader reached the end of the file.
				ev.HasMorePages = true;
			}
			else
			{
				ev.HasMorePages = false;
			}
		}

		public void Print()
		{
			// The reader is opened before the try block, so if opening fails the finally block
			// does not run and the file is not deleted.
			streamToPrint = new StreamReader (filePath);
			try
			{
				printFont = new Font(FontFamily.GenericSansSerif, 10);
				PrintDocument pd = new PrintDocument();
				pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);				
				// StandardPrintController prints without the status dialog that PrintDocument
				// shows by default.
				pd.PrintController = new StandardPrintController();			
				// The order is left, right, top and bottom, in hundredths of an inch, and the
				// larger bottom margin holds the footer drawn below MarginBounds.
				pd.DefaultPageSettings.Margins = new Margins(50, 50, 50, 70);				
				// Blocks while PrintPage is called repeatedly until a page sets HasMorePages to
				// false.
				pd.Print();  				
				pd.Dispose();
			}
			finally
			{
				streamToPrint.Close();      
				// The file is deleted whether printing succeeded or threw.
				File.Delete(filePath);
				if (printFont != null)
					printFont.Dispose();
			}
		}    
	}
}
