/*
 * Edits a caller-owned AppSettings object in place. The constructor copies UnitSystem, AutoCheck
 * and, when the app is not registered, Height into the controls, and each control's change handler
 * writes the new value straight back as a string. Done and Cancel only set DialogResult, so the
 * settings object already holds every edit whichever item closes the form.
 */
namespace RenveRel.KeepWeightin 
{
	using System ;
	using System.Drawing ;
	using System.Windows.Forms ;
	using System.ComponentModel ;
	using Microsoft.WindowsCE.Forms ;

	/*
        * Options Form
	*/
	public class OptionsForm : System.Windows.Forms.Form
	{
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.MainMenu mainMenuOptions;
	    private System.Windows.Forms.MenuItem menuItemDone;
	    private System.Windows.Forms.MenuItem menuItemCancel;
	    private System.Windows.Forms.TextBox textBoxHeight;
	    private System.Windows.Forms.Label labelHeight;
	    private System.Windows.Forms.Label labelMeasurements;
	    private System.Windows.Forms.ComboBox comboBoxMeasurements;
	    private System.Windows.Forms.CheckBox checkBoxUpdates;
		private System.Windows.Forms.Label labelUnit;
	    private AppSettings configuration;
	    
	    protected override void Dispose(bool disposing)
		    {
		    if (disposing && components != null)
		    {
		    components.Dispose();
		    }
		    base.Dispose(disposing);
		    }

