/*
 * Shows one person's weigh-ins as a two-level list: a month list whose rows come from
 * WeightLog.GetWeightFiles, and a per-month list of entries from ParseWeighIns. The
 * boMonthlySummaryMode flag records which level is on screen and switches the meaning of the Open
 * and Close menu items, while summaryContextMenu rebuilds the Menu items to match. The month rows
 * are cached in aMonthlySummaryLines and only reloaded when boMonthlySummaryRefresh is set, which
 * happens after a person change, a delete or an emptied month. Column 2 of a month row is what
 * gets passed to WeightLog to read, export or remove entries.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenveRel.KeepWeightin
{
	/// <summary>
	/// Summary of measurement.
	/// </summary>
	public class SummaryForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu;

		private System.Windows.Forms.MenuItem miFile;
		private System.Windows.Forms.MenuItem miMenu;
		private System.Windows.Forms.ListView listViewSummary;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;

		private System.Windows.Forms.MenuItem miOpen;
		private System.Windows.Forms.MenuItem miEdit;
		private System.Windows.Forms.MenuItem miDelete;
		private System.Windows.Forms.MenuItem miPersons;
		private System.Windows.Forms.MenuItem miExport;

		/// <summary>
		/// True while the month list is shown, false while the entries of one month are shown.
		/// </summary>
		private bool boMonthlySummaryMode = true;
		private Persons persons;
		private AppSettings config;
		private bool boRegistered;
		private string[] straFiles;
		private string[] straProduct;
		/// <summary>
		/// Forces createSummaryForm to reload the month rows instead of reusing
		/// aMonthlySummaryLines.
		/// </summary>
		private bool boMonthlySummaryRefresh;
		private WeightLog tableCalc;
		ArrayList aMonthlySummaryLines = null;
		ArrayList aSummaryLines = null;
		/// <summary>
		/// Index of the month last opened; delete uses it to find the month's data, and
		/// createSummaryForm uses it to reselect that month on return.
		/// </summary>
		private int iMonthSelected;

		/// <summary>
		/// Gates the data loading in the constructor and the back-navigation in miClose_Click.
		/// </summary>
		private bool boPocketPc = true;

		/// <summary>
		/// Constructor: initializes components and loads the data.
		/// </summary>
		public SummaryForm( Persons inPersons, AppSettings inConfiguration, bool inBoolRegistered, string[] inStraFiles, string[] inStraProduct )
		{
			persons = inPersons;
			config = inConfiguration;
			boRegistered = inBoolRegistered;
			straFiles = inStraFiles;
			straProduct = inStraProduct;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if ( boPocketPc )
			{
				tableCalc = new WeightLog( persons, config, straFiles, straProduct, boRegistered );

				// Builds the person menu before the list is filled, because for a registered user
				// it also selects person 0 and fills the list itself.
				createMeasurementsMenu();

				// Load data in table
				createSummaryForm();

				tableCalc.CheckForUpdate();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		// Read person(s) and make them selectable from the menu
		#region Measurements/Persons menu
		void createMeasurementsMenu()
		{
			// Unregistered users get no person menu, so the list reflects the global configuration
			// only.
			if ( boRegistered == false ) return;

			for ( int i = 0; i < persons.Count; i++ )
			{
				MenuItem mi = new MenuItem();
				mi.Text = persons[i].Name;
				mi.Click += new System.EventHandler(miPerson_Click);
				miPersons.MenuItems.Add( mi );
			}
			// Default selection...
			miPerson_Click( null, null );
		}

		/// <summary>
		/// Shared handler for every person menu item; a null sender is the startup call and needs
		/// at least one person, since it checks MenuItems[0].
		/// </summary>
		void miPerson_Click(System.Object sender, System.EventArgs e)
		{
			// If triggered without event this is the initialization of upper
			// level (months) only form
			if ( sender == null )
			{
				persons.SetSelectedIndex( 0 );
				miPersons.MenuItems[0].Checked = true;
				createSummaryForm();
				return;
			}

			for ( int i = 0; i < miPersons.MenuItems.Count; i++ )
			{
				if ( sender == miPersons.MenuItems[i] )
				{
					miPersons.MenuItems[i].Checked = true;
					persons.SetSelectedIndex( i );
					// The month rows belong to the previous person, so the cache must be reloaded
					// by the createSummaryForm call below.
					boMonthlySummaryRefresh = true;
				}
				else
				{
					miPersons.MenuItems[i].Checked = false;
				}
			}
			createSummaryForm();
		}

		#endregion

		#region Summary forms (data & logic)
		
		/// <summary>
		/// Shows the month level, reusing the cached month rows unless a refresh was requested.
		/// </summary>
		void createSummaryForm()
		{
			boMonthlySummaryMode = true;

			// Adjust form
			listViewSummary.Items.Clear();
			// Removes any earlier "No Data Found!" label so it is not stacked or left over a
			// filled list.
			this.Controls.Remove( labelNoData );
			listViewSummary.Columns[0].Text = "Month";
			listViewSummary.Columns[1].Text = "Change";

			if ( aMonthlySummaryLines == null || boMonthlySummaryRefresh )
			{
				aMonthlySummaryLines = tableCalc.GetWeightFiles();
				boMonthlySummaryRefresh = false;
			}

			// Create or adjust list
			listViewSummary.BeginUpdate();
				listViewSummary.Items.Clear();
				bool flip = false;
				ListViewItem item;
				// Rows alternate between Info and Window background colours to make long lists
				// readable.
				foreach ( string[] s in aMonthlySummaryLines )
				{
					item = new ListViewItem( s );
					if ( flip )
						item.BackColor = System.Drawing.SystemColors.Info;
					else item.BackColor = System.Drawing.SystemColors.Window;
					listViewSummary.Items.Add( item );
					flip = !flip;
				}

			// A width of -1 sizes the column to its longest item, and -2 sizes it to the header,
			// filling the remaining width.
			columnHeader1.Width = -1;
			columnHeader2.TextAlign = HorizontalAlignment.Right;
			columnHeader2.Width = -2;

			if ( listViewSummary.Items.Count > 0 )
			{
				listViewSummary.Items[0].Selected = true;
				listViewSummary.Items[0].Focused = true;
			}
			else
			{
				displayNoDataMessage();
			}

			// If monthly selection is bigger than available months jump to the last one
			if ( listViewSummary.Items.Count > 1 && iMonthSelected > 0 )
			{
				// Clamps the remembered month to the last row; for example iMonthSelected 5 with 3
				// rows selects row 2.
				int iMonth = Math.Min( iMonthSelected, listViewSummary.Items.Count - 1 );
				listViewSummary.Items[iMonth].Selected = true;
				listViewSummary.Items[iMonth].Focused = true;
			}
			listViewSummary.EndUpdate();

			this.Text = "Summary";

			// Set upper level context menu
			summaryContextMenu();
		}

		Label labelNoData = new Label();

		void displayNoDataMessage()
		{
			labelNoData.Location = new System.Drawing.Point( 3, ( listViewSummary.Height - labelNoData.Height ) / 2);
			labelNoData.Name = "labelNoData";
			labelNoData.Size = new System.Drawing.Size( listViewSummary.Width - 6, 30 );
			labelNoData.Text = "No Data Found!";
			labelNoData.TextAlign = ContentAlignment.TopCenter;

			this.Controls.Add( labelNoData );
			labelNoData.BringToFront();

		}

		/// <summary>
		/// Shows the entries of the month row at index, trying to keep the same entry position when
		/// redrawn after a delete.
		/// </summary>
		void createLowLevelSummaryForm( int index )
		{
			int iOriginalSelection = 0;

			if ( !boMonthlySummaryMode && listViewSummary.Items.Count > 0 )
			{
				// The position is only kept when already on the entry level; coming from the month
				// list it starts at row 0.
				iOriginalSelection = listViewSummary.SelectedIndices[0];
			}
			boMonthlySummaryMode = false;
			// Cleared here, so a caller that needs the month list reloaded must set it after this
			// call, as miDelete_Click does.
			boMonthlySummaryRefresh = false;

			// Adjust form
			listViewSummary.Items.Clear();
			listViewSummary.Columns[0].Text = "Date, Time";
			// A BMI column is only labelled when a height is known, from the selected person when
			// registered or from the configuration otherwise.
			if ( (boRegistered && persons.SelectedPerson.Height != "") || 
				(boRegistered == false && config.Height != "") )
			{
				listViewSummary.Columns[1].Text = "Weight, BMI";
			}
			else
			{
				listViewSummary.Columns[1].Text = "Weight";
			}

			// Refresh available data in aSummaryLines...
			aSummaryLines = tableCalc.ParseWeighIns( ((string[])aMonthlySummaryLines[index])[2] );
			if ( aSummaryLines.Count < 1 )
			{
				// An emptied month, for example after deleting its last entry, sends the user back
				// to a freshly loaded month list.
				boMonthlySummaryRefresh = true;
				createSummaryForm();
				return;
			}

			// Create or adjust list
			listViewSummary.BeginUpdate();
			listViewSummary.Items.Clear();
				bool flip = false;
				ListViewItem item;
				foreach ( string[] s in aSummaryLines )
				{
					item = new ListViewItem( s );
					if ( flip )
						item.BackColor = System.Drawing.SystemColors.Info;
					else item.BackColor = System.Drawing.SystemColors.Window;
					listViewSummary.Items.Add( item );
					flip = !flip;
				}

			columnHeader1.Width = -1;
			columnHeader2.TextAlign = HorizontalAlignment.Right;
			columnHeader2.Width = -2;
			
			// If the previous selection is past the end jump to the last one
			if ( iOriginalSelection > 0 && iOriginalSelection < listViewSummary.Items.Count )
			{
				listViewSummary.Items[iOriginalSelection].Selected = true;
				listViewSummary.Items[iOriginalSelection].Focused = true;
			}
			else if ( iOriginalSelection > 0 && iOriginalSelection == listViewSummary.Items.Count )
			{
				// When the previous row was the last one and a row was removed, the new last row
				// is chosen; for example row 4 of 5, now 4 rows, selects row 3.
				listViewSummary.Items[iOriginalSelection-1].Selected = true;
				listViewSummary.Items[iOriginalSelection-1].Focused = true;
			}
			else
			{
				listViewSummary.Items[0].Selected = true;
				listViewSummary.Items[0].Focused = true;
			}
			listViewSummary.EndUpdate();

			iMonthSelected = index;
			this.Text = "Summary - " + ((string[])aMonthlySummaryLines[index])[0];

			// Set lower level context menu
			summaryContextMenu();
		}
		#endregion

		#region Summary form (interface)

		/// <summary>
		/// Maps a BMI text to a category after turning the current culture's currency decimal
		/// separator into a dot, so "26,3" with a comma separator parses as 26.3 and yields
		/// "Overweight".
		/// </summary>
		string calculateBmiStatus( string strBmi )
		{
			double limit = Convert.ToDouble( strBmi.Replace( System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, "." ),
				System.Globalization.CultureInfo.InvariantCulture );

			if ( limit < 18.5 ) return "Underweight";
			else if ( limit >= 18.5 && limit <= 24.9 ) return "Normal";
			else if ( limit >= 25.0 && limit <= 29.9 ) return "Overweight";
			else if ( limit >= 30.0 ) return "Obese";
			else return "<*}}}}}><";
		}

		// Show Mini-window with data
		void showSummaryDetails( int index )
		{
			// Entry columns used here are 2 date, 3 time, 7 weight, 9 BMI and 4 comment; the
			// weight's dot is shown with the culture's separator.
			string properties = "Date: " 
								+ ((string[])aSummaryLines[index])[2]
								+ "\nTime: "
								+ ((string[])aSummaryLines[index])[3]
								+	"\nWeight: "
								+ ((string[])aSummaryLines[index])[7].Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)
								+ " "
								+ config.WeightUnit;
			if ( ((string[])aSummaryLines[index])[9] != "" )
			{
				properties = properties + "\nBMI: " + ((string[])aSummaryLines[index])[9]
								+ " (" + calculateBmiStatus( ((string[])aSummaryLines[index])[9] )
								+ ")";
			}
			if ( ((string[])aSummaryLines[index])[4] != "" )
			{
				properties = properties + "\nComment: " + ((string[])aSummaryLines[index])[4];
			}

			MessageBox.Show( properties, ((string[])aSummaryLines[index])[0], MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1 );
		}

		#endregion
		
		#region Summary context menu

		/// <summary>
		/// Rebuilds the Menu items for the current level from the same MenuItem objects created in
		/// InitializeComponent.
		/// </summary>
		void summaryContextMenu()
		{
			if ( boMonthlySummaryMode )
			{
				miFile.Text = "Close";
				miOpen.Text = "Open";
				if ( listViewSummary.Items.Count > 0 )
				{
					miMenu.MenuItems.Clear();
					miMenu.MenuItems.Add( miOpen );
					if ( boRegistered ) miMenu.MenuItems.Add( miPersons );
					miMenu.MenuItems.Add( miExport );
					return;
				}
				if ( boRegistered == false )
				{
					// An empty month list with no person menu leaves nothing to offer, so the
					// whole Menu entry is removed from the main menu.
					mainMenu.MenuItems.Remove( miMenu );
					return;
				}
				miMenu.MenuItems.Clear();
				miMenu.MenuItems.Add( miPersons );
				return;
			}

			miFile.Text = "< Months";
			miOpen.Text = "Details";
			miMenu.MenuItems.Clear();
			miMenu.MenuItems.Add( miOpen );
			miMenu.MenuItems.Add( miEdit );
			miMenu.MenuItems.Add( miDelete );
		}

		/// <summary>
		/// Also wired to the list's ItemActivate, so activating a row opens a month or shows an
		/// entry's details.
		/// </summary>
		void miOpen_Click(System.Object sender, System.EventArgs e)
		{
			if ( boMonthlySummaryMode )
			{
				// Jump to next level
				createLowLevelSummaryForm( listViewSummary.SelectedIndices[0] );
				return;
			}
			// view details of item
			showSummaryDetails( listViewSummary.SelectedIndices[0] );
		}

		void miExport_Click(System.Object sender, System.EventArgs e)
		{
			if ( System.Windows.Forms.DialogResult.OK ==  MessageBox.Show( String.Format( "Exporting '{0}' to Comma-Separated Values format. Press 'OK' to confirm.", listViewSummary.Items[listViewSummary.SelectedIndices[0]].Text ),
				"CSV Export",
				MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1 ))
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				// The month row's column 2 identifies which data to export; a null result is
				// treated as failure.
				string strExportPath = tableCalc.ExportToCsv( ((string[])aMonthlySummaryLines[listViewSummary.SelectedIndices[0]])[2] );
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

				if ( strExportPath != null )
				{
					MessageBox.Show( String.Format( "Export successfully completed and stored at {0}", strExportPath ), "CSV Export",
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1 );
					return;
				}

				MessageBox.Show( "Export failed :(", "CSV Export",
					MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1 );
			}
		}

		/// <summary>
		/// A null sender skips the confirmation, which miEdit_Click relies on to remove an entry
		/// silently.
		/// </summary>
		void miDeleteDialog(System.Object sender, System.EventArgs e)
		{
			if ( sender == null )
			{
				miDelete_Click( null, null );	
				return;
			}

			if ( MessageBox.Show( String.Format( "Delete the measurement taken on {0} at {1}?",
					((string[])aSummaryLines[listViewSummary.SelectedIndices[0]])[2],
					((string[])aSummaryLines[listViewSummary.SelectedIndices[0]])[3] ),
				"Delete", MessageBoxButtons.YesNo,				MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button2 ) != DialogResult.Yes ) return;

			miDelete_Click( null, null );
		}

		void miDelete_Click(System.Object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			// Column 5 of the entry row identifies the entry to remove within the month chosen by
			// iMonthSelected.
			tableCalc.RemoveEntry( ((string[])aMonthlySummaryLines[iMonthSelected])[2],
				((string[])aSummaryLines[listViewSummary.SelectedIndices[0]])[5] );

			createLowLevelSummaryForm( iMonthSelected );
			// Set after the redraw because createLowLevelSummaryForm clears the flag, so the month
			// list is reloaded when the user goes back.
			boMonthlySummaryRefresh = true;

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		void miEdit_Click(System.Object sender, System.EventArgs e)
		{
			// Opens the entry in MainForm; when that dialog returns OK the original entry is
			// deleted without asking.
			MainForm f2 = new MainForm( true, boRegistered,
				(string[])aSummaryLines[listViewSummary.SelectedIndices[0]], config );

			f2.ShowDialog();

			if ( f2.DialogResult == DialogResult.OK )
			{
				miDeleteDialog( null, null );
			}
			f2.Dispose();
			// Reinitialize the small screen after re-showing the summary screen.
			this.Show();
		}
			#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//Initializes a new instance of the MainMenu class.
			this.mainMenu = new System.Windows.Forms.MainMenu();

			//Initializes a new instance of the MenuItem class.
			this.miFile = new System.Windows.Forms.MenuItem();

			//Initializes a new instance of the MenuItem class.
			this.miMenu = new System.Windows.Forms.MenuItem();
			this.miOpen = new System.Windows.Forms.MenuItem();
			this.miEdit = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.miPersons = new System.Windows.Forms.MenuItem();
			this.miExport = new System.Windows.Forms.MenuItem();
			this.listViewSummary = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();

			// SummaryForm
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;

			//Adds an item to this MainMenu.
			this.mainMenu.MenuItems.Add(this.miFile);
			this.mainMenu.MenuItems.Add(this.miMenu);
			
			// SummaryForm
			this.Text = "Summary";
			this.ClientSize = new System.Drawing.Size( 176, 180 );
			this.Controls.Add( listViewSummary );
			this.Menu = mainMenu;
			this.Name = "SummaryForm";

			// miFile
			this.miFile.Text = "Close";
			this.miFile.Click += new System.EventHandler(miClose_Click);

			// miMenu
			this.miMenu.MenuItems.Add(this.miOpen);
			this.miMenu.MenuItems.Add(this.miEdit);
			this.miMenu.MenuItems.Add(this.miDelete);
			this.miMenu.MenuItems.Add(this.miPersons);
			this.miMenu.MenuItems.Add(this.miExport);
			this.miMenu.Text = "Menu";

			// miOpen
			this.miOpen.Text = "Open";
			this.miOpen.Click += new System.EventHandler(miOpen_Click);

			// miEdit
			this.miEdit.Text = "Edit";
			this.miEdit.Click += new System.EventHandler(miEdit_Click);

			// miDelete
			this.miDelete.Text = "Delete";
			this.miDelete.Click += new System.EventHandler(miDeleteDialog);

			// miPersons
			this.miPersons.Text = "Person";

			// miExport
			this.miExport.Text = "Export";
			this.miExport.Click += new System.EventHandler(miExport_Click);

			// listViewSummary
			this.listViewSummary.Columns.Add( this.columnHeader1 );
			this.listViewSummary.Columns.Add( this.columnHeader2 );
			this.listViewSummary.Dock = DockStyle.Fill;
			this.listViewSummary.FullRowSelect = true;

			this.listViewSummary.Location = new System.Drawing.Point(0, 0);
			this.listViewSummary.Name = "listViewSummary";
			this.listViewSummary.Size = new System.Drawing.Size(176, 180);
			this.listViewSummary.TabIndex = 0;
			this.listViewSummary.View = System.Windows.Forms.View.Details;
			this.listViewSummary.ItemActivate += new System.EventHandler(miOpen_Click);

			// columnHeader1
			this.columnHeader1.Text = "ColumnHeader";
			this.columnHeader1.Width = 80;

			// columnHeader2
			this.columnHeader2.Text = "ColumnHeader";
			this.columnHeader2.Width = 80;

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Acts as "&lt; Months" on the entry level and returns to the month list; on the month
		/// level setting DialogResult closes the form.
		/// </summary>
		void miClose_Click(System.Object sender, System.EventArgs e)
		{
			// jump back to month-summary level
			if ( boPocketPc && boMonthlySummaryMode == false )
			{
				createSummaryForm();
				return;
			}

			// close this window...
			this.DialogResult = DialogResult.OK;
		}
		#endregion
	}
}
