/*
 * Shows the install ID returned by a LicenseManager and collects a registration key. Done only
 * sets DialogResult; the Closing handler then checks the key with IsKeyValid. A valid key is
 * written to a file in the directory saFileData[0], while an invalid key cancels the close and
 * shows a message. The install ID label opens a web address, and the advantages label opens the
 * file named by saFileData[6] from the same directory.
 */
namespace RenveRel.KeepWeightin 
{
    using System ;
    using System.IO ;
    using System.Drawing ;
    using System.Windows.Forms ;
    using System.ComponentModel ;
    using System.Diagnostics ;

    /*
     * RegisterForm
     */
	public class RegisterForm : System.Windows.Forms.Form
	{
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.MainMenu mainMenuRegister;
	    private System.Windows.Forms.MenuItem menuItemDone;
	    private System.Windows.Forms.MenuItem menuItemCancel;
		private System.Windows.Forms.Label labelStep2;
	    private System.Windows.Forms.Label labelTopMost;
	    private System.Windows.Forms.TextBox textBoxKey;
	    private System.Windows.Forms.Label labelStep1;
	    private System.Windows.Forms.LinkLabel linkLabelInstallId;
	    private System.Windows.Forms.LinkLabel linkLabelAdvantages;
	    internal string[] saStringData;
	    internal string[] saFileData;
	    private LicenseManager device;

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
		    this.mainMenuRegister = new System.Windows.Forms.MainMenu();
		    this.menuItemDone = new System.Windows.Forms.MenuItem();
		    this.menuItemCancel = new System.Windows.Forms.MenuItem();
		    this.labelStep2 = new System.Windows.Forms.Label();
		    this.labelTopMost = new System.Windows.Forms.Label();
		    this.textBoxKey = new System.Windows.Forms.TextBox();
		    this.labelStep1 = new System.Windows.Forms.Label();
		    this.linkLabelInstallId = new System.Windows.Forms.LinkLabel();
		    this.linkLabelAdvantages = new System.Windows.Forms.LinkLabel();
		    this.SuspendLayout();
		    //
		    // mainMenuRegister
		    //
		    this.mainMenuRegister.MenuItems.Add(this.menuItemDone);
		    this.mainMenuRegister.MenuItems.Add(this.menuItemCancel);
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
		    // labelStep2
		    //
		    this.labelStep2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelStep2.Location = new System.Drawing.Point(3, 122);
		    this.labelStep2.Name = "labelStep2";
		    this.labelStep2.Size = new System.Drawing.Size(170, 22);
		    this.labelStep2.Text = "Step 2: Enter registration key:";
		    //
		    // labelTopMost
		    //
		    this.labelTopMost.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelTopMost.BackColor = System.Drawing.SystemColors.Info;
		    this.labelTopMost.Location = new System.Drawing.Point(3, 0);
		    this.labelTopMost.Name = "labelTopMost";
		    this.labelTopMost.Size = new System.Drawing.Size(170, 51);
		    this.labelTopMost.Text = "Turn your version of Keep Weightin' into Pro by purchasing a registration key.";
		    this.labelTopMost.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		    //
		    // textBoxKey
		    //
		    this.textBoxKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.textBoxKey.BackColor = System.Drawing.SystemColors.Info;
		    this.textBoxKey.Location = new System.Drawing.Point(3, 147);
		    this.textBoxKey.Name = "textBoxKey";
		    this.textBoxKey.Size = new System.Drawing.Size(170, 22);
		    this.textBoxKey.TabIndex = 3;
		    //
		    // labelStep1
		    //
		    this.labelStep1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelStep1.Location = new System.Drawing.Point(3, 71);
		    this.labelStep1.Name = "labelStep1";
		    this.labelStep1.Size = new System.Drawing.Size(170, 22);
		    this.labelStep1.Text = "Step 1: Supply your install ID:";
		    //
		    // linkLabelInstallId
		    //
		    this.linkLabelInstallId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.linkLabelInstallId.Font = new System.Drawing.Font("Segoe Condensed", 14F, System.Drawing.FontStyle.Regular);
		    this.linkLabelInstallId.Location = new System.Drawing.Point(3, 93);
		    this.linkLabelInstallId.Name = "linkLabelInstallId";
		    this.linkLabelInstallId.Size = new System.Drawing.Size(170, 24);
		    this.linkLabelInstallId.TabIndex = 2;
		    this.linkLabelInstallId.Text = "XXXXXXXXXX";
		    this.linkLabelInstallId.TextAlign = System.Drawing.ContentAlignment.TopLeft;
		    this.linkLabelInstallId.Click += new System.EventHandler(this.linkLabelInstallId_Click);
		    //
		    // linkLabelAdvantages
		    //
		    this.linkLabelAdvantages.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.linkLabelAdvantages.BackColor = System.Drawing.SystemColors.Info;
		    this.linkLabelAdvantages.Location = new System.Drawing.Point(3, 48);
		    this.linkLabelAdvantages.Name = "linkLabelAdvantages";
		    this.linkLabelAdvantages.Size = new System.Drawing.Size(170, 22);
		    this.linkLabelAdvantages.TabIndex = 1;
		    this.linkLabelAdvantages.Text = "And get these advantages!";
		    this.linkLabelAdvantages.TextAlign = System.Drawing.ContentAlignment.TopLeft;
		    this.linkLabelAdvantages.Click += new System.EventHandler(this.linkLabelAdvantages_Click);
		    //
		    // RegisterForm
		    //
		    this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.AutoScroll = true;
		    this.ClientSize = new System.Drawing.Size(176, 180);
		    this.Controls.Add(this.labelTopMost);
		    this.Controls.Add(this.linkLabelAdvantages);
		    this.Controls.Add(this.labelStep1);
		    this.Controls.Add(this.linkLabelInstallId);
		    this.Controls.Add(this.labelStep2);
		    this.Controls.Add(this.textBoxKey);
		    this.Menu = this.mainMenuRegister;
		    this.Name = "RegisterForm";
		    this.Text = "Register";
		    this.Closing += new System.ComponentModel.CancelEventHandler(this.RegisterForm_Closing);
		    this.ResumeLayout(false);
		    }

