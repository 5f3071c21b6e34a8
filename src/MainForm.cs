/*
 * Records one weight measurement, new or edited, and writes it into one XML file per month under
 * the data folder. In new mode the constructor checks the key file, converts any old text database
 * and loads settings; in edit mode it takes the measurement array and settings from its caller and
 * swaps the main menu for Save and Cancel. Closing with an OK result and a non-empty weight runs
 * StoreMeasurement, which inserts the entry in day and time order. With a valid Pro key, a person
 * list lets each entry carry a person ID and shows that person's last weight; otherwise entries
 * use the ID 0000.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Diagnostics;

namespace RenveRel.KeepWeightin
{
	/// <summary>
	/// Main form: entry of a weight measurement.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
        #region "Windows Form Designer generated code"
		private System.ComponentModel.IContainer components;
        private MainMenu mainMenu;
        private MenuItem menuItemStore;
        private MenuItem menuItemMenu;
        private MenuItem menuItemOptions;
        private MenuItem menuItemAbout;
        private MenuItem menuItemHelpSep;
        private MenuItem menuItemQuit;
        private Label labelDate;
		private DateTimePicker dtpTime;
        private DateTimePicker dtpDate;
        private Label labelTime;
		private TextBox textBoxWeight;
        private Label labelUnit;
        private TextBox textBoxComments;
        private MenuItem menuItemSummary;
        private MenuItem menuItemHelp;
        private MenuItem menuItemLicense;
        private MenuItem menuItemRegister;
        private MenuItem menuItemContents;
        private Label labelComments;
		private Label labelPerson;
        private ComboBox comboBoxPerson;
        private MenuItem menuItemPerson;
        private Label labelWeight;

		/// <summary>
		/// License algorithm (device ID generation, key check, etc.)
		/// </summary>
        internal LicenseManager licenseManager;

		/// <summary>
		/// Persons determines the information about the people who own scales. Each person has 4-digit ID number,
		/// is located in his/her own XML file. Four digits allow to have 9999 persons, which is enough.
		/// For each person in the dropdown-box we give description (for example John Doe) and ID numebr (for example 0001).
		/// </summary>
		private Persons persons;

		/// <summary>
		/// Is the pro version registered?
		/// </summary>
		public bool IsRegistered;

		/// <summary>
		/// Is a measurement being edited?
		/// </summary>
        private bool isEditMode;

		/// <summary>
		/// Winows form application data (strMeasurements) from database
		/// </summary>
        private string[] measurement;

		/// <summary>
		/// Conifguration data such as local unit (kg/ll) and etc
		/// </summary>
        internal AppSettings settings;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
        {
            // Components are released only when disposing is true; the base form is disposed in
            // either case.
            if( disposing )
            {
                if( components != null ) components.Dispose();
            }
            base.Dispose( disposing );
        }
        /// <summary>
        /// The layout built here includes the person row; the constructor later moves the weight
        /// row up and removes the person controls when not registered or when editing, and replaces
        /// both picker formats with the culture's patterns.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemStore = new System.Windows.Forms.MenuItem();
            this.menuItemMenu = new System.Windows.Forms.MenuItem();
            this.menuItemSummary = new System.Windows.Forms.MenuItem();
            this.menuItemPerson = new System.Windows.Forms.MenuItem();
            this.menuItemOptions = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemRegister = new System.Windows.Forms.MenuItem();
            this.menuItemContents = new System.Windows.Forms.MenuItem();
            this.menuItemLicense = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.menuItemHelpSep = new System.Windows.Forms.MenuItem();
            this.menuItemQuit = new System.Windows.Forms.MenuItem();
            this.labelDate = new System.Windows.Forms.Label();
            this.dtpTime = new System.Windows.Forms.DateTimePicker();
            this.dtpDate = new System.Windows.Forms.DateTimePicker();
            this.labelTime = new System.Windows.Forms.Label();
            this.textBoxWeight = new System.Windows.Forms.TextBox();
            this.labelUnit = new System.Windows.Forms.Label();
            this.textBoxComments = new System.Windows.Forms.TextBox();
            this.labelComments = new System.Windows.Forms.Label();
            this.labelPerson = new System.Windows.Forms.Label();
            this.comboBoxPerson = new System.Windows.Forms.ComboBox();
            this.labelWeight = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // mainMenu
            //
            this.mainMenu.MenuItems.Add(this.menuItemStore);
            this.mainMenu.MenuItems.Add(this.menuItemMenu);
            //
            // menuItemStore
            //
            this.menuItemStore.Text = "Store!";
            this.menuItemStore.Click += new System.EventHandler(this.MenuItemStore_Click);
            //
            // menuItemMenu
            //
            this.menuItemMenu.MenuItems.Add(this.menuItemSummary);
            this.menuItemMenu.MenuItems.Add(this.menuItemPerson);
            this.menuItemMenu.MenuItems.Add(this.menuItemOptions);
            this.menuItemMenu.MenuItems.Add(this.menuItemHelp);
            this.menuItemMenu.MenuItems.Add(this.menuItemHelpSep);
            this.menuItemMenu.MenuItems.Add(this.menuItemQuit);
            this.menuItemMenu.Text = "Menu";
            //
            // menuItemSummary
            //
            this.menuItemSummary.Text = "Summary";
            this.menuItemSummary.Click += new System.EventHandler(this.MenuItemSummary_Click);
            //
            // menuItemPerson
            //
            this.menuItemPerson.Text = "Persons";
            this.menuItemPerson.Click += new System.EventHandler(this.MenuItemPerson_Click);
            //
            // menuItemOptions
            //
            this.menuItemOptions.Text = "Options";
            this.menuItemOptions.Click += new System.EventHandler(this.MenuItemOptions_Click);
            //
            // menuItemHelp
            //
            this.menuItemHelp.MenuItems.Add(this.menuItemRegister);
            this.menuItemHelp.MenuItems.Add(this.menuItemContents);
            this.menuItemHelp.MenuItems.Add(this.menuItemLicense);
            this.menuItemHelp.MenuItems.Add(this.menuItemAbout);
            this.menuItemHelp.Text = "Help";
            //
            // menuItemRegister
            //
            this.menuItemRegister.Text = "Register!";
            this.menuItemRegister.Click += new System.EventHandler(this.MenuItemRegister_Click);
            //
            // menuItemContents
            //
            this.menuItemContents.Text = "Contents";
            this.menuItemContents.Click += new System.EventHandler(this.MenuItemContents_Click);
            //
            // menuItemLicense
            //
            this.menuItemLicense.Text = "License";
            this.menuItemLicense.Click += new System.EventHandler(this.MenuItemLicense_Click);
            //
            // menuItemAbout
            //
            this.menuItemAbout.Text = "About";
            this.menuItemAbout.Click += new System.EventHandler(this.MenuItemAbout_Click);
            //
            // menuItemHelpSep
            //
            this.menuItemHelpSep.Text = "-";
            //
            // menuItemQuit
            //
            this.menuItemQuit.Text = "Quit";
            this.menuItemQuit.Click += new System.EventHandler(this.MenuItemQuit_Click);
            //
            // labelDate
            //
            this.labelDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.labelDate.BackColor = System.Drawing.SystemColors.Info;
            this.labelDate.Location = new System.Drawing.Point(3, 3);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(66, 23);
            this.labelDate.Text = "Date:";
            //
            // dtpTime
            //
            this.dtpTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpTime.CustomFormat = "HH:mm";
            this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtpTime.Location = new System.Drawing.Point(75, 30);
            this.dtpTime.Name = "dtpTime";
            this.dtpTime.Size = new System.Drawing.Size(98, 23);
            this.dtpTime.TabIndex = 2;
            //
            // dtpDate
            //
            this.dtpDate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.dtpDate.CustomFormat = "dd.MM.yyyy";
            this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpDate.Location = new System.Drawing.Point(75, 3);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new System.Drawing.Size(98, 23);
            this.dtpDate.TabIndex = 1;
            this.dtpDate.Value = new System.DateTime(2006, 3, 2, 0, 0, 0, 0);
            //
            // labelTime
            //
            this.labelTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.labelTime.BackColor = System.Drawing.SystemColors.Info;
            this.labelTime.Location = new System.Drawing.Point(3, 31);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(66, 23);
            this.labelTime.Text = "Time:";
            //
            // textBoxWeight
            //
            this.textBoxWeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWeight.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxWeight.Location = new System.Drawing.Point(75, 87);
            this.textBoxWeight.MaxLength = 7;
            this.textBoxWeight.Name = "textBoxWeight";
            this.textBoxWeight.Size = new System.Drawing.Size(64, 22);
            this.textBoxWeight.TabIndex = 4;
            this.textBoxWeight.WordWrap = false;
            this.textBoxWeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxWeight_KeyPress);
            //
            // labelUnit
            //
            this.labelUnit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelUnit.BackColor = System.Drawing.SystemColors.Info;
            this.labelUnit.Location = new System.Drawing.Point(144, 87);
            this.labelUnit.Name = "labelUnit";
            this.labelUnit.Size = new System.Drawing.Size(29, 23);
            this.labelUnit.Text = "kg";
            //
            // textBoxComments
            //
            this.textBoxComments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right);
            this.textBoxComments.BackColor = System.Drawing.SystemColors.Info;
            this.textBoxComments.Location = new System.Drawing.Point(3, 118);
            this.textBoxComments.Multiline = true;
            this.textBoxComments.Name = "textBoxComments";
            this.textBoxComments.Size = new System.Drawing.Size(170, 59);
            this.textBoxComments.TabIndex = 5;
            this.textBoxComments.LostFocus += new System.EventHandler(this.TextBoxComments_FocusChanged);
            this.textBoxComments.GotFocus += new System.EventHandler(this.TextBoxComments_FocusChanged);
            //
            // labelComments
            //
            this.labelComments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.labelComments.BackColor = System.Drawing.SystemColors.Info;
            this.labelComments.Font = new System.Drawing.Font("Segoe Condensed", 18F, System.Drawing.FontStyle.Regular);
            this.labelComments.ForeColor = System.Drawing.SystemColors.InactiveBorder;
            this.labelComments.Location = new System.Drawing.Point(17, 129);
            this.labelComments.Name = "labelComments";
            this.labelComments.Size = new System.Drawing.Size(144, 31);
            this.labelComments.Text = "Comments";
            this.labelComments.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            //
            // labelPerson
            //
            this.labelPerson.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.labelPerson.BackColor = System.Drawing.SystemColors.Info;
            this.labelPerson.Location = new System.Drawing.Point(3, 59);
            this.labelPerson.Name = "labelPerson";
            this.labelPerson.Size = new System.Drawing.Size(66, 23);
            this.labelPerson.Text = "Person:";
            //
            // comboBoxPerson
            //
            this.comboBoxPerson.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxPerson.BackColor = System.Drawing.SystemColors.Info;
            this.comboBoxPerson.Location = new System.Drawing.Point(75, 59);
            this.comboBoxPerson.Name = "comboBoxPerson";
            this.comboBoxPerson.Size = new System.Drawing.Size(98, 22);
            this.comboBoxPerson.TabIndex = 3;
            this.comboBoxPerson.SelectedIndexChanged += new System.EventHandler(this.ComboBoxPerson_SelectedIndexChanged);
            //
            // labelWeight
            //
            this.labelWeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right));
            this.labelWeight.BackColor = System.Drawing.SystemColors.Info;
            this.labelWeight.Location = new System.Drawing.Point(3, 87);
            this.labelWeight.Name = "labelWeight";
            this.labelWeight.Size = new System.Drawing.Size(66, 23);
            this.labelWeight.Text = "Weight:";
            //
            // MainForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.labelWeight);
            this.Controls.Add(this.comboBoxPerson);
            this.Controls.Add(this.labelPerson);
            this.Controls.Add(this.labelComments);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.textBoxWeight);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.labelDate);
            this.Controls.Add(this.dtpTime);
            this.Controls.Add(this.dtpDate);
            this.Controls.Add(this.textBoxComments);
            this.Menu = this.mainMenu;
            this.Name = "MainForm";
            this.Text = "Keep Weightin\'";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.ResumeLayout(false);
        }

		#endregion

		/// <summary>
		/// Because application data is changed regularly, we want to have this data from one place.
		/// </summary>
        public string[] ProductData = {"Keep Weightin'", "2.0"};

		/// <summary>
		/// Folder names
		/// </summary>
        public string[] Folders = {Path.GetDirectoryName (Assembly.GetExecutingAssembly().Location), "kwg", "Data", "Export", "Help.html", "License.html", "Pro.html"};

		/// <summary>
		/// Main form constructor
		/// </summary>
		/// <param name="inEditMode">Is a measurement being edited</param>
		/// <param name="inRegistered">Is Pro version registered</param>
		/// <param name="inMeasurement">Application data from database</param>
		/// <param name="inConfiguration">Configuration data from database</param>
        public MainForm(bool inEditMode, bool inRegistered, string[] inMeasurement, AppSettings inConfiguration)
        {
			// In edit mode CheckRegistration is skipped, so licenseManager stays unset and
			// IsRegistered keeps the caller's value; SetEditMenu removes the menu that leads to
			// About and Register, the only handlers that use licenseManager.
			isEditMode = inEditMode;
			IsRegistered = inRegistered;
			measurement = inMeasurement;
			settings = inConfiguration;

			if (!isEditMode)
			{
				// ConvertOldData calls StoreMeasurement with isConverted true, so converted
				// entries get the ID 0000 and persons is not needed yet; it runs before
				// InitializeComponent, so its message boxes appear before the form's controls
				// exist.
				IsRegistered = CheckRegistration();
				ConvertOldData();
			}

			// Controls must exist before SetEditMenu, LoadSettings and the layout changes below
			// touch them.
			InitializeComponent();

			if (isEditMode)
			{
				SetEditMenu();
			}

			// LoadSettings replaces settings with a new AppSettings, so the inConfiguration
			// argument is used only in edit mode.
			if (!isEditMode) {LoadSettings ();}
			
			// At design size this works out as follows: labelPerson.Top 59 minus labelTime.Top 31
			// adds 28, so the comments box grows from 59 to 87 high and starts at the weight row's
			// 87; its placeholder is centred at 87 + (87 - 31) / 2 = 115, and the weight row moves
			// up to 59.
			if (!IsRegistered || isEditMode)
			{
                menuItemMenu.MenuItems.Remove(menuItemPerson);
				textBoxComments.Height += labelPerson.Top - labelTime.Top;

				textBoxComments.Top = labelWeight.Top;
				labelComments.Top = textBoxComments.Top + (textBoxComments.Height - labelComments.Height) / 2;

				labelWeight.Top = labelPerson.Top;
				labelUnit.Top = labelPerson.Top;
				textBoxWeight.Top = labelPerson.Top;

				this.Controls.Remove(labelPerson);
				this.Controls.Remove(comboBoxPerson);
			}
			else
			{
                // Only a registered form in new mode gets here; setting the first person in
                // RefreshPersons raises SelectedIndexChanged, which fills in that person's last
                // weight.
                menuItemHelp.MenuItems.Remove(menuItemRegister);
				this.Text = this.ProductData[0] + " Pro";
				RefreshPersons ();
			}

			dtpDate.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			dtpTime.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;

			if (isEditMode)
			{
				// Fields used from measurement are [4] comments, [6] date and time in one string,
				// and [7] weight, which ParseWeighIns already gives with the culture's separator
				// that the key filter takes. StoreMeasurement also reads [8] as the person ID. Both pickers
				// get the same parsed value and each shows its own part.
				dtpDate.Value = DateTime.Parse(measurement[6]);
				dtpTime.Value = DateTime.Parse(measurement[6]);
				textBoxComments.Text = measurement[4];

				// The placeholder label lies over the comments box, so it is hidden when there is
				// text to show.
				if (textBoxComments.Text != "")
				{
					labelComments.Visible = false;
				}

				textBoxWeight.Text = measurement[7];
				// LoadSettings is not run in edit mode, so the unit label comes from the caller's
				// settings.
				labelUnit.Text = settings.WeightUnit;
			}
			else
			{
				dtpDate.Value = DateTime.Today;
				dtpTime.Value = DateTime.Now;
				
				if (!IsRegistered)
				{
					// Without Pro the person combo box was removed and never raises its event, so
					// the handler is called directly to pre-fill the last weight stored under
					// 0000.
					ComboBoxPerson_SelectedIndexChanged (null, null);
				}

				// The data folder is first created by StoreMeasurement, so Summary stays disabled
				// until something has been stored or converted.
				if (!Directory.Exists(Path.Combine(Folders[0], Folders[2])))
				{
                    menuItemSummary.Enabled = false;
				}
				else
				{
                    menuItemSummary.Enabled = true;
				}
			}

			InputModeEditor.SetInputMode(textBoxWeight, InputMode.Numeric);
			textBoxWeight.Focus();
			// The caret is placed after any pre-filled weight so that typing extends it.
			textBoxWeight.SelectionStart = textBoxWeight.Text.Length;
        }

        #region Public methods
		/// <summary>
		/// In editing Pro mode, we want to have different menu
		/// </summary>
		private void SetEditMenu()
		{
            // In edit mode only Save and Cancel remain on the menu bar, and the title becomes
            // Edit.
            menuItemStore.Text = "Save";
            mainMenu.MenuItems.Remove(menuItemMenu);
            mainMenu.MenuItems.Add(menuItemQuit);
            menuItemQuit.Text = "Cancel";
			this.Text = "Edit";
		}

		/// <summary>
		/// Daata conversion procedure for migration from the old versions
		/// </summary>
		public void ConvertOldData()
		{
			// Each line of the old file is expected as date|time|weight|comments with hyphens
			// inside date and time; for example "2005-11-03|07-45|72,5|note" becomes
			// StoreMeasurement("2005", "11", "03", "07", "45", true, "72.5", "note"). Cancelling
			// leaves the file in place, so the prompt returns at the next start.
			if (!File.Exists(Path.Combine(Folders[0], "weightdb.txt"))) {return;}
			
			// An exception partway through leaves the records already written in the month files
			// and the old file unmoved, so a later start converts it again from its first line.
			try
			{
				string strBackup = Path.Combine(Folders[0], "Backup");
				string strOldFile = Path.Combine(Folders[0], "weightdb.txt");

				if (!Directory.Exists(strBackup))
				{
					Directory.CreateDirectory(strBackup);
				}

				if (MessageBox.Show(string.Format("{0} detected data, created by its older versions. Files will be converted into the new format.", this.ProductData[0]), "Data Conversion", MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.OK)
				{
					Cursor.Current = Cursors.WaitCursor;

					string strRecord;
					string[] straParts;
					string[] straRecordDate;
					string[] straRecordTime;

				    using (StreamReader steOldFile = File.OpenText(strOldFile))
					{
						while ((strRecord = steOldFile.ReadLine()) != null)
						{
							straParts = strRecord.Split('|');
							straRecordDate = straParts[0].Split('-');
							straRecordTime = straParts[1].Split('-');

							StoreMeasurement(straRecordDate[0], straRecordDate[1], straRecordDate[2], straRecordTime[0], straRecordTime[1], true, straParts[2].Replace(",", "."), straParts[3]);
						}
					}

					// The old file is moved only after every line has been stored; File.Move
					// throws if the backup folder already holds a file of that name, which ends in
					// the error message below.
					File.Move(strOldFile, Path.Combine(strBackup, Path.GetFileName(strOldFile)));

					Cursor.Current = Cursors.Default;
					MessageBox.Show("All data were successfully converted! Enjoy the new version!", "Conversion Completed", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				}
			}
			catch (Exception ex)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show("Conversion error occured. Move old database files (sdb*.txt) from the application directory to another place. \nError: " + ex.Message);
			}
		}

		/// <summary>
		/// Just refresh persons in dropdown list
		/// </summary>
		private void RefreshPersons()
		{
			// The combo box items are added in the same order as persons, so SelectedIndex doubles
			// as an index into persons in StoreMeasurement and GetLastWeight; with no persons
			// nothing is selected.
			persons = new Persons(settings);

			comboBoxPerson.Items.Clear();
			for (int iI = 0; iI < persons.Count; iI++)
			{
				comboBoxPerson.Items.Add(persons[iI].Name);
			}
			if (persons.Count > 0)
			{
				comboBoxPerson.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Load the settings, create defaults if missing, and show the weight unit
		/// </summary>
		private void LoadSettings ()
		{
			settings = new AppSettings();

			// A null UnitSystem is taken as a first run: the unit system is chosen from the region
			// and defaults are saved. Any value other than "1" shows kg.
			if (settings.UnitSystem == null)
			{
				if (RegionInfo.CurrentRegion.IsMetric)
				{
					settings.UnitSystem = "0";
				}
				else
				{
					settings.UnitSystem = "1";
				}
				settings.Height = "";
				settings.AutoCheck = "1";
				settings.LastCheck = "";

				settings.Save();
			}

			if (settings.UnitSystem == "1")
			{
				labelUnit.Text = "lbs";
			}
			else
			{
				labelUnit.Text = "kg";
			}
		}
        #endregion

        #region Form event handlers
		/// <summary>
		/// Recognize one digit numbers
		/// </summary>
		/// <param name="number">Number to be converted into the format with two digits</param>
		/// <returns>Number in the format with two digits</returns>
        internal static string TwoDigits(int number)
        {
            // Pads single digits, so 7 gives "07" and 12 stays "12"; this keeps month file names
            // at six characters and tm values at four, as GetLastWeight's file pattern and sorting
            // expect.
            if (number < 10)
            {
                return "0" + number.ToString();
            }
            else
            {
                return number.ToString();
            }
        }

		/// <summary>
		/// Ok-button event: at closing event procedure update data, otherwise just close the form
		/// </summary>
		private void MenuItemStore_Click(Object sender, EventArgs e)
		{
			// In edit mode Close is not called; setting DialogResult ends a form shown with
			// ShowDialog, and the Closing handler then stores the entry.
			DialogResult = DialogResult.OK;

			if (!isEditMode) {this.Close();}
		}

		/// <summary>
		/// Updates XML data written in the appropriate file (yyyyMM.kwg)
		/// </summary>
		private void StoreMeasurement(string year, string month, string day, string hour, string minute, bool isConverted, string weight, string comments)
		{
			// For 2 March 2006 at 07:05 the file is Data/200603.kwg, whose root element named
			// after Folders[1] has month="200603", and the new entry gets dt="02" and tm="0705".
			XmlDocument xmlDoc = new XmlDocument();
			string strMonthFile = year + month;
			string strFile = Path.Combine(Folders[0], Folders[2]);

			if (!Directory.Exists(strFile))
			{
                Directory.CreateDirectory(strFile);
			}

			strFile = Path.Combine(strFile, strMonthFile + "." + Folders[1]);

			if (File.Exists(strFile))
			{
				xmlDoc.Load(strFile);
			}
			else
			{
				XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
				XmlElement root = xmlDoc.CreateElement(Folders[1]);
				root.SetAttribute("month", strMonthFile);
				xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);
				xmlDoc.AppendChild(root);
			}

			XmlElement newEntry = xmlDoc.CreateElement("it");
			newEntry.SetAttribute("dt", day);
			newEntry.SetAttribute("tm", hour + minute);
			// A new Pro entry takes the selected person's ID, an edited Pro entry keeps the ID
			// from measurement[8], and converted or unregistered entries get 0000.
			if (IsRegistered && !isEditMode && !isConverted)
			{
				newEntry.SetAttribute("ps", this.persons[this.comboBoxPerson.SelectedIndex].Id);
			}
			else if (IsRegistered && !isConverted)
			{
				newEntry.SetAttribute("ps", measurement[8]);
			}
			else
			{
				newEntry.SetAttribute("ps", "0000");
			}
			newEntry.SetAttribute("wg", weight);
			newEntry.SetAttribute("cm", comments);

			// Entries are kept ordered by day, then time, compared as numbers: "0705" becomes 705.
			// With children (02, 0700) and (05, 0800), a new (05, 0630) passes the first and is
			// inserted before the second; an equal day and time goes right after the match, and an
			// entry later than all is appended.
			bool blInsertDone = false;
			if (File.Exists(strFile))
			{
				foreach (XmlNode childNode in xmlDoc.DocumentElement.ChildNodes)
				{
					if (Convert.ToInt16(newEntry.Attributes["dt"].Value) < Convert.ToInt16(childNode.Attributes["dt"].Value))
					{
						xmlDoc.DocumentElement.InsertBefore(newEntry, childNode);
						blInsertDone = true;
						break;
					}
					else if (Convert.ToInt16(newEntry.Attributes["dt"].Value) == Convert.ToInt16(childNode.Attributes["dt"].Value))
					{
						if (Convert.ToInt16(newEntry.Attributes["tm"].Value) < Convert.ToInt16(childNode.Attributes["tm"].Value))
						{
							xmlDoc.DocumentElement.InsertBefore(newEntry, childNode);
							blInsertDone = true;
							break;
						}
						else if (Convert.ToInt16(newEntry.Attributes["tm"].Value) == Convert.ToInt16(childNode.Attributes["tm"].Value))
						{
							xmlDoc.DocumentElement.InsertAfter(newEntry, childNode);
							blInsertDone = true;
							break;
						}
					}
				}
			}
			if (blInsertDone == false)
			{
				xmlDoc.DocumentElement.AppendChild(newEntry);
			}
			// The whole document is written back, replacing the month file.
			xmlDoc.Save(strFile);
		}
		
		/// <summary>
		/// Cancel-button event: if in the editing Pro mode, abort the editing, otherwise just close the form
		/// </summary>
        private void MenuItemQuit_Click(Object sender, EventArgs e)
        {
            // Outside edit mode DialogResult is left unset, so the Closing handler stores nothing.
            if (isEditMode)
            {
                this.DialogResult = DialogResult.Cancel;
            }

            this.Close();
        }

		/// <summary>
		/// About-button event: opens About form
		/// </summary>
        private void MenuItemAbout_Click(Object sender, EventArgs e)
        {
            // The About form gets the license manager and registration state; the main form is
            // shown again after the dialog returns.
            Form frmAbout = new AboutForm(this.IsRegistered, this.ProductData, this.licenseManager);
            frmAbout.ShowDialog();
			this.Show();
        }

		/// <summary>
		/// Contents menu event: opens Help HTML file in the default browser
		/// </summary>
        private void MenuItemContents_Click(Object sender, EventArgs e)
        {
            // The help file is opened through the shell, so whatever program handles .html files
            // shows it.
            string strFileAddress = Path.Combine(Folders[0], Folders[4]);

            if (File.Exists(strFileAddress))
            {
                Process.Start(new ProcessStartInfo(strFileAddress, null));
            }
            else
            {
				MessageBox.Show(string.Format("The file '{0}' cannot be found in the application directory.", Folders[4]), "File not found", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}
        }
        
		/// <summary>
		/// License menu event: opens License HTML file in the default browser
		/// </summary>
		private void MenuItemLicense_Click(Object sender, EventArgs e)
        {
            string strFileAddress = Path.Combine(Folders[0], Folders[5]);

            if (File.Exists(strFileAddress))
            {
                Process.Start(new ProcessStartInfo(strFileAddress, null));
            }
            else
            {
				MessageBox.Show(string.Format("The file '{0}' cannot be found in the application directory.", Folders[5]), "File not found", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
			}

		}
        
		/// <summary>
		/// Register menu event: open a registration form
		/// </summary>
		private void MenuItemRegister_Click(Object sender, EventArgs e)
		{
			// After a successful registration the form closes, since CheckRegistration runs only
			// in the constructor and Pro mode starts at the next launch.
			RegisterForm frmRegister = new RegisterForm(this.ProductData, this.Folders, this.licenseManager);
			frmRegister.ShowDialog();

			if (frmRegister.DialogResult == DialogResult.OK)
			{
				MessageBox.Show("Thank you for registration! The application will be terminated now. Please launch it again in the Pro mode!", "Registration", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				this.MenuItemQuit_Click(null, null);
			}
		}

		/// <summary>
		/// Read pro.key file to check is it the Pro version
		/// </summary>
		/// <returns>The registration status</returns>
		private bool CheckRegistration()
        {
			string strKeyFileAddress = Path.Combine(Folders[0], "pro.key");
			// The license manager is created before the key file is checked, so About and Register
			// have one even when unregistered.
			this.licenseManager = new LicenseManager(this.ProductData);

			if (!File.Exists(strKeyFileAddress))
			{
				return false;
			}

			try
			{
					string strKey = "";

					using (StreamReader sr = File.OpenText(strKeyFileAddress))
					{
						strKey = sr.ReadLine();
						sr.Close();
					}

					// An empty key file makes ReadLine return null, and reading Length then
					// throws, which the catch turns into false; otherwise only a six-character
					// first line is passed to IsKeyValid.
					if (strKey.Length != 6) {return false;}

					if (licenseManager.IsKeyValid(strKey))
				{
					return true;
				}
			}
			catch
			{
				return false;
			}

			return false;
		}
        
		/// <summary>
		/// Only weight-formatted numbers allowed in the weight input box
		/// </summary>
		private void TextBoxWeight_KeyPress(Object sender, KeyPressEventArgs e)
		{
			// Digits and Backspace pass through; the culture's currency decimal separator is
			// accepted only while the text holds none, so with a comma culture "72,5" can be typed
			// but a second comma is dropped. Every other key is swallowed by setting Handled.
			char chPressed = e.KeyChar;

			switch(chPressed)
			{
				case (char)Keys.Back: break;
				case '0': break;
				case '1': break;
				case '2': break;
				case '3': break;
				case '4': break;
				case '5': break;
				case '6': break;
				case '7': break;
				case '8': break;
				case '9': break;
				default:
					if (e.KeyChar.ToString() == CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator)
					{
						if (textBoxWeight.Text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator) != -1)
						{
							e.Handled = true;
						}
					}
					else
					{
						e.Handled = true;
					}
					break;
			}
		}

		/// <summary>
		/// Show comments-label if comments are empty
		/// </summary>
		private void TextBoxComments_FocusChanged(Object sender, EventArgs e)
        {
            // Runs on both focus gain and loss, so the placeholder appears only when the box is
            // unfocused and empty.
            labelComments.Visible = (textBoxComments.Focused == false) && (textBoxComments.Text == "");
        }

		/// <summary>
		/// Summary menu event: open Summary form
		/// </summary>
		private void MenuItemSummary_Click(Object sender, EventArgs e)
        {
            SummaryForm frmSummary = new SummaryForm(persons, settings, IsRegistered, this.Folders, this.ProductData);
			frmSummary.ShowDialog();
			this.Show();
        }

		/// <summary>
		/// Configuration menu event: open Configuration form
		/// </summary>
		private void MenuItemOptions_Click(Object sender, EventArgs e)
        {
			// Settings are saved only on OK, but LoadSettings then runs in every case, replacing
			// the settings object with a new AppSettings and updating the unit label.
			OptionsForm frmConfiguration = new OptionsForm(settings, IsRegistered);
			frmConfiguration.ShowDialog();

			if (frmConfiguration.DialogResult == DialogResult.OK)
			{
				settings.Save();
			}

            LoadSettings();
            this.Show();
		}

		/// <summary>
		/// Person menu event: open Persons form
		/// </summary>
		private void MenuItemPerson_Click(Object sender, EventArgs e)
        {
			// Persons are saved only on OK; RefreshPersons then rebuilds the list and selects the
			// first person again.
			PersonsForm frmPersons = new PersonsForm(persons, settings);
			frmPersons.ShowDialog();

			if (frmPersons.DialogResult == DialogResult.OK)
			{
				this.persons.SavePersons();
			}

			RefreshPersons();
            this.Show();
        }

		/// <summary>
		/// Parses XML files and reads last weight for particular peson or any person
		/// </summary>
		/// <returns>Last weight</returns>
		private string GetLastWeight()
		{
			string strFolder = Path.Combine(Folders[0], Folders[2]);
			string[] straFilesList;

			if (!Directory.Exists(strFolder))
			{
				return "";
			}

			// Names match ??????.kwg, the month files. Sorted, yyyyMM names are in month order,
			// so they are tried from the latest month back, and the first file holding a
			// matching entry decides the result.
			straFilesList = Directory.GetFiles(strFolder, "??????." + Folders[1]);
			Array.Sort(straFilesList);
			Array.Reverse(straFilesList);

			for (int iI = 0; iI < straFilesList.Length; iI++)
			{
				XmlDocument objXmlDoc = new XmlDocument();
				objXmlDoc.Load(straFilesList[iI]);

				XmlNodeList objXmlNodes;
				// With Pro the XPath selects the chosen person's entries, for example
				// kwg/it[@ps='0001']; since StoreMeasurement keeps entries ordered by day and
				// time, the last match is the latest in that month. The wg attribute is returned
				// as stored.
				if (IsRegistered)
				{
					objXmlNodes = objXmlDoc.SelectNodes(Folders[1] + "/it[@ps='" + this.persons[this.comboBoxPerson.SelectedIndex].Id + "']");
				}
				else
				{
					objXmlNodes = objXmlDoc.SelectNodes(Folders[1] + "/it[@ps='0000']");
				}
				if (objXmlNodes.Count > 0)
				{
					return objXmlNodes[objXmlNodes.Count - 1].Attributes["wg"].Value;
				}
			}

			return "";
		}
		
		/// <summary>
		/// Person change event: find and display the last weight of the new selected person
		/// </summary>
		private void ComboBoxPerson_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// Replaces whatever weight was typed with the last stored one for the selected person,
			// or an empty string when none exists.
			textBoxWeight.Text = this.GetLastWeight();
		}

		/// <summary>
		/// At closing event procedure cancels closing if data are not correct
		/// </summary>
        private void MainForm_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                // An empty weight cancels closing, clears the OK so that a later close stores
                // nothing, and returns focus, so nothing is stored without a weight. The
                // culture's separator is written to the file as '.'.
                if (textBoxWeight.Text != "")
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // Date parts come from the date picker and time parts from the time picker, so
                    // 2 March 2006 and 7:05 give "2006", "03", "02", "07", "05"; in a comma
                    // culture "72,5" is stored as "72.5".
                    this.StoreMeasurement(dtpDate.Value.Year.ToString(), TwoDigits(dtpDate.Value.Month), TwoDigits(dtpDate.Value.Day), TwoDigits(dtpTime.Value.Hour), TwoDigits(dtpTime.Value.Minute), false, textBoxWeight.Text.Replace(CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator, "."), textBoxComments.Text);
                    Cursor.Current = Cursors.Default;
                }
                else
                {
                    e.Cancel = true;
                    this.DialogResult = DialogResult.None;
                    textBoxWeight.Focus();
                }
            }
        }
        #endregion
    }
}
