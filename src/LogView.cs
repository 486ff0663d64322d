/*
 * Loads event-log entries into a virtual grid, lets the user pick category and type filters in a
 * checkbox tree, and exports or prints the log as a text file. Soft-key commands are bound to
 * handlers in the constructor, and Show switches between the log tabs and a configuration panel.
 * Loading runs as an asynchronous delegate that adds RowData to logViewData; its DataChanged event
 * is marshalled to the UI thread to refresh the grid, and the running, canceled and startAgain
 * flags coordinate restarts. The filter bitmask and export settings are kept in a registry key and
 * shared by the tree, the status bar icons, loading and export.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using BelneVel.KrcEventLog;
using BelneVel.KRCModel.Commands;
using BelneVel.PlugIn;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Language;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Tools;
using Microsoft.Win32;

namespace BelneVel.LogView
{
	[PlugInPlacement(PlugIn.DispPlacement.Block,
		DisplayMode = PlugIn.DispMode.Full,
		CommandBarMode = PlugIn.CmdBarMode.Enabled
		)]
	public class LogView : PlugInBase, IPlugIn
	{
		#region Fields

		/// <summary>
		/// Path of the temporary print file; a non-empty value marks a print job in progress, so a
		/// second Print request is ignored until LogExportCb clears it.
		/// </summary>
		static string tempFileName = string.Empty;

		/// <summary>
		/// Bitmask of selected log categories and types, built by OR-ing the Tag values of checked
		/// tree leaves; it drives loading, export, the tree checkboxes and the status bar icons.
		/// </summary>
		int filter;
		uint maxLogEntries;
		/// <summary>
		/// True when Show received the filter as an argument; such a filter hides the filter tab,
		/// is not written back by SaveConfiguration, and stops Print and Export from rereading the
		/// stored settings.
		/// </summary>
		bool fixedFilter;
		bool applyFilterWhenExport;
		bool stopReadingWhenOneBufferOverruns;
		string exportFile;

		/// <summary>
		/// Count of rows added during the current load; it also serves as the offset for the
		/// displayed entry numbers and as the item count in the status bar.
		/// </summary>
		int indexOfCurrentItemToBeInstertedInList;
		/// <summary>
		/// Entry count reported before enumeration starts, used so the first added row is numbered
		/// with this total and later rows count down from it.
		/// </summary>
		int totalNrOfItemsMatchingTheFilter;

		ConfigurationPanel configPanel;
		/// <summary>
		/// Status message shown while an export runs; a non-null value also blocks a second export
		/// until LogExportCb removes it.
		/// </summary>
		MessageData msgData;
		LogViewData logViewData;

        private string machineName;
        /// <summary>
        /// Set to stop AddItemsToList between items; the background loop checks it once per entry.
        /// </summary>
        bool canceled;
		bool running;
		/// <summary>
		/// Requests a fresh load once the running one has stopped; AllItemsAdded reads it on the UI
		/// thread.
		/// </summary>
		bool startAgain;
		/// <summary>
		/// Ensures that row 1 is selected automatically only once per load; ResetLogView clears it.
		/// </summary>
		bool firstElementSelected;

		TreeNode rootAll;
		TreeNode rootLogCategories;
		TreeNode rootLogTypes;


		#region UI Fields
		
		private System.Windows.Forms.ImageList iconsFilterTree;
		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageLogItems;
		private Syncfusion.Windows.Forms.Tools.TabPageAdv tabPageFilter;
		private System.Windows.Forms.StatusBar statusBarTabPageLogItems;
		private System.Windows.Forms.StatusBarPanel sbPanelNrOfItems;
		private System.Windows.Forms.StatusBarPanel sbPanelFilterIcons;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv tabControl;
		private System.Windows.Forms.TreeView treeViewFilter;
		private System.Windows.Forms.ImageList imageListLogItems;
		private System.Windows.Forms.TextBox textBoxDetailledDescription;
		private LANDALIAVirtualGrid gridControlLogView;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Delegates

		/// <summary>
		/// Signatures used with BeginInvoke so that loading and exporting run off the UI thread and
		/// report back through AsyncCallback methods.
		/// </summary>
		delegate void AddItemsDelegate(IEnumerator logItemsEnumerator);
		delegate void ExportingDelegate(string fileName, bool applyFilter);
		delegate void SimpleFunctionDelegate();

		#endregion

		#endregion //Fields
		
		#region Constructor
		public LogView(DispMode dispMode, CmdBarMode commandBarMode)
			: this(dispMode, commandBarMode, ".") { }
		// Translation strings
		private string strTimeTranslation = DBKeys.Time.ToString();
		/// <summary>
		/// These hold the raw key names until SetUIStrings replaces them with translations for the
		/// detail box and export text.
		/// </summary>
		private string strModuleTranslation = DBKeys.Module.ToString();
		private string strMsgNoTranslation = DBKeys.MsgNo.ToString();
		private string strOptionalTranslation = DBKeys.Optional.ToString();

		public LogView(DispMode dispMode, CmdBarMode commandBarMode, string machineName) : 
			base(dispMode, commandBarMode)
		{
			// Builds the controls and hooks the virtual-grid events first; a failure here is shown
			// in a message box and construction continues.
			try
			{
				InitializeComponent();
                this.machineName = machineName;
                InitGrid();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message + "\n" + e.StackTrace);
			}
			// The tree is built from the filter just read, so ReadConfiguration must run before
			// InitializeTree.
			ReadConfiguration();
			InitializeTree(filter);

			configPanel = new ConfigurationPanel();
			configPanel.Dock = DockStyle.Fill;
			configPanel.BackColor = SystemColors.Control;
			tabControl.BackColor = SystemColors.Control;

			try
			{
				// Each soft-key command code is bound to its handler; any failure while
				// registering the commands or the Details key is swallowed.
				SetCommandMap(new CommandItem[]{					
										new CommandItem((short)KeyCommands.NextTab, new CommandItem.CommandDelegate(NextTabCommandHandler)),
										new CommandItem((short)KeyCommands.Refresh, new CommandItem.CommandDelegate(RefreshCommandHandler)),
										new CommandItem((short)KeyCommands.ApplyFilter, new CommandItem.CommandDelegate(ApplyFilterCommandHandler)),
										new CommandItem((short)KeyCommands.CheckFilter, new CommandItem.CommandDelegate(CheckFilterCommandHandler)),
										new CommandItem((short)KeyCommands.Print, new CommandItem.CommandDelegate(PrintCommandHandler)),
										new CommandItem((short)KeyCommands.Export, new CommandItem.CommandDelegate(ExportLogCommandHandler)),
										new CommandItem((short)KeyCommands.PgDown, new CommandItem.CommandDelegate(PgDownCommandHandler)),
										new CommandItem((short)KeyCommands.PgUp, new CommandItem.CommandDelegate(PgUpCommandHandler)),
										new CommandItem((short)KeyCommands.Configure, new CommandItem.CommandDelegate(ConfigureCommandHandler))
									});
                // Parameter key 4 scrolls the detail text box through OnIncParam; DisplayUIKeys
                // enables it only while the tab control is shown.
                thisPlugInDisplay.ParamKeyBar[4] = new ParamKeyButton { Text = DBKeys.Details.ToString() };
				thisPlugInDisplay.ParamKeyBar[4].Increment += OnIncParam;
			}
			catch (Exception)
			{
			}
		}

		#endregion //Constructor

        #region Properties

        public string MachineName
        {
            get { return machineName; }
            set { machineName = value; }
        }

        #endregion //Properties

        #region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LogView));
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle1 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle2 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle3 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridBaseStyle gridBaseStyle4 = new Syncfusion.Windows.Forms.Grid.GridBaseStyle();
			Syncfusion.Windows.Forms.Grid.GridStyleInfo gridStyleInfo1 = new Syncfusion.Windows.Forms.Grid.GridStyleInfo();
			this.imageListLogItems = new System.Windows.Forms.ImageList(this.components);
			this.iconsFilterTree = new System.Windows.Forms.ImageList(this.components);
			this.tabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
			this.tabPageLogItems = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.gridControlLogView = new BelneVel.LogView.LANDALIAVirtualGrid();
			this.textBoxDetailledDescription = new System.Windows.Forms.TextBox();
			this.statusBarTabPageLogItems = new System.Windows.Forms.StatusBar();
			this.sbPanelNrOfItems = new System.Windows.Forms.StatusBarPanel();
			this.sbPanelFilterIcons = new System.Windows.Forms.StatusBarPanel();
			this.tabPageFilter = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.treeViewFilter = new System.Windows.Forms.TreeView();
			((System.ComponentModel.ISupportInitialize)(this.tabControl)).BeginInit();
			this.tabControl.SuspendLayout();
			this.tabPageLogItems.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControlLogView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelNrOfItems)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelFilterIcons)).BeginInit();
			this.tabPageFilter.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageListLogItems
			// 
			this.imageListLogItems.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageListLogItems.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListLogItems.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLogItems.ImageStream")));
			this.imageListLogItems.TransparentColor = System.Drawing.Color.White;
			// 
			// iconsFilterTree
			// 
			this.iconsFilterTree.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.iconsFilterTree.ImageSize = new System.Drawing.Size(16, 16);
			this.iconsFilterTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("iconsFilterTree.ImageStream")));
			this.iconsFilterTree.TransparentColor = System.Drawing.Color.White;
			// 
			// tabControl
			// 
			this.tabControl.Alignment = TabAlignment.Bottom;
			this.tabControl.BackColor = SystemColors.Control;
			this.tabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
																													 this.tabPageLogItems,
																													 this.tabPageFilter});
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Name = "tabControl";
			this.tabControl.Size = new System.Drawing.Size(248, 408);
			this.tabControl.TabIndex = 1;
			this.tabControl.TabStop = false;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_SelectedIndexChanged);
			// 
			// tabPageLogItems
			// 
			this.tabPageLogItems.BackColor = System.Drawing.Color.Transparent;
			this.tabPageLogItems.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.gridControlLogView,
																																						 this.textBoxDetailledDescription,
																																						 this.statusBarTabPageLogItems});
			this.tabPageLogItems.DockPadding.Bottom = 3;
			this.tabPageLogItems.DockPadding.Left = 3;
			this.tabPageLogItems.DockPadding.Right = 2;
			this.tabPageLogItems.DockPadding.Top = 3;
			this.tabPageLogItems.Location = new System.Drawing.Point(1, 1);
			this.tabPageLogItems.Name = "tabPageLogItems";
			this.tabPageLogItems.Size = new System.Drawing.Size(245, 381);
			this.tabPageLogItems.TabIndex = 0;
			this.tabPageLogItems.Tag = Constants.SKBPageLog;
			this.tabPageLogItems.Text = "tabPageLogItems";
			this.tabPageLogItems.ThemesEnabled = false;
			// 
			// gridControlLogView
			// 
			this.gridControlLogView.ActivateCurrentCellBehavior = Syncfusion.Windows.Forms.Grid.GridCellActivateAction.None;
			this.gridControlLogView.AlphaBlendSelectionColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(49)), ((System.Byte)(106)), ((System.Byte)(197)));
			this.gridControlLogView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			gridBaseStyle1.Name = "Header";
			gridBaseStyle1.StyleInfo.Borders.Bottom = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
			gridBaseStyle1.StyleInfo.Borders.Left = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
			gridBaseStyle1.StyleInfo.Borders.Right = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
			gridBaseStyle1.StyleInfo.Borders.Top = new Syncfusion.Windows.Forms.Grid.GridBorder(Syncfusion.Windows.Forms.Grid.GridBorderStyle.Solid);
			gridBaseStyle1.StyleInfo.CellType = "Header";
			gridBaseStyle1.StyleInfo.Font.Bold = false;
			gridBaseStyle1.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, new Syncfusion.Drawing.BrushInfoColorArrayList(new System.Drawing.Color[] {
																																																																														 System.Drawing.Color.FromArgb(((System.Byte)(238)), ((System.Byte)(234)), ((System.Byte)(216))),
																																																																														 System.Drawing.Color.FromArgb(((System.Byte)(203)), ((System.Byte)(199)), ((System.Byte)(184)))}));
			gridBaseStyle1.StyleInfo.VerticalAlignment = Syncfusion.Windows.Forms.Grid.GridVerticalAlignment.Middle;
			gridBaseStyle2.Name = "Column Header";
			gridBaseStyle2.StyleInfo.BaseStyle = "Header";
			gridBaseStyle2.StyleInfo.Clickable = false;
			gridBaseStyle2.StyleInfo.Enabled = false;
			gridBaseStyle2.StyleInfo.Font.Bold = false;
			gridBaseStyle2.StyleInfo.Font.Facename = "Microsoft Sans Serif";
			gridBaseStyle2.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left;
			gridBaseStyle2.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Control);
			gridBaseStyle2.StyleInfo.ReadOnly = true;
			gridBaseStyle2.StyleInfo.Themed = false;
			gridBaseStyle2.StyleInfo.Trimming = System.Drawing.StringTrimming.EllipsisCharacter;
			gridBaseStyle2.StyleInfo.WrapText = false;
			gridBaseStyle3.Name = "Row Header";
			gridBaseStyle3.StyleInfo.BaseStyle = "Header";
			gridBaseStyle3.StyleInfo.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Left;
			gridBaseStyle3.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, new Syncfusion.Drawing.BrushInfoColorArrayList(new System.Drawing.Color[] {
																																																																													 System.Drawing.Color.FromArgb(((System.Byte)(238)), ((System.Byte)(234)), ((System.Byte)(216))),
																																																																													 System.Drawing.Color.FromArgb(((System.Byte)(203)), ((System.Byte)(199)), ((System.Byte)(184)))}));
			gridBaseStyle4.Name = "Standard";
			gridBaseStyle4.StyleInfo.CellType = "Static";
			gridBaseStyle4.StyleInfo.Font.Facename = "Microsoft Sans Serif";
			gridBaseStyle4.StyleInfo.Interior = new Syncfusion.Drawing.BrushInfo(System.Drawing.SystemColors.Window);
			this.gridControlLogView.BaseStylesMap.AddRange(new Syncfusion.Windows.Forms.Grid.GridBaseStyle[] {
			                                                                                                    	gridBaseStyle1,
			                                                                                                    	gridBaseStyle2,
			                                                                                                    	gridBaseStyle3,
			                                                                                                    	gridBaseStyle4});
			this.gridControlLogView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridControlLogView.ColCount = 3;
			this.gridControlLogView.Data = ((Syncfusion.Windows.Forms.Grid.GridData)(resources.GetObject("gridControlLogView.Data")));
			this.gridControlLogView.DefaultRowHeight = 16;
			this.gridControlLogView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.gridControlLogView.HScrollPixel = true;
			this.gridControlLogView.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.One;
			this.gridControlLogView.Location = new System.Drawing.Point(3, 18);
			this.gridControlLogView.Name = "gridControlLogView";
			this.gridControlLogView.NumberedColHeaders = false;
			this.gridControlLogView.NumberedRowHeaders = false;
			this.gridControlLogView.Properties.BackgroundColor = System.Drawing.SystemColors.Window;
			this.gridControlLogView.RowCount = 0;
			this.gridControlLogView.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.HideAlways;
			this.gridControlLogView.Size = new System.Drawing.Size(240, 252);
			this.gridControlLogView.SmartSizeBox = false;
			this.gridControlLogView.TabIndex = 3;
			gridStyleInfo1.Font.Bold = false;
			gridStyleInfo1.Font.Facename = "Microsoft Sans Serif";
			gridStyleInfo1.Font.Italic = false;
			gridStyleInfo1.Font.Size = 8.25F;
			gridStyleInfo1.Font.Strikeout = false;
			gridStyleInfo1.Font.Underline = false;
			gridStyleInfo1.Font.Unit = System.Drawing.GraphicsUnit.Point;
			gridStyleInfo1.ImageList = this.imageListLogItems;
			this.gridControlLogView.TableStyle = gridStyleInfo1;
			this.gridControlLogView.TabStop = false;
			this.gridControlLogView.Text = "gridControl1";
			this.gridControlLogView.PrepareViewStyleInfo += this.GridControlLogView_PrepareViewStyleInfo;
			this.gridControlLogView.SelectionChanged += this.GridControlLogView_SelectionChanged;
			this.gridControlLogView.CurrentCellMoving += this.GridControlLogView_CurrentCellMoving;
			this.gridControlLogView.KeyDown += gridControlLogView_KeyDown;
			this.gridControlLogView.CurrentCellActivating += this.GridControlLogView_CurrentCellActivating;
			// 
			// textBoxDetailledDescription
			// 
			this.textBoxDetailledDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxDetailledDescription.Location = new System.Drawing.Point(3, 269);
			this.textBoxDetailledDescription.Size = new System.Drawing.Size(240, 88);
			this.textBoxDetailledDescription.Multiline = true;
			this.textBoxDetailledDescription.Name = "textBoxDetailledDescription";
			this.textBoxDetailledDescription.ReadOnly = true;
			this.textBoxDetailledDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDetailledDescription.TabIndex = 1;
			this.textBoxDetailledDescription.TabStop = false;
			this.textBoxDetailledDescription.Text = "textBoxDetailledDescription";
			// 
			// statusBarTabPageLogItems
			// 
			this.statusBarTabPageLogItems.Location = new System.Drawing.Point(3, 356);
			this.statusBarTabPageLogItems.Name = "statusBarTabPageLogItems";
			this.statusBarTabPageLogItems.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																																																 this.sbPanelNrOfItems,
																																																 this.sbPanelFilterIcons});
			this.statusBarTabPageLogItems.ShowPanels = true;
			this.statusBarTabPageLogItems.Size = new System.Drawing.Size(240, 22);
			this.statusBarTabPageLogItems.SizingGrip = false;
			this.statusBarTabPageLogItems.TabIndex = 2;
			this.statusBarTabPageLogItems.Text = "statusBarTabPageLogItems";
			this.statusBarTabPageLogItems.DrawItem += this.StatusBarTabPageLogItems_DrawItem;
			// 
			// sbPanelNrOfItems
			// 
			this.sbPanelNrOfItems.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbPanelNrOfItems.MinWidth = 0;
			this.sbPanelNrOfItems.Text = "NrOfItems";
			this.sbPanelNrOfItems.Width = 75;	
			// 
			// sbPanelFilterIcons
			// 
			this.sbPanelFilterIcons.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.sbPanelFilterIcons.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbPanelFilterIcons.Style = System.Windows.Forms.StatusBarPanelStyle.OwnerDraw;
			this.sbPanelFilterIcons.Text = "sbPanelFilterIcons";
			this.sbPanelFilterIcons.Width = 165;
			// 
			// tabPageFilter
			// 
			this.tabPageFilter.BackColor = System.Drawing.Color.Transparent;
			this.tabPageFilter.Controls.AddRange(new System.Windows.Forms.Control[] {
																																								this.treeViewFilter});
			this.tabPageFilter.DockPadding.Bottom = 2;
			this.tabPageFilter.DockPadding.Left = 3;
			this.tabPageFilter.DockPadding.Right = 3;
			this.tabPageFilter.DockPadding.Top = 3;
			this.tabPageFilter.Location = new System.Drawing.Point(1, 1);
			this.tabPageFilter.Name = "tabPageFilter";
			this.tabPageFilter.Size = new System.Drawing.Size(245, 381);
			this.tabPageFilter.TabIndex = 1;
			this.tabPageFilter.Tag = Constants.SKBPageFilter;
			this.tabPageFilter.Text = "tabPageFilter";
			this.tabPageFilter.ThemesEnabled = false;
			// 
			// treeViewFilter
			// 
			this.treeViewFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.treeViewFilter.CheckBoxes = true;
			this.treeViewFilter.HideSelection = false;
			this.treeViewFilter.ImageList = this.iconsFilterTree;
			this.treeViewFilter.Indent = 20;
			this.treeViewFilter.ItemHeight = 20;
			this.treeViewFilter.Location = new System.Drawing.Point(3, 18);
			this.treeViewFilter.Name = "treeViewFilter";
			this.treeViewFilter.Size = new System.Drawing.Size(240, 360);
			this.treeViewFilter.TabIndex = 0;
			this.treeViewFilter.TabStop = false;
			this.treeViewFilter.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewFilter_AfterCheck);
			this.treeViewFilter.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.CancelTreeNodeNavigation);
			this.treeViewFilter.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.CancelTreeNodeNavigation);
			// 
			// LogView
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																 this.tabControl});
			this.Name = "LogView";
			this.Size = new System.Drawing.Size(248, 408);
			this.BackColorChanged += new EventHandler(LogView_BackColorChanged);
			((System.ComponentModel.ISupportInitialize)(this.tabControl)).EndInit();
			this.tabControl.ResumeLayout(false);
			this.tabPageLogItems.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControlLogView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelNrOfItems)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanelFilterIcons)).EndInit();
			this.tabPageFilter.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Command Handlers

		void PrintCommandHandler(object[] args)
		{
			// Returns at once when a print is already pending, because the temp file name doubles
			// as the busy marker.
			if (tempFileName != string.Empty)
				return;

			tempFileName = Path.GetTempFileName();
			
			try
			{
				// Unless the filter came in as a fixed argument, the stored settings are reloaded
				// so the print uses the current registry values.
				if (!fixedFilter)
					ReadConfiguration();
				// The second argument tells StartLogExporting that this is a print job, not
				// whether to filter; filtering follows applyFilterWhenExport.
				StartLogExporting(tempFileName, true);
			}
			catch (Exception e)
			{
				Trace.Assert(false, "LogView: PrintCommandHandler " + e.Message, e.StackTrace);
				MessageHelper.SendInfo(Messages.NoPrinterDevice);
			}
		}

		void ExportLogCommandHandler(object[] args)
		{
			// A pending export status message means an export is still running, so the request is
			// dropped.
			if (msgData != null)
				return;

			try
			{
				if (!fixedFilter)
					ReadConfiguration();
				StartLogExporting(exportFile, false);
			}
			catch (Exception e)
			{
				Trace.Assert(false, "LogView: ExportLogCommandHandler " + e.Message, e.StackTrace);
				if (msgData!= null)
				{
					msgData.Remove();
					msgData = null;
				}
				MessageHelper.SendInfo(Messages.ErrNoExportFileName);
			}
		}

		/// <summary>
		/// Toggling Checked in code raises AfterCheck with action Unknown, which the handler
		/// ignores, so it is called again here with ByKeyboard to update child and parent nodes.
		/// </summary>
		void CheckFilterCommandHandler(object[] args)
		{
			if (treeViewFilter.SelectedNode != null)
			{
				treeViewFilter.SelectedNode.Checked = !treeViewFilter.SelectedNode.Checked;
				TreeViewFilter_AfterCheck(this, new TreeViewEventArgs(treeViewFilter.SelectedNode, TreeViewAction.ByKeyboard));
			}
		}

		void ApplyFilterCommandHandler(object[] args)
		{
			// Both masks must keep at least one bit set, so at least one leaf in each tree group
			// has to be checked; otherwise the filter is rejected and nothing is saved.
			int filter = GetFilterFromTree();
			if ((filter & 0x1F) == 0 ||
				(filter & 0x1F00) == 0)
			{
				MessageHelper.SendInfo(Messages.ErrNoValidFilter);
				return;
			}
			this.filter = filter;
			SaveConfiguration();
			// Updating the status bar redraws the owner-drawn filter icons from the new filter
			// before the reload starts.
			statusBarTabPageLogItems.Update();
			RefreshCommandHandler(null);
		}

		void RefreshCommandHandler(object[] args)
		{
			try
			{
				// While a load is running, it is only asked to stop and flagged for restart;
				// AllItemsAdded calls back into this method once the worker has ended.
				if (running)
				{
					canceled = true;
					startAgain = true;

				}
				else
				{
					startAgain = false;

					ResetLogView();
					EventLogReader eventLogReader = new EventLogReader(machineName, filter, stopReadingWhenOneBufferOverruns);
					textBoxDetailledDescription.Text = GetTranslation(DBKeys.CountingLogs);
					textBoxDetailledDescription.Refresh();
					// The matching-entry count is read before enumeration; zero skips the worker
					// entirely and shows the no-entries message in both the message area and the
					// detail box.
					totalNrOfItemsMatchingTheFilter = LogEntriesEnumerator.GetMaxNrOfEntries(machineName, filter, stopReadingWhenOneBufferOverruns);
					if (totalNrOfItemsMatchingTheFilter > 0)
					{
						IEnumerator logItemsEnumerator = eventLogReader.Entries.GetEnumerator();
						StartAddItemsToGrid(logItemsEnumerator);
					}
					else
					{
						MessageHelper.SendInfo(Messages.ErrNoLogEntries);
						textBoxDetailledDescription.Text = GetTranslation(Messages.ErrNoLogEntries.ToString());
						textBoxDetailledDescription.Refresh();
					}
				}

			}
			catch (Exception e)
			{
				MessageHelper.SendInfo(Messages.ErrGettingItems, new string[1] {e.Message});
			}
		}

		void NextTabCommandHandler(object[] args)
		{
			int nextIndex = tabControl.SelectedIndex;
			// Moves to the next tab and wraps to the first; with two pages, index 1 goes back to
			// 0.
			tabControl.SelectedIndex = nextIndex + 1 < tabControl.TabPages.Count ? nextIndex + 1 : 0;
		}

		void PgDownCommandHandler(object[] args)
		{
			// Sends a Page Down key message straight to the grid's window so it scrolls the same
			// way as the real key would.
			User32Wrapper.SafeSendMessage(gridControlLogView.Handle, Win32Messages.WM_KEYDOWN, Win32MessagesParameters.PageDown, Win32MessagesParameters.Zero);
			
		}

		void PgUpCommandHandler(object[] args)
		{
			User32Wrapper.SafeSendMessage(gridControlLogView.Handle, Win32Messages.WM_KEYDOWN, Win32MessagesParameters.PageUp, Win32MessagesParameters.Zero);
		}

		void ConfigureCommandHandler(object[] args)
		{
			// Reuses Show with the Configure code as a string, because Show parses its first
			// argument as an int.
			Show(new object[] { ((int)KeyCommands.Configure).ToString(CultureInfo.InvariantCulture) });
		}

		#endregion

		#region Grid Handlers

		/// <summary>
		/// Virtual-mode row count: the grid has no stored rows, so it asks here and gets the number
		/// of loaded entries, or 0 before the data exists.
		/// </summary>
		private void GridQueryRowCount(object sender, Syncfusion.Windows.Forms.Grid.GridRowColCountEventArgs e)
		{
			if (logViewData == null)
                e.Count = 0;
			else
				e.Count = logViewData.Count;
			e.Handled = true;

		}

		/// <summary>
		/// Always three data columns: icon, entry number and description; column 0 is hidden.
		/// </summary>
		private void GridQueryColCount(object sender, Syncfusion.Windows.Forms.Grid.GridRowColCountEventArgs e)
		{
			e.Count = 3;
			e.Handled = true;
		}

		/// <summary>
		/// Grid row 0 is the header, so grid row r shows logViewData[r - 1]; for example row 1 is
		/// the first entry added. Rows for entries after a buffer overrun get a light gray
		/// background in every column, and any exception while filling a cell is swallowed.
		/// </summary>
		private void GridQueryCellInfo(object sender, Syncfusion.Windows.Forms.Grid.GridQueryCellInfoEventArgs e)
		{
            try
            {
                if (e.RowIndex > 0 && e.ColIndex > 0)
                {
                    if (logViewData.Count > 0 && logViewData.Count > (e.RowIndex - 1))
                    {
                        RowData rowData = (RowData)logViewData[e.RowIndex - 1];
                        if (e.ColIndex == 1)
                        {
                            if (rowData.AfterBufferOverrun)
                            {
                                e.Style.BackColor = Color.LightGray;
                            }
                            // The image index comes from GetImageIndex and picks an icon from
                            // imageListLogItems, which is set as the table style's image list.
                            e.Style.ImageIndex = rowData.ImageIndex;
                        }
                        else if (e.ColIndex == 2)
                        {
                            if (rowData.AfterBufferOverrun)
                            {
                                e.Style.BackColor = Color.LightGray;
                            }
                            e.Style.CellValue = rowData.Number;
                        }
                        else if (e.ColIndex == 3)
                        {
                            if (rowData.AfterBufferOverrun)
                            {
                                e.Style.BackColor = Color.LightGray;
                            }
                            e.Style.CellValue = GetDescription(rowData._LogItem);
                        }
                    }
                    // Marked handled even when the row is past the loaded data, so the grid shows
                    // an empty cell instead of stored data.
                    e.Handled = true;
                }
            }
            catch (Exception) { }
		}

		void OnRefreshGrid(object sender, EventArgs e)
		{
			// DataChanged is raised from the loader thread, so the call is re-posted synchronously
			// onto the grid's UI thread.
			if (gridControlLogView.InvokeRequired)
			{
				EventHandler	d = new EventHandler(OnRefreshGrid);
				gridControlLogView.Invoke(d, new object[] {sender, e});
			}
            else
            {
                // The status bar count shows how many rows have been added so far, not the total
                // expected.
                sbPanelNrOfItems.Text = krcModel.Language.GetLanguageString(Constants.ModuleName,DBKeys.ItemCount.ToString(), indexOfCurrentItemToBeInstertedInList.ToString());
                statusBarTabPageLogItems.Update();
                gridControlLogView.Refresh();
                if (!firstElementSelected && logViewData.Count > 0)
                {
                    // firstElementSelected only becomes true when MoveTo succeeds, so the
                    // selection is tried again on later refreshes if it fails.
                    firstElementSelected = gridControlLogView.CurrentCell.MoveTo(GridRangeInfo.Row(1));
                    gridControlLogView.Selections.SelectRange(GridRangeInfo.Row(1), true);
                    gridControlLogView.Select();
                }
            }
		}

		#endregion

		#region Overrides

		protected override void OnShowHelp()
		{
			// With no selected data row, help is raised with empty module and key strings.
			string module = string.Empty;
			string key = string.Empty;
			if (SelectedGridRow > 0)
			{
				LogItem logItem = ((RowData)logViewData[SelectedGridRow - 1])._LogItem;
				if (logItem != null)
				{
					module = logItem.DBModuleName;
					key = logItem.DBKey;
				}
			}
			RaiseHelp(module, key);
		}

		protected override void OnNewLanguage()
		{
			SetUIStrings();
		}

		protected override void OnCancel()
		{
			// Both views are removed, the display is set back to Full and any running load is
			// asked to stop.
			this.Controls.Remove(tabControl);
			this.Controls.Remove(configPanel);
			thisPlugInDisplay.DisplayMode = DispMode.Full;
			fixedFilter = false;
			if (running)
			{
				canceled = true;
			}
		}

		protected override void OnApply()
		{
			// Settings are taken from the panel and saved only when the panel was on screen;
			// otherwise Apply just closes the views.
			if (this.Controls.Contains(configPanel))
			{
				configPanel.GetConfiguration(ref this.applyFilterWhenExport, ref this.exportFile, ref this.stopReadingWhenOneBufferOverruns);
				SaveConfiguration();
			}
			this.Controls.Remove(tabControl);
			this.Controls.Remove(configPanel);
			if (running)
			{
				canceled = true;
			}
		}

		/// <summary>
		/// Shows the PlugIn
		/// </summary>
		/// <param name="args"></param>
		public override void Show(object[] args)
		{
			// The first argument carries a command code as a string; a missing, non-string or
			// non-numeric value falls back to the main view.
			int commandFromSoftKeybar = (int)KeyCommands.Main;
			try
			{
				if (args.Length > 0)
					commandFromSoftKeybar = int.Parse((string)args[0]);
			}
			catch 
			{
				commandFromSoftKeybar = (int)KeyCommands.Main;
			}

			switch (commandFromSoftKeybar)
			{
				case (int)KeyCommands.Configure:
					thisPlugInDisplay.DisplayMode = DispMode.Maximize;
					this.Controls.Remove(tabControl);
					this.Controls.Add(configPanel);
					configPanel.BringToFront();
					// The panel is filled from the current fields each time it opens, so unsaved
					// edits from an earlier opening are discarded.
					configPanel.SetValues(this.applyFilterWhenExport, this.exportFile, this.stopReadingWhenOneBufferOverruns);
					configPanel.BackColor = BackColor;
					ActiveControl = configPanel;
					DisplayUIKeys();
					configPanel.SelectFirstComponent();
					break;
				case (int)KeyCommands.Print:
					PrintCommandHandler(null);
					break;
				case (int)KeyCommands.Main:
				default:
					thisPlugInDisplay.DisplayMode = DispMode.Maximize;
					this.Controls.Remove(configPanel);
					if (!this.Controls.Contains(tabControl))
						this.Controls.Add(tabControl);

					try
					{
						// A second argument supplies a fixed filter for this showing; without it
						// the stored filter is reloaded and mirrored into the tree.
						if (args.Length > 1)
						{
							filter = int.Parse((string)args[1]);
							fixedFilter = true;
						}
						else
						{
							// default
							ReadConfiguration();
							fixedFilter = false;
							if (treeViewFilter != null && treeViewFilter.Nodes.Count > 0)
							{
								TreeNode root = treeViewFilter.Nodes[0];
								ApplyFilterToTree(filter, root);
							}
						}
					}
					catch 
					{
						// A bad filter argument falls back to FilterAll with the filter tab kept.
						filter = Constants.FilterAll;
						fixedFilter = false;
					}
					// A fixed filter removes the filter tab so the user cannot change it; the tab
					// is put back when a later call has no fixed filter. The reload only runs when
					// the display mode is not Full.
					if (thisPlugInDisplay.DisplayMode != DispMode.Full)
					{
						if (fixedFilter)
							this.tabControl.TabPages.Remove(tabPageFilter);
						else if(!this.tabControl.TabPages.Contains(tabPageFilter))
							this.tabControl.TabPages.Add(tabPageFilter);
				
						RefreshCommandHandler(null);
					}
					DisplayUIKeys();
					gridControlLogView.Focus();
					gridControlLogView.Select();
					ActiveControl = gridControlLogView;
					break;
			}
		}

		protected override void OnConnection()
		{
			base.OnConnection();
			// The message helper is static, so the model it uses must be set here before any
			// messages are sent.
			MessageHelper.krcModel = krcModel;
		}


		private void InitGrid()
		{
			// Set up layout and behavior data
			gridControlLogView.Cols.Hidden[0] = true;
			gridControlLogView.ColCount = 3;
			// Virtual mode: cell, row and column data come from the Query handlers attached below
			// instead of stored grid data.
			gridControlLogView.ResetVolatileData();
			gridControlLogView.QueryCellInfo += new GridQueryCellInfoEventHandler(GridQueryCellInfo);
			gridControlLogView.QueryRowCount += new GridRowColCountEventHandler(GridQueryRowCount);
			gridControlLogView.QueryColCount += new GridRowColCountEventHandler(GridQueryColCount);
            gridControlLogView.ControlTabPressed += new ControlTabPressedHandler(gridControl_OnControlTabPressed);
			gridControlLogView.ColWidths[1] = 17;
			gridControlLogView.ColWidths[2] = 50;
			gridControlLogView.ColWidths[3] = 300;	 
			gridControlLogView.HScrollBar.SmallChange = 3;

			logViewData = new LogViewData(23, 297);
			// Every change to the row store triggers OnRefreshGrid, which updates the count,
			// repaints and selects the first row.
			logViewData.DataChanged += new DataChangedHandler(OnRefreshGrid);
		}

		private void StartLogExporting(string fileName, bool print)
		{
			// Only exports show a status message; prints report errors through LogExportCb alone.
			if (!print)
			{
				msgData = MessageHelper.SendState(Messages.StartLogExport);
			}

			ExportingDelegate exportDelegate = new ExportingDelegate(ExportLogToFile);
			// The print flag travels as AsyncState so the callback knows whether to print the temp
			// file or report the export path.
			exportDelegate.BeginInvoke(fileName, applyFilterWhenExport, new AsyncCallback(LogExportCb), print);
		}

		/// <summary>
		/// Runs on a pool thread after ExportLogToFile ends; EndInvoke rethrows any exception from
		/// the export, so both outcomes are handled here.
		/// </summary>
		private void LogExportCb(IAsyncResult ar)
		{
			bool print = (bool)ar.AsyncState;
			try
			{
				AsyncResult async = (AsyncResult)ar;
				ExportingDelegate exportDelegate = (ExportingDelegate)async.AsyncDelegate;
				exportDelegate.EndInvoke(async);
				if (!print) 
				{
					MessageHelper.SendInfo(Messages.OkLogExport, new string[1] { this.exportFile });
				}
				else
				{
					// The file printed is the one just written to tempFileName, labelled with the
					// local machine name.
					PrintLog printLog = new PrintLog(tempFileName, Environment.MachineName);
					printLog.Print();
				}
			}
			catch (Exception)
			{
				if (!print)
					MessageHelper.SendInfo(Messages.ErrNoExportFileName);
				else
				{
					MessageHelper.SendInfo(Messages.NoPrinterDevice);
					tempFileName = string.Empty;
				}
			}
			finally
			{
				// tempFileName is reset whether printing worked or failed, which lets the next
				// Print command start.
				if (print)
				{
					tempFileName = string.Empty;
				}
			}
			// The export status message is removed only after the result message has been sent.
			if (msgData != null && !print)
			{
				msgData.Remove();
				msgData = null;
			}
		}

		private int SelectedGridRow
		{
			get
			{
				// Top row of the active selection range; 0 means the header row, so callers treat
				// values below 1 as no selection.
				return gridControlLogView.Selections.Ranges.ActiveRange.Top;
			}
		}

		private void DisplayUIKeys()
		{
			// The soft-key bar set is taken from the selected tab's Tag, falls back to the main
			// set when the Tag is null, and uses the configure set when the config panel is shown.
			string SK = Constants.SKBUnknown;
			if (this.Controls.Contains(tabControl))
			{
				if (tabControl.SelectedTab != null)
				{
					if (tabControl.SelectedTab.Tag == null)
						SK = Constants.SKBMain;
					else
						SK = (string)tabControl.SelectedTab.Tag;
				}
				thisPlugInDisplay.ParamKeyBar[4].Enabled = true;
			}
			else
			{
				SK = Constants.SKBConfigure;
				thisPlugInDisplay.ParamKeyBar[4].Enabled = false;
			}
			SetSoftKeyBar(SK);
		}

		private void StartAddItemsToGrid(IEnumerator logItemsEnumerator)
		{
			// running is set before the worker starts, so a Refresh arriving during the load takes
			// the cancel-and-restart branch.
			running = true;
			AddItemsDelegate addItemsDelegate = new AddItemsDelegate(AddItemsToList);
			addItemsDelegate.BeginInvoke(logItemsEnumerator, new AsyncCallback(AllItemsAdded), null);
		}

		private void AllItemsAdded(IAsyncResult ar)
		{
			try
			{
				// Called twice when it starts off the UI thread: once on the pool thread and again
				// through Invoke. Both passes clear the flags, and only the UI-thread pass
				// restarts or does the final refresh.
				canceled = false;
				running = false;
				if (InvokeRequired)
				{
					AsyncCallback d = new AsyncCallback(AllItemsAdded);
					Invoke(d, new object[] {ar});
				}
				else if (startAgain)
				{
					RefreshCommandHandler(null);
				}
				else
				{
					OnRefreshGrid(this, EventArgs.Empty);
				}
			}
			catch (Exception) { }
		}

		private void ResetLogView()
		{
			// Can be called from any thread; it runs itself again on the grid's UI thread before
			// touching controls.
			if (InvokeRequired)
			{
				SimpleFunctionDelegate d = new SimpleFunctionDelegate(ResetLogView);
				gridControlLogView.Invoke(d);
			}
            else
            {
                logViewData.Clear();
                firstElementSelected = false;
                gridControlLogView.Selections.Ranges.Clear();
                gridControlLogView.Clear(false);
                textBoxDetailledDescription.Text = String.Empty;
                totalNrOfItemsMatchingTheFilter = 0;
                indexOfCurrentItemToBeInstertedInList = 0;
                sbPanelNrOfItems.Text = krcModel.Language.GetLanguageString(Constants.ModuleName, DBKeys.ItemCount.ToString(), indexOfCurrentItemToBeInstertedInList.ToString());
                statusBarTabPageLogItems.Refresh();
                // Switching to the log tab ensures the user sees the rows as they arrive.
                tabControl.SelectedTab = tabPageLogItems;
                tabControl.Update();
            }

		}

		/// <summary>
		/// Runs on a pool thread. Each entry is numbered total minus index, so with 120 matching
		/// entries the rows read 120, 119, 118 and so on; the loop stops early when canceled is
		/// set, checked after each MoveNext.
		/// </summary>
		private void AddItemsToList(IEnumerator logItemsEnumerator)
		{
            try
            {
                while (logItemsEnumerator.MoveNext() && !canceled)
                {
                    LogItem logItem = (LogItem)logItemsEnumerator.Current;
                    string strNumber = String.Format(CultureInfo.InvariantCulture, "{0}", totalNrOfItemsMatchingTheFilter - indexOfCurrentItemToBeInstertedInList);
                    RowData rd = new RowData(GetImageIndex(logItem), strNumber, logItem);
                    indexOfCurrentItemToBeInstertedInList++;
                    logViewData.Add(rd);
                }
                // Reports no entries when the enumeration yielded none even though the earlier
                // count was positive.
                if (logViewData.Count <= 0)
                {
                    MessageHelper.SendInfo(Messages.ErrNoLogEntries);
                }

            }
            catch (Exception e)
            {
                MessageHelper.SendInfo(Messages.ErrGettingItems, new string[1] {e.Message});
            }
		}

		/// <summary>
		/// Returns the translated category name, or an empty string for a category not listed.
		/// </summary>
		string GetLogItemCategory(LogItem logItem)
		{
			string Result = String.Empty;

			switch (logItem.Category)
			{
				case LogCategory.Boot:
					Result = GetTranslation(DBKeys.FilterBoot);
					break;
				case LogCategory.User:
					Result = GetTranslation(DBKeys.FilterUser);
					break;
				case LogCategory.Process:
					Result = GetTranslation(DBKeys.FilterProcess);
					break;
				case LogCategory.System:
					Result = GetTranslation(DBKeys.FilterSystem);
					break;
				case LogCategory.Installation:
					Result = GetTranslation(DBKeys.FilterInstallation);
					break;
			}
			return Result;
		}

		string GetLogItemClassType(LogItem logItem)
		{
			string Result = String.Empty;

			switch (logItem.Type)
			{
				case LogType.Information:
					Result = GetTranslation(DBKeys.FilterInfo);
					break;
				case LogType.Warning:
					Result = GetTranslation(DBKeys.FilterWarning);
					break;
				case LogType.Error:
					Result = GetTranslation(DBKeys.FilterError);
					break;
			}
			return Result;
		}

		public string FormatLogEntryForExport(LogItem logItem)
		{
			// Builds a block of the time, the full translated text, a module and message-number
			// line, and an optional line when Optional is not empty.
			StringBuilder Result = new StringBuilder (300);
			
			Result.Append(logItem.GeneratedTime.ToString(Constants.dateTimeFormatStr));
			Result.Append(Environment.NewLine);
			try 
			{
				Result.Append(krcModel.Language.GetLanguageString(logItem.DBModuleName, logItem.DBKey, logItem.Parameters, logItem.DBParameters ));
				Result.Append(Environment.NewLine);
			}
			catch
			{
				// If translation throws, the buffer is emptied, so the time line written above is
				// dropped too and the block starts with the module line.
				Result = Result.Remove(0, Result.Length);
			}

			Result.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}   {2}: {3}", this.strModuleTranslation, logItem.Source, this.strMsgNoTranslation,logItem.MessageNo);
            if (logItem.Optional != string.Empty)
                Result.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}: {2}", Environment.NewLine, GetTranslation(DBKeys.Optional), logItem.Optional); 
			return Result.ToString();
		}

		/// <summary>
		/// Runs on a pool thread through StartLogExporting. Writes UTF-16 text with a header, then
		/// one numbered block per entry; with the filter off it reads every entry using FilterAll.
		/// On any error the writer is closed and the exception rethrown to LogExportCb.
		/// </summary>
		public void ExportLogToFile(string fileName, bool applyFilter)
		{
			StreamWriter streamWriter = null;

			try
			{
				streamWriter = new StreamWriter (fileName, false, Encoding.Unicode, 2048);
				streamWriter.AutoFlush = false;

				int currentFilter = applyFilter ? filter : Constants.FilterAll;
				EventLogReader eventLogReader = new EventLogReader(machineName, currentFilter, stopReadingWhenOneBufferOverruns);
				int index = 0;
				// The count is read before enumeration so the blocks are numbered max minus index,
				// counting down like the grid.
				int max = LogEntriesEnumerator.GetMaxNrOfEntries(machineName, currentFilter, stopReadingWhenOneBufferOverruns);
                string strEntryTranslation = GetTranslation(DBKeys.LogViewColumnEntry);

				streamWriter.WriteLine ("Landalia Log Export File");
				streamWriter.WriteLine("Computer name: {0}", Environment.MachineName);
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", GetTranslation(DBKeys.Time), DateTime.Now.ToString(Constants.dateTimeFormatStr)));
				// The header records the filter as its raw integer value, not as names.
				streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1}", GetTranslation(DBKeys.LogViewTabFilter), currentFilter));
				streamWriter.WriteLine(krcModel.Language.GetLanguageString(Constants.ModuleName, DBKeys.ItemCount.ToString(), max.ToString()));
				streamWriter.WriteLine(string.Empty);

				// The overrun banner is written only once, before the first entry after an overrun.
				bool overrunBannerWritten = false;
				
				string categoryString = String.Empty;
				string typeString = String.Empty;
				foreach (LogItem logItem in eventLogReader.Entries)
				{
					if (logItem.AfterBufferOverrun && !overrunBannerWritten)
					{
						streamWriter.WriteLine("============================================================================");
						streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "   {0}", GetTranslation(DBKeys.BufferOverrunMessage)));
						streamWriter.WriteLine("============================================================================");
						streamWriter.WriteLine(string.Empty);
						overrunBannerWritten = true;
					}
					categoryString = GetLogItemCategory(logItem);
					typeString = GetLogItemClassType(logItem);
					// Example: with max 50, the first block is headed with the translated Entry
					// word and 50, then category and type in parentheses; the next is 49.
					streamWriter.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} ({2}, {3})", strEntryTranslation, max - index, categoryString, typeString));	
					streamWriter.WriteLine(FormatLogEntryForExport(logItem));
					streamWriter.WriteLine(string.Empty);

					index++;
				}
				streamWriter.Close();
			}
			catch(Exception e)
			{
				if(streamWriter != null)
					streamWriter.Close();
				throw e;
			}
		}


		#endregion

		#region UI Stuff

		/// <summary>
		/// Translations are cached in fields first because the detail box and export use them
		/// directly, and tree node texts are set by index in the order InitializeTree adds them.
		/// </summary>
		public void SetUIStrings()
		{
            // save translation strings
            strTimeTranslation = GetTranslation(DBKeys.Time);
            strModuleTranslation = GetTranslation(DBKeys.Module);
            strMsgNoTranslation = GetTranslation(DBKeys.MsgNo);
			strOptionalTranslation = GetTranslation(DBKeys.Optional);
            // set UI strings
			gridControlLogView.IgnoreReadOnly = true;

			// Header cells use a read-only style, so IgnoreReadOnly is turned on for these writes
			// and back off after.
			gridControlLogView[0, 2].Text = GetTranslation(DBKeys.LogViewColumnNo);

			gridControlLogView[0, 3].Text = GetTranslation(DBKeys.LogViewColumnEntry);
			
			gridControlLogView.IgnoreReadOnly = false;
		
			tabPageLogItems.Text = GetTranslation(DBKeys.LogViewTabLog);
			tabPageFilter.Text = GetTranslation(DBKeys.LogViewTabFilter);
		
			rootAll.Text = GetTranslation(DBKeys.FilterAll);
			rootLogCategories.Text = GetTranslation(DBKeys.FilterTypes);
			rootLogTypes.Text = GetTranslation(DBKeys.FilterClasses);
			rootLogCategories.Nodes[0].Text = GetTranslation(DBKeys.FilterBoot);
			rootLogCategories.Nodes[1].Text = GetTranslation(DBKeys.FilterUser);
			rootLogCategories.Nodes[2].Text = GetTranslation(DBKeys.FilterProcess);
			rootLogCategories.Nodes[3].Text = GetTranslation(DBKeys.FilterSystem);
			rootLogCategories.Nodes[4].Text = GetTranslation(DBKeys.FilterInstallation);
			rootLogTypes.Nodes[0].Text = GetTranslation(DBKeys.FilterInfo);
			rootLogTypes.Nodes[1].Text = GetTranslation(DBKeys.FilterWarning);
			rootLogTypes.Nodes[2].Text = GetTranslation(DBKeys.FilterError);

            thisPlugInDisplay.ParamKeyBar[4].Text = GetTranslation(DBKeys.Details);

			configPanel.SetUIStrings(this);
		}

		/// <summary>
		/// Any exception from the language lookup falls back to the key itself, so an untranslated
		/// label shows the key name.
		/// </summary>
		internal string GetTranslation(string key)
		{
			try
			{
				return krcModel.Language.GetLanguageString(Constants.ModuleName, key );
			}
			catch
			{
				return key;
			}
		}

		internal string GetTranslation(DBKeys dbKeyEnum)
		{
			return GetTranslation(dbKeyEnum.ToString());
		}

		/// <summary>
		/// Icons come in groups of three per category: base 1, 4, 7, 10 or 13, or 0 for another
		/// category; Information adds 0, Error 1, Warning 2. Example: User with Warning gives 4 + 2
		/// = 6.
		/// </summary>
		private int GetImageIndex(LogItem logItem)
		{
			try
			{
				int idx = 0;
				switch (logItem.Category)
				{
					case LogCategory.Boot:
						idx = 1;
						break;
					case LogCategory.User:
						idx = 4;
						break;
					case LogCategory.Process:
						idx = 7;
						break;
					case LogCategory.System:
						idx = 10;
						break;
					case LogCategory.Installation:
						idx = 13;
						break;
					default:
						idx = 0;
						break;
				}
				switch (logItem.Type)
				{
					case LogType.Information:
						break;
					case LogType.Error:
						++idx;
						break;
					case LogType.Warning:
						idx += 2;
						break;
				}
				return idx;
			}
			catch 
			{
				return 0;
			}
		}

		/// <summary>
		/// Uses the short text cut at its first CRLF; if that text still starts with the short key,
		/// the full description is used instead. If the lookup throws, module name, short key and
		/// parameters are joined.
		/// </summary>
		private string GetDescription(LogItem logItem)
		{
			try
			{
				string logString = krcModel.Language.GetLanguageString(logItem.DBModuleName, logItem.DBShortKey, logItem.Parameters, logItem.DBParameters );
				int newLinePos = logString.IndexOf( "\r\n" );
				if ( newLinePos != -1 )
				{
					logString = logString.Substring( 0, newLinePos );
				}
				if (logString.StartsWith(logItem.DBShortKey))
				{
					logString = GetDetailledDescription(logItem);
				}
				return logString;
			}
			catch
			{
				return logItem.DBModuleName + " " + logItem.DBShortKey + GetParameters(logItem.Parameters);
			}
		}

		/// <summary>
		/// Joins parameters with commas behind a colon, e.g. {"a","b"} gives ": a,b"; an empty
		/// array gives an empty string.
		/// </summary>
		private string GetParameters(string[] parameters)
		{
			StringBuilder sb = new StringBuilder ();
			foreach (string parameter in parameters)
			{
				sb.Append(parameter);
				sb.Append(",");
			}
			if (parameters.Length > 0)
			{
				sb.Remove(sb.Length - 1,1);
				sb.Insert(0, ": ");
			}
			return sb.ToString();
		}

		private string GetDetailledDescription(LogItem logItem)
		{
			try
			{
				string logString =krcModel.Language.GetLanguageString(logItem.DBModuleName, logItem.DBKey, logItem.Parameters, logItem.DBParameters );
				// When the lookup returns the key unchanged, the parameters are appended so the
				// line still shows the values.
				if (logString == logItem.DBKey)
				{
					logString += GetParameters( logItem.Parameters );
				}
				return logString;
			}
			catch
			{
				return logItem.DBModuleName + " " + logItem.DBKey + GetParameters(logItem.Parameters);
			}
		}

		private void InitializeTree(int filter)
		{
            // Groups use icon 0 and leaves icons 1 to 8; the status bar draws these same indices
            // for each active filter bit. Each leaf's Tag is its enum value, which is the bit
            // OR-ed into the filter.
            rootAll = new TreeNode(DBKeys.FilterAll.ToString(), 0, 0);
			rootLogCategories = new TreeNode(DBKeys.FilterTypes.ToString(), 0, 0);
			rootLogTypes = new TreeNode(DBKeys.FilterClasses.ToString(), 0, 0);

			TreeNode node = null;
			node = new TreeNode(DBKeys.FilterBoot.ToString(), 1, 1);
			node.Tag = (int)LogCategory.Boot;
			rootLogCategories.Nodes.Add(node);
			node = new TreeNode(DBKeys.FilterUser.ToString(), 2, 2);
			node.Tag = (int)LogCategory.User;
			rootLogCategories.Nodes.Add(node);
			node = new TreeNode(DBKeys.FilterProcess.ToString(), 3, 3);
			node.Tag = (int)LogCategory.Process;
			rootLogCategories.Nodes.Add(node);
			node = new TreeNode(DBKeys.FilterSystem.ToString(), 4, 4);
			node.Tag = (int)LogCategory.System;
			rootLogCategories.Nodes.Add(node);
            node = new TreeNode(DBKeys.FilterInstallation.ToString(), 5, 5);
			node.Tag = (int)LogCategory.Installation;
			rootLogCategories.Nodes.Add(node);

			node = new TreeNode(DBKeys.FilterInfo.ToString(), 6, 6);
			node.Tag = (int)LogType.Information;
			rootLogTypes.Nodes.Add(node);
			node = new TreeNode(DBKeys.FilterWarning.ToString(), 7, 7);
			node.Tag = (int)LogType.Warning;
			rootLogTypes.Nodes.Add(node);
			node = new TreeNode(DBKeys.FilterError.ToString(), 8, 8);
			node.Tag = (int)LogType.Error;
			rootLogTypes.Nodes.Add(node);

			rootAll.Nodes.AddRange (new TreeNode[]{rootLogCategories, rootLogTypes});
			treeViewFilter.Nodes.Add(rootAll);
			// The tree is expanded once here; CancelTreeNodeNavigation then prevents collapsing.
			treeViewFilter.ExpandAll();
			treeViewFilter.SelectedNode = rootAll;
			ApplyFilterToTree (filter, rootAll);
		}

		/// <summary>
		/// Sets leaves under startNode from the filter bits: the whole tree for rootAll, one group
		/// for a group root, or just that leaf. Every group is then checked only if all its leaves
		/// are, and rootAll only if both groups are.
		/// </summary>
		private void ApplyFilterToTree (int filter, TreeNode startNode)
		{
			bool limitToCats = false;
			bool limitToTypes = false;
			
			if (startNode == rootLogCategories)
			{
				limitToCats = true;
			}
			else if (startNode == rootLogTypes)
			{
				limitToTypes = true;
			}
			else if (startNode == rootAll)
			{
				limitToTypes = limitToCats = true;
			}

			bool parentIsChecked = true;
			foreach (TreeNode node in rootLogCategories.Nodes)
			{
				if (limitToCats || node == startNode)
					node.Checked = ((int)node.Tag & filter) != 0;
				// Parents are recomputed from all leaves, not only those changed, so unchecking
				// one leaf clears its group and rootAll.
				parentIsChecked &= node.Checked;
			}
			rootLogCategories.Checked = parentIsChecked; 
			
			parentIsChecked = true;
			foreach (TreeNode node in rootLogTypes.Nodes)
			{
				if (limitToTypes || node == startNode)
					node.Checked = ((int)node.Tag & filter) != 0;
				parentIsChecked &= node.Checked;
			}
			rootLogTypes.Checked = parentIsChecked;

			rootAll.Checked = rootLogCategories.Checked && rootLogTypes.Checked;
		}

		/// <summary>
		/// Group and root nodes carry no Tag and are skipped; only checked leaves add their bits.
		/// </summary>
		private int GetFilterFromTree()
		{
			int filter  = 0;
			foreach (TreeNode node in rootLogCategories.Nodes)
			{
				if (node.Checked)
				{
					filter |= (int)node.Tag;
				}
			}
			foreach (TreeNode node in rootLogTypes.Nodes)
			{
				if (node.Checked)
				{
					filter |= (int)node.Tag;
				}
			}
			return filter;
		}

		#endregion
	
		#region Internal Functions
		/// <summary>
		/// Defaults are set first and registry values override them; an exception while reading
		/// keeps whatever values had already been read. CreateSubKey opens the key or creates it
		/// when missing.
		/// </summary>
		internal void ReadConfiguration()
		{
			filter = Constants.FilterAll;
			maxLogEntries = 200;
			applyFilterWhenExport = true;
			exportFile = @"C:\Krc\Roboter\Log\LogBook.txt";
			stopReadingWhenOneBufferOverruns = true;

			RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.strLandaliaRegKey + Constants.strModulesRegKey + Constants.ModuleName);
			try
			{
				filter = (int)key.GetValue(Constants.strCurrentFilter, filter);
				maxLogEntries = (uint)(int)key.GetValue(Constants.strMaxLogEntries, (int)maxLogEntries);
				applyFilterWhenExport = !((int)key.GetValue(Constants.strIsFilterActive, 1) == 0);
				exportFile = (string)key.GetValue(Constants.strExportFile, exportFile);
				stopReadingWhenOneBufferOverruns = !((int)key.GetValue(Constants.strStopReadingBufferOverrun, 1) == 0);

				// An export path beginning with the installation-directory name wrapped in percent
				// signs has that part replaced by the directory stored under the version key, or
				// by the default path when that value is absent.
				string placeHolder = string.Format(CultureInfo.InvariantCulture, "%{0}%", Constants.strInstallationDir);
				if (exportFile.StartsWith(placeHolder))
				{
					key.Close();
					key = Registry.LocalMachine.OpenSubKey(Constants.strLandaliaRegKey + Constants.strVersionRegKey);
					string landaliaVarPath = (string)key.GetValue(Constants.strInstallationDir, @"C:\Krc");
					exportFile = exportFile.Replace(placeHolder, landaliaVarPath);
				}
			}
			catch
			{}
			finally
			{
				if (key != null)
					key.Close();
			}
		}

		internal void SaveConfiguration()
		{
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.strLandaliaRegKey + 
				Constants.strModulesRegKey + Constants.ModuleName);
			try
			{
				// A fixed filter passed through Show is not saved, so the stored filter stays as
				// the user last chose it.
				if (!fixedFilter)
					key.SetValue(Constants.strCurrentFilter, filter);
				key.SetValue(Constants.strMaxLogEntries, (int)maxLogEntries);
				key.SetValue(Constants.strIsFilterActive, applyFilterWhenExport ? 1 : 0);
				key.SetValue(Constants.strExportFile, exportFile);
				key.SetValue(Constants.strStopReadingBufferOverrun, stopReadingWhenOneBufferOverruns ? 1 : 0);

			}
			catch
			{}
			finally
			{
				key.Close();
			}
		}

		private void SetDetailledDescription()
		{
			try
			{
				// Row 0 is the header, so values below 1 mean nothing is selected.
				if (SelectedGridRow < 1)
				{
					textBoxDetailledDescription.Text = "No log item selected";

				}
				else
				{
					LogItem item = ((RowData)logViewData[SelectedGridRow - 1])._LogItem;
					if (item != null)
					{
						// The Optional line is added only when the entry has optional text;
						// otherwise the box shows four lines.
						if (item.Optional != string.Empty)
						{
							textBoxDetailledDescription.Lines =
								new string[]{
												GetDetailledDescription(item),
												string.Empty,
												string.Format(CultureInfo.InvariantCulture, "{0}: {1}", strTimeTranslation, item.GeneratedTime.ToString(Constants.dateTimeFormatStr)), 
												string.Format(CultureInfo.InvariantCulture, "{0}: {1}  {2}: {3}", strModuleTranslation, item.Source, strMsgNoTranslation, item.MessageNo),
												string.Format(CultureInfo.InvariantCulture, "{0}: {1}", strOptionalTranslation, item.Optional)
											};
						}
						else
						{
						
							textBoxDetailledDescription.Lines =
								new string[]{
												GetDetailledDescription(item), 
												string.Empty,
												string.Format(CultureInfo.InvariantCulture, "{0}: {1}", strTimeTranslation, item.GeneratedTime.ToString(Constants.dateTimeFormatStr)), 
												string.Format(CultureInfo.InvariantCulture, "{0}: {1}  {2}: {3}", strModuleTranslation, item.Source, strMsgNoTranslation, item.MessageNo)
											};
						
						}
					}
					else
					{
						textBoxDetailledDescription.Text = "No detailled information";
					}
				}
			}
			catch
			{}
		}

		private void CancelTreeNodeNavigation(object sender, TreeViewCancelEventArgs e)
		{
			// no collapsing of tree nodes by the user
			if (e.Action == TreeViewAction.Collapse) 
			{
				// Only collapses are cancelled; expansion goes through.
				e.Cancel = true;
			}
		}

		private void TreeViewFilter_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// check or uncheck tree node recursively
			if (e.Action != System.Windows.Forms.TreeViewAction.Unknown)
			{
                // Programmatic check changes raise AfterCheck with action Unknown and are skipped,
                // which prevents recursion while ApplyFilterToTree sets nodes. A user change
                // applies FilterAll or 0 to the clicked node and its leaves.
                ApplyFilterToTree(e.Node.Checked ? Constants.FilterAll : 0, e.Node);
			}
		}

		private void StatusBarTabPageLogItems_DrawItem(
			object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			if (sbdevent.Panel == this.sbPanelFilterIcons)
			{
                // Icons are drawn 3 pixels smaller than the list size and centered vertically;
                // with 16x16 images and a 22-pixel panel that is 13 pixels wide, offset 4 down,
                // with each icon 14 pixels right of the last.
                int length = iconsFilterTree.ImageSize.Width - 3;
                int height = iconsFilterTree.ImageSize.Height - 3;
                int x = sbdevent.Bounds.X + 1;
                int y = sbdevent.Bounds.Y + ((sbdevent.Bounds.Height - height) / 2);
				statusBarTabPageLogItems.SuspendLayout();
				sbdevent.Graphics.FillRectangle(Brushes.White, sbdevent.Bounds.X, sbdevent.Bounds.Y,
					sbdevent.Bounds.Width-1, sbdevent.Bounds.Height-1);

				// One icon is drawn for every filter bit set, categories first and then types,
				// using each node's tree icon.
				foreach (TreeNode node in rootLogCategories.Nodes)
				{
					if ((filter & (int)node.Tag) != 0)
					{
                        iconsFilterTree.Draw(sbdevent.Graphics, x, y, length, height, node.ImageIndex);
                        x += length + 1;
					}
				}
				foreach (TreeNode node in rootLogTypes.Nodes)
				{
					if ((filter & (int)node.Tag) != 0)
					{
                        iconsFilterTree.Draw(sbdevent.Graphics, x, y, length, height, node.ImageIndex);
                        x += length + 1;
					}
				}				
				statusBarTabPageLogItems.ResumeLayout(false);
			}
		}

		private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
            DisplayUIKeys();
            // Focus follows the tab by name so key commands reach the grid or the tree directly.
            if (tabControl.SelectedTab.Name == "tabPageLogItems")
            {
                gridControlLogView.Select();
            }
            else if (tabControl.SelectedTab.Name == "tabPageFilter")
            {
                treeViewFilter.Select();
            }
		}

		private void GridControlLogView_SelectionChanged(object sender, Syncfusion.Windows.Forms.Grid.GridSelectionChangedEventArgs e)
		{
			if (SelectedGridRow > 0)
				SetDetailledDescription();
		}

        private void GridControlLogView_PrepareViewStyleInfo(object sender, GridPrepareViewStyleInfoEventArgs e)
        {
            // Columns 2 and 3 of the selected row are painted with the highlight color; the icon
            // column keeps its normal look.
            if (e.ColIndex > 1 && e.RowIndex > 0 && e.RowIndex == SelectedGridRow)
            {
                
                e.Style.BackColor = SystemColors.Highlight;
                e.Style.TextColor = Color.White;
            }
        }

		private void GridControlLogView_CurrentCellActivating(object sender, Syncfusion.Windows.Forms.Grid.GridCurrentCellActivatingEventArgs e)
		{
			// Keeping the current cell in hidden column 0 stops any visible cell from being
			// activated or framed, so selection works by whole rows.
			e.ColIndex  = 0;
		}

		private void GridControlLogView_CurrentCellMoving(object sender, Syncfusion.Windows.Forms.Grid.GridCurrentCellMovingEventArgs e)
		{
			e.ColIndex  = 0;
		}

		private void OnIncParam(object sender, IncrementEventArgs e)
		{
			if (!textBoxDetailledDescription.Visible)
				return;
			// Scrolls the detail box by one line: Plus scrolls up (-1), otherwise down (1);
			// nothing happens while the box is hidden.
			User32Wrapper.SafeSendMessage(textBoxDetailledDescription.Handle, Win32Messages.EM_LINESCROLL, 0, e.Plus ? -1 : 1);
		}

		private void LogView_BackColorChanged(object sender, EventArgs e)
		{
			// Only the visible view and the tab panel take the new back color; the other view
			// picks it up when shown, for example Show sets the config panel's color.
			if (this.Controls.Contains(tabControl))
			{
				textBoxDetailledDescription.BackColor = BackColor;
				tabPageLogItems.BackColor = tabPageFilter.BackColor = BackColor;
				tabControl.TabPanelBackColor = BackColor;
			} 
			else if (this.Controls.Contains(configPanel))
			{
				configPanel.BackColor = BackColor;
				tabControl.TabPanelBackColor = BackColor;
			}
		}

		private void gridControlLogView_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyData)
			{
				case Keys.Enter:
					// Enter and Escape from the grid are passed to the dialog-key processing so
					// they act as they would outside the grid.
					base.ProcessDialogKey (e.KeyData);
					break;
				case Keys.Escape:
				    	base.ProcessDialogKey (e.KeyData);
					break;
			}
		}
		
		private void gridControl_OnControlTabPressed(object sender, EventArgs e)
		{
			// Toggles between the two tab pages: 0 goes to 1 and 1 back to 0.
			tabControl.SelectedIndex = (tabControl.SelectedIndex + 1) % 2;
		}


		#endregion
	}
}