	    /* Public Form Methods */
	    public RegisterForm(string[] straProductData, string[] straFilesData, LicenseManager inDevice)
		    {
		    InitializeComponent();
		    // device must be set before getInstallId, which asks it for the ID text.
		    device = inDevice;
		    getInstallId();
		    saStringData = straProductData;
		    saFileData = straFilesData;
			// On a wide screen everything below the top label moves up 26. The key box then sits
			// beside its label: top 96, width 104, label width 170 - 104 = 66, and key box left
			// edge 66 + 3 = 69.
			if (this.Size.Width > this.Size.Height)
				{
				int shortenBy = 26;
				this.labelTopMost.Height -= shortenBy;
				this.linkLabelAdvantages.Top -= shortenBy;
				this.labelStep1.Top -= shortenBy;
				this.linkLabelInstallId.Top -= shortenBy;
				this.labelStep2.Top -= shortenBy;
				this.textBoxKey.Top = this.labelStep2.Top;
				this.textBoxKey.Width = shortenBy * 4;
				this.labelStep2.Width -= this.textBoxKey.Width;
				this.textBoxKey.Left = this.labelStep2.Width + this.labelStep2.Left;
				}
		    }
	    /* Private Form Methods */
	    private void getInstallId()
		    {
		    linkLabelInstallId.Text = device.GetPrivateKey();
		    }

	    private void menuItemDone_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    DialogResult = DialogResult.OK;
		    }

	    private void menuItemCancel_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    DialogResult = DialogResult.Cancel;
		    }

	    private void linkLabelInstallId_Click(object objSender, System.EventArgs eEventArgs)
		    {
			Process prwProcess = Process.Start(new ProcessStartInfo("http://www.vendor.example/products/keep-weightin",null));
			// The shell may hand the address to a running browser and return no process.
			if (prwProcess != null) prwProcess.Dispose();
		    }

	    private void linkLabelAdvantages_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    // Both entries come from the caller's file array: index 0 is the directory and index 6
		    // the file name.
		    string strFullPathName = Path.Combine(saFileData[0],saFileData[6]);
		    if (File.Exists(strFullPathName))
			    {
				Process.Start(new ProcessStartInfo(strFullPathName,null));
			    }
		    else
			    {
			    MessageBox.Show(String.Format("The file '{0}' cannot be found in the application directory.",saFileData[6]),"File not found",MessageBoxButtons.OK,MessageBoxIcon.Hand,MessageBoxDefaultButton.Button1);
			    }
		    }

	    private void RegisterForm_Closing(object objSender, System.ComponentModel.CancelEventArgs eEventArgs)
		    {
		    // Closing fires on any close, but only the Done path checks the key; Cancel closes
		    // without checking.
		    if (DialogResult == DialogResult.OK)
			    {
			    if (this.device.IsKeyValid(textBoxKey.Text) == true)
				    {
				    // CreateText replaces any existing file of that name with the entered key.
				    StreamWriter objWriteStreamPro = File.CreateText(Path.Combine(saFileData[0],"pro.key"));
				    objWriteStreamPro.Write(textBoxKey.Text);
				    objWriteStreamPro.Close();
				    }
			    else
				    {
				    // Cancelling the close keeps the dialog open so the key can be typed again.
				    eEventArgs.Cancel = true;
				    MessageBox.Show("Please enter the right registration key.","Registration",MessageBoxButtons.OK,MessageBoxIcon.Hand,MessageBoxDefaultButton.Button1);
				    }
			    }
		    }
	    }
}