	    private void InitializeComponent()
		    {
		    System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsForm));
		    this.mainMenuOptions = new System.Windows.Forms.MainMenu();
		    this.menuItemDone = new System.Windows.Forms.MenuItem();
		    this.menuItemCancel = new System.Windows.Forms.MenuItem();
		    this.textBoxHeight = new System.Windows.Forms.TextBox();
		    this.labelHeight = new System.Windows.Forms.Label();
		    this.labelMeasurements = new System.Windows.Forms.Label();
		    this.comboBoxMeasurements = new System.Windows.Forms.ComboBox();
		    this.checkBoxUpdates = new System.Windows.Forms.CheckBox();
		    this.labelUnit = new System.Windows.Forms.Label();
		    this.SuspendLayout();
		    //
		    // mainMenuOptions
		    //
		    this.mainMenuOptions.MenuItems.Add(this.menuItemDone);
		    this.mainMenuOptions.MenuItems.Add(this.menuItemCancel);
		    //
		    // menuItemDone
		    //
		    this.menuItemDone.Text = "Done";
		    this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
		    //
		    // menuItemCancel
		    //
		    this.menuItemCancel.Text = "Cancel";
		    this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
		    //
		    // textBoxHeight
		    //
		    this.textBoxHeight.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.textBoxHeight.BackColor = System.Drawing.SystemColors.Info;
			this.textBoxHeight.Font = new Font("Segoe Condensed",10,FontStyle.Bold);
		    this.textBoxHeight.Location = new System.Drawing.Point(3, 79);
		    this.textBoxHeight.MaxLength = 4;
		    this.textBoxHeight.Name = "textBoxHeight";
		    this.textBoxHeight.Size = new System.Drawing.Size(119, 22);
		    this.textBoxHeight.TabIndex = 1;
		    this.textBoxHeight.WordWrap = false;
		    this.textBoxHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxHeight_KeyPress);
			this.textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
		    //
		    // labelHeight
		    //
		    this.labelHeight.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelHeight.BackColor = System.Drawing.SystemColors.Info;
			this.labelHeight.Font = new Font("Segoe Condensed",10,FontStyle.Regular);
		    this.labelHeight.Location = new System.Drawing.Point(3, 54);
		    this.labelHeight.Name = "labelHeight";
		    this.labelHeight.Size = new System.Drawing.Size(170, 22);
			this.labelHeight.Text = "Your Height (for BMI calculation):";
		    //
		    // labelMeasurements
		    //
		    this.labelMeasurements.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelMeasurements.BackColor = System.Drawing.SystemColors.Info;
			this.labelMeasurements.Font = new Font("Segoe Condensed",10,FontStyle.Regular);
		    this.labelMeasurements.Location = new System.Drawing.Point(3, 4);
		    this.labelMeasurements.Name = "labelMeasurements";
		    this.labelMeasurements.Size = new System.Drawing.Size(170, 22);
		    this.labelMeasurements.Text = "Measurement System:";
		    //
		    // comboBoxMeasurements
		    //
		    this.comboBoxMeasurements.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.comboBoxMeasurements.BackColor = System.Drawing.SystemColors.Info;
		    this.comboBoxMeasurements.Items.Add("metric (kg, cm)");
		    this.comboBoxMeasurements.Items.Add("standard (lbs, in)");
		    this.comboBoxMeasurements.Location = new System.Drawing.Point(3, 29);
		    this.comboBoxMeasurements.Name = "comboBoxMeasurements";
		    this.comboBoxMeasurements.Size = new System.Drawing.Size(170, 22);
		    this.comboBoxMeasurements.TabIndex = 0;
		    this.comboBoxMeasurements.SelectedIndexChanged += new System.EventHandler(this.comboBoxMeasurements_SelectedIndexChanged);
		    //
		    // checkBoxUpdates
		    //
		    this.checkBoxUpdates.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.checkBoxUpdates.BackColor = System.Drawing.SystemColors.Info;
		    this.checkBoxUpdates.Location = new System.Drawing.Point(3, 105);
		    this.checkBoxUpdates.Name = "checkBoxUpdates";
		    this.checkBoxUpdates.Size = new System.Drawing.Size(170, 22);
		    this.checkBoxUpdates.TabIndex = 2;
		    this.checkBoxUpdates.Text = "Auto Check for Updates";
		    this.checkBoxUpdates.CheckStateChanged += new System.EventHandler(this.checkBoxUpdates_CheckStateChanged);
		    //
			// labelUnit
			//
		    this.labelUnit.Anchor = AnchorStyles.Top | AnchorStyles.Right ;
		    this.labelUnit.BackColor = System.Drawing.SystemColors.Info;
			this.labelUnit.Font = new Font("Segoe Condensed",10,FontStyle.Regular);
		    this.labelUnit.Location = new System.Drawing.Point(126, 79);
		    this.labelUnit.Name = "labelUnit";
		    this.labelUnit.Size = new System.Drawing.Size(47, 22);
		    this.labelUnit.Text = "cm";
		    //
		    // OptionsForm
		    //
		    this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.AutoScroll = true;
		    this.ClientSize = new System.Drawing.Size(176, 180);
		    this.Controls.Add(this.labelUnit);
		    this.Controls.Add(this.checkBoxUpdates);
		    this.Controls.Add(this.comboBoxMeasurements);
		    this.Controls.Add(this.labelMeasurements);
		    this.Controls.Add(this.labelHeight);
		    this.Controls.Add(this.textBoxHeight);
		    this.Icon = (Icon)resources.GetObject("$this.Icon");
		    this.KeyPreview = true;
		    this.Menu = this.mainMenuOptions;
		    this.Name = "OptionsForm";
		    this.Text = "Options";
		    this.ResumeLayout(false);
		    }

	    /* Public Form Methods */
		public OptionsForm(AppSettings inConfiguration, bool boolRegistered)
		    {
		    // Must be assigned before the control assignments below, because their change handlers
		    // write into this object.
		    configuration = inConfiguration;
		    InitializeComponent();
			if (boolRegistered) 
				{
				// In registered mode the height row is removed and the update checkbox moves up
				// into its place, from top 105 to 54.
				this.checkBoxUpdates.Top = this.labelHeight.Top;
				this.Controls.Remove(this.labelHeight);
				this.Controls.Remove(this.textBoxHeight);
				this.Controls.Remove(this.labelUnit);
				}
			else
				{
				InputModeEditor.SetInputMode(textBoxHeight,InputMode.Numeric);
				// Setting Text fires textBoxHeight_TextChanged, which writes the same value back
				// to Height.
				textBoxHeight.Text = configuration.Height;
				}
		    // Any value other than "1" selects metric. The selection change fires the handler, so
		    // for example an empty UnitSystem is rewritten as "0" and the unit label is set.
		    if (configuration.UnitSystem == "1") 
				{
				comboBoxMeasurements.SelectedIndex = 1;
				}
			else
				{
				comboBoxMeasurements.SelectedIndex = 0;
				}
		    // Only "1" checks the box. Otherwise no CheckStateChanged fires and AutoCheck keeps
		    // whatever it held.
		    if (configuration.AutoCheck == "1") 
				{
				this.checkBoxUpdates.Checked = true;
				}
		    }
	    /* Private Form Methods */
	    private void menuItemDone_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    DialogResult = DialogResult.OK;
		    }

	    private void menuItemCancel_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    DialogResult = DialogResult.Cancel;
		    }

	    private void comboBoxMeasurements_SelectedIndexChanged(object objSender, System.EventArgs eEventArgs)
		    {
		    // Index 0 is stored as "0" and index 1 as "1", the same codes the constructor tests.
		    configuration.UnitSystem = comboBoxMeasurements.SelectedIndex.ToString();
			if (comboBoxMeasurements.SelectedIndex == 0) 
				{
				this.labelUnit.Text = "cm";
				}
			else
				{
				this.labelUnit.Text = "inches";
				}
		    }

		private void textBoxHeight_TextChanged(object objSender, System.EventArgs eEventArgs)
		    {
	    	configuration.Height = textBoxHeight.Text;
		    }

	    private void checkBoxUpdates_CheckStateChanged(object objSender, System.EventArgs eEventArgs)
		    {
		    if (checkBoxUpdates.Checked == true)
			    {
			    configuration.AutoCheck = "1";
			    }
		    else
			    {
			    configuration.AutoCheck = "0";
			    }
		    }

        private void textBoxHeight_KeyPress(object objSender, System.Windows.Forms.KeyPressEventArgs eEventArgs)
		    {
		    // Backspace and digits pass through; setting Handled stops any other character from
		    // being inserted. Together with MaxLength 4, the height is at most four digits.
		    switch ((int)eEventArgs.KeyChar)
			    {
			    case (int)Keys.Back:
				    break;
			    case 48: // 0
			    case 49: // 1
			    case 50: // 2
			    case 51: // 3
			    case 52: // 4
			    case 53: // 5
			    case 54: // 6
			    case 55: // 7
			    case 56: // 8
			    case 57: // 9
				    break;
			    default:
				    eEventArgs.Handled = true;
				    break;
			    }
		    }
	    }
	}
