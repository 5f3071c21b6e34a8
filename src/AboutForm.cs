/*
 * Shows the About dialog with the product name, version and install ID. The constructor builds the
 * controls first, then fills the three labels from the product data array, the registration flag
 * and the license manager. The Done menu item closes the dialog by setting its result to OK.
 */
namespace RenveRel.KeepWeightin 
{
    using System ;
    using System.Drawing ;
    using System.Windows.Forms ;
    using System.ComponentModel ;

    /*
     * AboutForm
     */
	public class AboutForm : System.Windows.Forms.Form
	{
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.MainMenu mainMenuAbout;
	    private System.Windows.Forms.MenuItem menuItemDone;
	    private System.Windows.Forms.Label labelProduct;
	    private System.Windows.Forms.Label labelVersion;
	    private System.Windows.Forms.Label labelInstallId;

	    protected override void Dispose(bool disposing)
		    {
		    if (disposing && components != null)
		    {
		    components.Dispose();
		    }
		    base.Dispose(disposing);
		    }

	    /// <summary>
	    /// Anchoring all three labels to Top, Left and Right stretches them with the form's width.
	    /// Dpi autoscaling from 96 dpi resizes the 176 by 180 layout on denser screens.
	    /// </summary>
	    private void InitializeComponent()
		    {
		    this.mainMenuAbout = new System.Windows.Forms.MainMenu();
		    this.menuItemDone = new System.Windows.Forms.MenuItem();
		    this.labelProduct = new System.Windows.Forms.Label();
		    this.labelVersion = new System.Windows.Forms.Label();
		    this.labelInstallId = new System.Windows.Forms.Label();
		    this.SuspendLayout();
		    //
		    // mainMenuAbout
		    //
		    this.mainMenuAbout.MenuItems.Add(this.menuItemDone);
		    //
		    // menuItemDone
		    //
		    this.menuItemDone.Text = "Done";
		    this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
		    //
		    // labelProduct
		    //
		    this.labelProduct.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelProduct.BackColor = System.Drawing.SystemColors.Info;
		    this.labelProduct.Font = new System.Drawing.Font("Segoe Condensed", 14F, System.Drawing.FontStyle.Regular);
		    this.labelProduct.Location = new System.Drawing.Point(3, 3);
		    this.labelProduct.Name = "labelProduct";
		    this.labelProduct.Size = new System.Drawing.Size(170, 51);
		    this.labelProduct.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		    //
		    // labelVersion
		    //
		    this.labelVersion.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelVersion.Location = new System.Drawing.Point(3, 71);
		    this.labelVersion.Name = "labelVersion";
		    this.labelVersion.Size = new System.Drawing.Size(170, 22);
		    this.labelVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		    //
		    // labelInstallId
		    //
		    this.labelInstallId.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelInstallId.Location = new System.Drawing.Point(3, 93);
		    this.labelInstallId.Name = "labelInstallId";
		    this.labelInstallId.Size = new System.Drawing.Size(170, 22);
		    this.labelInstallId.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		    //
		    // AboutForm
		    //
		    this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.AutoScroll = true;
		    this.ClientSize = new System.Drawing.Size(176, 180);
		    this.Controls.Add(this.labelProduct);
		    this.Controls.Add(this.labelVersion);
		    this.Controls.Add(this.labelInstallId);
		    this.Menu = this.mainMenuAbout;
		    this.Name = "AboutForm";
		    this.Text = "About";
		    this.ResumeLayout(false);
		    }

	    /* Public Form Methods */
	    public AboutForm(bool boolRegistered, string[] straProductData, LicenseManager inLicenseManager)
		    {
		    // The labels are created here, so they must exist before the lines below set their
		    // text.
		    InitializeComponent();
		    // The edition is shown as the entry form's title shows it: " Pro" when registered.
		    labelProduct.Text = straProductData[0];
		    if (boolRegistered)
			    {
			    labelProduct.Text += " Pro";
			    }
		    labelVersion.Text = "Version " + straProductData[1];
		    labelInstallId.Text = "Install ID: " + inLicenseManager.GetPrivateKey();
		    }
	    /* Private Form Methods */
	    private void menuItemDone_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    // Setting DialogResult on a form shown with ShowDialog closes it and hands OK back to
		    // the caller.
		    DialogResult = DialogResult.OK;
		    }
	    }
}
