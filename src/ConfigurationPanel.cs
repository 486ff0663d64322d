/*
 * A user control that holds export and buffer-overrun options: an "apply filter" checkbox, an
 * export file name box and a checkbox for reading messages after a buffer overrun. The owner fills
 * it with SetValues, reads it back with GetConfiguration and sets captions with SetUIStrings
 * through the parent LogView's GetTranslation. The overrun checkbox shows the inverse of the
 * stop-reading flag, so both directions negate it. Up and Down arrows cycle focus through the
 * three inputs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace BelneVel.LogView
{
	/// <summary>
	/// Zusammenfassung für ConfigurationPanel.
	/// </summary>
	public class ConfigurationPanel : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.GroupBox groupBoxFilterHandling;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxApplyFilterWhenExport;
		private System.Windows.Forms.Label labelExportFileName;
		private System.Windows.Forms.GroupBox groupBoxBufferOverrunHandling;
		/// <summary>
		/// An EasySelectTextBox is used so the Up and Down keys reach this panel's ProcessDialogKey
		/// instead of staying in the text box.
		/// </summary>
		private EasySelectTextBox textBoxFileName;
		private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxMessagesAfterBufferOverrun;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConfigurationPanel()
		{
			//
			// Erforderlich für die Unterstützung des Windows.Forms-Klassenmoduls
			//
			InitializeComponent();
		}

		public void SetValues(bool applyFilter, string exportFile, bool stopReadingBufferOverun)
		{
			this.checkBoxApplyFilterWhenExport.CheckState	= GetCheckState(applyFilter);
			this.textBoxFileName.Text						= exportFile;
			// The checkbox means "keep reading", the opposite of stopping, so a stop flag of true
			// shows as Unchecked.
			this.checkBoxMessagesAfterBufferOverrun.CheckState = GetCheckState(!stopReadingBufferOverun);
		}

		public void SelectFirstComponent()
		{
			this.checkBoxApplyFilterWhenExport.Focus();
			this.checkBoxApplyFilterWhenExport.Select();
		}

		private CheckState GetCheckState(bool isChecked)
		{
			CheckState retValue;
			if (isChecked)
			{
				retValue = CheckState.Checked;
			}
			else
			{
				retValue = CheckState.Unchecked;
			}

			return retValue;
		}
	
		/// <summary>
		/// Only Checked counts as true, so an Indeterminate state reads as false.
		/// </summary>
		private bool IsChecked(CheckState checkState)
		{
			bool retValue = false;
			if (checkState == CheckState.Checked)
			{
				retValue = true;
			}
			else
			{
				retValue = false;
			}

			return retValue;
		}
	
		public void GetConfiguration(ref bool	applyFilter, 
									 ref string exportFile, 
									 ref bool	stopReadingBufferOverun)
		{
			applyFilter	= IsChecked(checkBoxApplyFilterWhenExport.CheckState);
			exportFile = textBoxFileName.Text;
			// Negated again so a flag passed through SetValues comes back unchanged: stop true
			// becomes Unchecked, which reads false, and the negation gives true.
			stopReadingBufferOverun = !IsChecked(checkBoxMessagesAfterBufferOverrun.CheckState);
		}

		public void SetUIStrings(LogView parent)
		{
			this.groupBoxFilterHandling.Text				 = parent.GetTranslation(DBKeys.PrintConfigFrame	);
			this.labelExportFileName.Text					 = parent.GetTranslation(DBKeys.FileNameText		);
			this.checkBoxApplyFilterWhenExport.Text			 = parent.GetTranslation(DBKeys.PrintConfig			);
			this.groupBoxBufferOverrunHandling.Text			 = parent.GetTranslation(DBKeys.BufferOverrunHandling);
			this.checkBoxMessagesAfterBufferOverrun.Text	 = parent.GetTranslation(DBKeys.StopReadingBufferOverrun);
		}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on explicit disposal. It stays null if the
			// designer added no components.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBoxFilterHandling = new System.Windows.Forms.GroupBox();
			this.checkBoxApplyFilterWhenExport = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.textBoxFileName = new BelneVel.LogView.EasySelectTextBox();
			this.labelExportFileName = new System.Windows.Forms.Label();
			this.groupBoxBufferOverrunHandling = new System.Windows.Forms.GroupBox();
			this.checkBoxMessagesAfterBufferOverrun = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
			this.groupBoxFilterHandling.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxApplyFilterWhenExport)).BeginInit();
			this.groupBoxBufferOverrunHandling.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.checkBoxMessagesAfterBufferOverrun)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxFilterHandling
			// 
			this.groupBoxFilterHandling.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxFilterHandling.Controls.AddRange(new System.Windows.Forms.Control[] {
																								  this.checkBoxApplyFilterWhenExport,
																								  this.textBoxFileName,
																								  this.labelExportFileName});
			this.groupBoxFilterHandling.Location = new System.Drawing.Point(8, 8);
			this.groupBoxFilterHandling.Name = "groupBoxFilterHandling";
			this.groupBoxFilterHandling.Size = new System.Drawing.Size(224, 104);
			this.groupBoxFilterHandling.TabIndex = 0;
			this.groupBoxFilterHandling.TabStop = false;
			this.groupBoxFilterHandling.Text = "Print / Output to file";
			// 
			// checkBoxApplyFilterWhenExport
			// 
			this.checkBoxApplyFilterWhenExport.BorderColor = System.Drawing.SystemColors.WindowFrame;
			this.checkBoxApplyFilterWhenExport.CheckedImage = null;
			this.checkBoxApplyFilterWhenExport.CheckedInt = 1;
			this.checkBoxApplyFilterWhenExport.CheckedString = "Checked";
			this.checkBoxApplyFilterWhenExport.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxApplyFilterWhenExport.DisabledImage = null;
			this.checkBoxApplyFilterWhenExport.GradientEnd = System.Drawing.SystemColors.ControlDark;
			this.checkBoxApplyFilterWhenExport.GradientStart = System.Drawing.SystemColors.Control;
			this.checkBoxApplyFilterWhenExport.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
			this.checkBoxApplyFilterWhenExport.IndeterminateImage = null;
			this.checkBoxApplyFilterWhenExport.IndeterminateInt = -1;
			this.checkBoxApplyFilterWhenExport.IndeterminateString = "Indeterminate";
			this.checkBoxApplyFilterWhenExport.Location = new System.Drawing.Point(8, 24);
			this.checkBoxApplyFilterWhenExport.MouseOverCheckedImage = null;
			this.checkBoxApplyFilterWhenExport.MouseOverIndetermImage = null;
			this.checkBoxApplyFilterWhenExport.MouseOverUncheckedImage = null;
			this.checkBoxApplyFilterWhenExport.Name = "checkBoxApplyFilterWhenExport";
			this.checkBoxApplyFilterWhenExport.ShadowColor = System.Drawing.Color.Black;
			this.checkBoxApplyFilterWhenExport.ShadowOffset = new System.Drawing.Point(2, 2);
			this.checkBoxApplyFilterWhenExport.Size = new System.Drawing.Size(184, 21);
			this.checkBoxApplyFilterWhenExport.StretchImage = false;
			this.checkBoxApplyFilterWhenExport.TabIndex = 1;
			this.checkBoxApplyFilterWhenExport.Text = "Apply filter";
			this.checkBoxApplyFilterWhenExport.ThemesEnabled = false;
			this.checkBoxApplyFilterWhenExport.UncheckedImage = null;
			this.checkBoxApplyFilterWhenExport.UncheckedInt = 0;
			this.checkBoxApplyFilterWhenExport.UncheckedString = "Unchecked";
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxFileName.Location = new System.Drawing.Point(8, 72);
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.Size = new System.Drawing.Size(208, 20);
			this.textBoxFileName.TabIndex = 3;
			this.textBoxFileName.Text = "C:\\Krc\\Roboter\\Log\\LogBook.txt";
			// 
			// labelExportFileName
			// 
			this.labelExportFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelExportFileName.Location = new System.Drawing.Point(8, 56);
			this.labelExportFileName.Name = "labelExportFileName";
			this.labelExportFileName.Size = new System.Drawing.Size(208, 16);
			this.labelExportFileName.TabIndex = 2;
			this.labelExportFileName.Text = "File name:";
			// 
			// groupBoxBufferOverrunHandling
			// 
			this.groupBoxBufferOverrunHandling.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxBufferOverrunHandling.Controls.AddRange(new System.Windows.Forms.Control[] {
																										this.checkBoxMessagesAfterBufferOverrun});
			this.groupBoxBufferOverrunHandling.Location = new System.Drawing.Point(8, 128);
			this.groupBoxBufferOverrunHandling.Name = "groupBoxBufferOverrunHandling";
			this.groupBoxBufferOverrunHandling.Size = new System.Drawing.Size(224, 56);
			this.groupBoxBufferOverrunHandling.TabIndex = 4;
			this.groupBoxBufferOverrunHandling.TabStop = false;
			this.groupBoxBufferOverrunHandling.Text = "Buffer overrun";
			// 
			// checkBoxMessagesAfterBufferOverrun
			// 
			this.checkBoxMessagesAfterBufferOverrun.BorderColor = System.Drawing.SystemColors.WindowFrame;
			this.checkBoxMessagesAfterBufferOverrun.CheckedImage = null;
			this.checkBoxMessagesAfterBufferOverrun.CheckedInt = 1;
			this.checkBoxMessagesAfterBufferOverrun.CheckedString = "Checked";
			this.checkBoxMessagesAfterBufferOverrun.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMessagesAfterBufferOverrun.DisabledImage = null;
			this.checkBoxMessagesAfterBufferOverrun.GradientEnd = System.Drawing.SystemColors.ControlDark;
			this.checkBoxMessagesAfterBufferOverrun.GradientStart = System.Drawing.SystemColors.Control;
			this.checkBoxMessagesAfterBufferOverrun.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
			this.checkBoxMessagesAfterBufferOverrun.IndeterminateImage = null;
			this.checkBoxMessagesAfterBufferOverrun.IndeterminateInt = -1;
			this.checkBoxMessagesAfterBufferOverrun.IndeterminateString = "Indeterminate";
			this.checkBoxMessagesAfterBufferOverrun.Location = new System.Drawing.Point(8, 24);
			this.checkBoxMessagesAfterBufferOverrun.MouseOverCheckedImage = null;
			this.checkBoxMessagesAfterBufferOverrun.MouseOverIndetermImage = null;
			this.checkBoxMessagesAfterBufferOverrun.MouseOverUncheckedImage = null;
			this.checkBoxMessagesAfterBufferOverrun.Name = "checkBoxMessagesAfterBufferOverrun";
			this.checkBoxMessagesAfterBufferOverrun.ShadowColor = System.Drawing.Color.Black;
			this.checkBoxMessagesAfterBufferOverrun.ShadowOffset = new System.Drawing.Point(2, 2);
			this.checkBoxMessagesAfterBufferOverrun.Size = new System.Drawing.Size(184, 21);
			this.checkBoxMessagesAfterBufferOverrun.StretchImage = false;
			this.checkBoxMessagesAfterBufferOverrun.TabIndex = 5;
			this.checkBoxMessagesAfterBufferOverrun.Text = "Messages after buffer overrun";
			this.checkBoxMessagesAfterBufferOverrun.ThemesEnabled = false;
			this.checkBoxMessagesAfterBufferOverrun.UncheckedImage = null;
			this.checkBoxMessagesAfterBufferOverrun.UncheckedInt = 0;
			this.checkBoxMessagesAfterBufferOverrun.UncheckedString = "Unchecked";
			// 
			// ConfigurationPanel
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.groupBoxBufferOverrunHandling,
																		  this.groupBoxFilterHandling});
			this.Name = "ConfigurationPanel";
			this.Size = new System.Drawing.Size(240, 288);
			this.groupBoxFilterHandling.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.checkBoxApplyFilterWhenExport)).EndInit();
			this.groupBoxBufferOverrunHandling.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.checkBoxMessagesAfterBufferOverrun)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Down moves from the filter checkbox to the file name, then to the overrun checkbox, then
		/// back to the filter checkbox. Up walks the same ring in reverse. Both keys return true
		/// even when none of the three inputs has focus, so arrows never reach base handling.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Down)
			{
				if (this.checkBoxApplyFilterWhenExport.Focused)
				{
					this.textBoxFileName.Focus();
				}
				else
				{
					if (this.textBoxFileName.Focused)
					{
						this.checkBoxMessagesAfterBufferOverrun.Focus();
					}
					else
					{
						if (this.checkBoxMessagesAfterBufferOverrun.Focused)
						{
							this.checkBoxApplyFilterWhenExport.Focus();
						}
					}
				}

				return true;
			}

			if (keyData == Keys.Up)
			{
				if (this.checkBoxMessagesAfterBufferOverrun.Focused)
				{
					this.textBoxFileName.Focus();
				}
				else
				{
					if (this.textBoxFileName.Focused)
					{
						this.checkBoxApplyFilterWhenExport.Focus();
					}
					else
					{
						if (this.checkBoxApplyFilterWhenExport.Focused)
						{
							this.checkBoxMessagesAfterBufferOverrun.Focus();
						}
					}
				}

				return true;
			}

			return base.ProcessDialogKey (keyData);
		}


	
	

	}
	/// <summary>
	/// The Textbox does not use the Up and Down key
	/// </summary>
	class EasySelectTextBox : TextBox
	{
		/// <summary>
		/// Returning false marks Up and Down as non-input keys, so they go to dialog-key
		/// processing. All other keys keep the default TextBox behaviour.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Up || keyData == Keys.Down)
			{
				return false;
			}
			else
			{
				return base.IsInputKey (keyData);
			}
		}
	}
}
