/*
 * Lets the user browse and edit a caller-owned Persons collection in place. The list view shows
 * each person's name, and selecting a row copies that person's Name, Id and Height into the three
 * text boxes. Edits in those boxes are written straight back to the selected Person through
 * TextChanged handlers. Add and Delete change the collection and rebuild the list through
 * updateDisplay, which also picks the row to select. Done and Cancel only set DialogResult, so the
 * collection already holds the edits.
 */
namespace RenveRel.KeepWeightin 
{
	using System ;
	using System.Drawing ;
	using System.Windows.Forms ;
	using System.ComponentModel ;
	using Microsoft.WindowsCE.Forms ;

	/*
        * Persons Form
	*/
	public class PersonsForm : System.Windows.Forms.Form
	{
	    private System.ComponentModel.IContainer components;
	    private System.Windows.Forms.MainMenu mainMenuP;
	    private System.Windows.Forms.MenuItem menuItemDone;
	    private System.Windows.Forms.MenuItem menuItemOptions;
	    private System.Windows.Forms.MenuItem menuItemCancel;
	    private System.Windows.Forms.MenuItem menuItemSeperator;
	    private System.Windows.Forms.MenuItem menuItemDelete;
	    private System.Windows.Forms.MenuItem menuItemAdd;
	    private System.Windows.Forms.ListView listViewPersons;
	    private System.Windows.Forms.Label labelSettings;
	    private System.Windows.Forms.Label labelName;
	    private System.Windows.Forms.TextBox textBoxName;
	    private System.Windows.Forms.Label labelId;
	    private System.Windows.Forms.TextBox textBoxId;
	    private System.Windows.Forms.ColumnHeader columnHeader1;
	    private System.Windows.Forms.Label labelHeight;
	    private System.Windows.Forms.Label labelHeightUnit;
	    private System.Windows.Forms.TextBox textBoxHeight;
	    private Persons persons;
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
		    this.mainMenuP = new System.Windows.Forms.MainMenu();
		    this.menuItemDone = new System.Windows.Forms.MenuItem();
		    this.menuItemOptions = new System.Windows.Forms.MenuItem();
		    this.menuItemAdd = new System.Windows.Forms.MenuItem();
		    this.menuItemDelete = new System.Windows.Forms.MenuItem();
		    this.menuItemSeperator = new System.Windows.Forms.MenuItem();
		    this.menuItemCancel = new System.Windows.Forms.MenuItem();
		    this.listViewPersons = new System.Windows.Forms.ListView();
		    this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
		    this.labelSettings = new System.Windows.Forms.Label();
		    this.labelName = new System.Windows.Forms.Label();
		    this.textBoxName = new System.Windows.Forms.TextBox();
		    this.labelId = new System.Windows.Forms.Label();
		    this.textBoxId = new System.Windows.Forms.TextBox();
		    this.labelHeight = new System.Windows.Forms.Label();
		    this.labelHeightUnit = new System.Windows.Forms.Label();
		    this.textBoxHeight = new System.Windows.Forms.TextBox();
		    this.SuspendLayout();
		    //
		    // mainMenuP
		    //
		    this.mainMenuP.MenuItems.Add(this.menuItemDone);
		    this.mainMenuP.MenuItems.Add(this.menuItemOptions);
		    //
		    // menuItemDone
		    //
		    this.menuItemDone.Text = "Done";
		    this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
		    //
		    // menuItemOptions
		    //
		    this.menuItemOptions.MenuItems.Add(this.menuItemAdd);
		    this.menuItemOptions.MenuItems.Add(this.menuItemDelete);
			this.menuItemOptions.MenuItems.Add(this.menuItemSeperator);
		    this.menuItemOptions.MenuItems.Add(this.menuItemCancel);
		    this.menuItemOptions.Text = "Menu";
		    //
		    // menuItemAdd
		    //
		    this.menuItemAdd.Text = "Add";
		    this.menuItemAdd.Click += new System.EventHandler(this.menuItemAdd_Click);
		    //
		    // menuItemDelete
		    //
		    this.menuItemDelete.Text = "Delete";
		    this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
		    //
			// menuItemSeperator
			//
		    this.menuItemSeperator.Text = "-";
			//
		    // menuItemCancel
		    //
		    this.menuItemCancel.Text = "Cancel";
		    this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
		    //
		    // listViewPersons
		    //
		    this.listViewPersons.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
		    this.listViewPersons.BackColor = System.Drawing.SystemColors.Info;
		    this.listViewPersons.Columns.Add(this.columnHeader1);
		    this.listViewPersons.FullRowSelect = true;
		    this.listViewPersons.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
		    this.listViewPersons.Location = new System.Drawing.Point(0, 0);
		    this.listViewPersons.Name = "listViewPersons";
		    this.listViewPersons.Size = new System.Drawing.Size(176, 90);
		    this.listViewPersons.TabIndex = 0;
		    this.listViewPersons.View = System.Windows.Forms.View.Details;
		    this.listViewPersons.ItemActivate += new System.EventHandler(this.listViewPersons_ItemActivate);
		    this.listViewPersons.SelectedIndexChanged += new System.EventHandler(this.listViewPersons_SelectedIndexChanged);
		    this.listViewPersons.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewPersons_KeyDown);
		    //
		    // columnHeader1
		    //
		    this.columnHeader1.Text = "ColumnHeader";
		    this.columnHeader1.Width = 60;
		    //
		    // labelSettings
		    //
		    this.labelSettings.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
		    this.labelSettings.Location = new System.Drawing.Point(0, 91);
		    this.labelSettings.Name = "labelSettings";
		    this.labelSettings.Size = new System.Drawing.Size(176, 22);
		    this.labelSettings.Text = "Settings:";
		    this.labelSettings.TextAlign = System.Drawing.ContentAlignment.TopCenter;
		    //
		    // labelName
		    //
		    this.labelName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left ;
		    this.labelName.Location = new System.Drawing.Point(1, 113);
		    this.labelName.Name = "labelName";
		    this.labelName.Size = new System.Drawing.Size(74, 22);
		    this.labelName.Text = "Name:";
		    //
		    // textBoxName
		    //
		    this.textBoxName.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
		    this.textBoxName.Location = new System.Drawing.Point(77, 113);
			this.textBoxName.MaxLength = 30;
		    this.textBoxName.Name = "textBoxName";
		    this.textBoxName.Size = new System.Drawing.Size(99, 22);
		    this.textBoxName.TabIndex = 1;
		    //
		    // labelId
		    //
		    this.labelId.Anchor = AnchorStyles.Bottom | AnchorStyles.Left ;
		    this.labelId.Location = new System.Drawing.Point(1, 135);
		    this.labelId.Name = "labelId";
		    this.labelId.Size = new System.Drawing.Size(74, 22);
		    this.labelId.Text = "Person ID:";
		    //
		    // textBoxId
		    //
		    this.textBoxId.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
		    this.textBoxId.Location = new System.Drawing.Point(77, 135);
			this.textBoxId.MaxLength = 4;
		    this.textBoxId.Name = "textBoxId";
		    this.textBoxId.Size = new System.Drawing.Size(99, 22);
		    this.textBoxId.TabIndex = 2;
		    this.textBoxId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxId_KeyPress);
		    //
		    // labelHeight
		    //
		    this.labelHeight.Anchor = AnchorStyles.Bottom | AnchorStyles.Left ;
		    this.labelHeight.Location = new System.Drawing.Point(1, 157);
		    this.labelHeight.Name = "labelHeight";
		    this.labelHeight.Size = new System.Drawing.Size(74, 22);
		    this.labelHeight.Text = "Height:";
		    // 
		    // labelHeightUnit
		    // 
		    this.labelHeightUnit.Anchor = AnchorStyles.Bottom | AnchorStyles.Right ;
		    this.labelHeightUnit.Location = new System.Drawing.Point(137, 157);
		    this.labelHeightUnit.Name = "labelHeightUnit";
		    this.labelHeightUnit.Size = new System.Drawing.Size(39, 22);
			// 
		    // textBoxHeight
		    // 
		    this.textBoxHeight.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right ;
		    this.textBoxHeight.Location = new System.Drawing.Point(77, 157);
			this.textBoxHeight.MaxLength = 6;
		    this.textBoxHeight.Name = "textBoxHeight";
		    this.textBoxHeight.Size = new System.Drawing.Size(58, 22);
		    this.textBoxHeight.TabIndex = 3;
		    this.textBoxHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxHeight_KeyPress);
			//
		    // PersonsForm
		    //
		    this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.AutoScroll = true;
		    this.ClientSize = new System.Drawing.Size(176, 180);
		    this.Controls.Add(this.labelHeightUnit);
		    this.Controls.Add(this.textBoxHeight);
		    this.Controls.Add(this.labelHeight);
		    this.Controls.Add(this.textBoxId);
		    this.Controls.Add(this.labelId);
		    this.Controls.Add(this.textBoxName);
		    this.Controls.Add(this.labelName);
		    this.Controls.Add(this.labelSettings);
		    this.Controls.Add(this.listViewPersons);
		    this.Menu = this.mainMenuP;
		    this.Name = "PersonsForm";
		    this.Text = "Persons";
		    this.ResumeLayout(false);
		    }

	    /* Public Form Methods */
	    public PersonsForm(Persons inPersons, AppSettings inConfiguration)
		    {
		    persons = inPersons;
		    configuration = inConfiguration;
		    InitializeComponent();
		    // An index of -1 falls to the last branch of updateDisplay, selecting the first person
		    // when there is one.
		    updateDisplay(-1);
		    listViewPersons.Focus();
		    InputModeEditor.SetInputMode(textBoxId,InputMode.Numeric);
		    InputModeEditor.SetInputMode(textBoxHeight,InputMode.Numeric);
		    // The unit label is read once here and not refreshed while the form is open.
		    labelHeightUnit.Text = configuration.HeightUnit;
			// Attached only after the first updateDisplay, so filling the boxes from the initial
			// selection does not call these handlers.
			textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
			textBoxId.TextChanged += new System.EventHandler(this.textBoxId_TextChanged);
			textBoxHeight.TextChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
		    }
	    /* Private Form Methods */
	    private void updateDisplay(int index)
		    {
		    // The whole list is rebuilt on every call, which clears the current selection.
		    listViewPersons.BeginUpdate();
		    listViewPersons.Items.Clear();
		    for (int i = 0; i < persons.Count; i++)
			    {
			    listViewPersons.Items.Add(new ListViewItem(persons[i].Name));
			    }
		    // A width of -2 asks the list view to size the single column automatically after the
		    // items change.
		    columnHeader1.Width = -2;
		    // Picks the row to select. An in-range index selects that row. An index equal to
		    // Count, as when the last of three people (index 2) was deleted, selects the new last
		    // row (index 1). Anything else selects row 0, and an empty collection selects nothing.
		    if (index >= 0 && index <= persons.Count - 1)
			    {
			    listViewPersons.Items[index].Selected = true;
			    listViewPersons.Items[index].Focused = true;
			    }
		    else if (index > 0 && index == persons.Count)
			    {
			    listViewPersons.Items[index - 1].Selected = true;
			    listViewPersons.Items[index - 1].Focused = true;
			    }
		    else if (persons.Count > 0)
			    {
			    listViewPersons.Items[0].Selected = true;
			    listViewPersons.Items[0].Focused = true;
			    }
		    listViewPersons.EndUpdate();
		    // For example, three people give the title "Persons (3)".
		    this.Text = string.Format("Persons ({0})",persons.Count.ToString());
		    }

	    private void menuItemDone_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    DialogResult = DialogResult.OK;
		    }

	    private void menuItemCancel_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    DialogResult = DialogResult.Cancel;
		    }

	    private void listViewPersons_ItemActivate(object objSender, System.EventArgs eEventArgs)
		    {
		    textBoxName.Focus();
		    }

	    private void listViewPersons_SelectedIndexChanged(object objSender, System.EventArgs eEventArgs)
		    {
		    // This event also fires when the selection is cleared, for example by Items.Clear in
		    // updateDisplay, so an empty selection is ignored.
		    if (listViewPersons.SelectedIndices.Count < 1) {return;}
		    textBoxName.Text = persons[listViewPersons.SelectedIndices[0]].Name;
		    textBoxId.Text = persons[listViewPersons.SelectedIndices[0]].Id;
		    textBoxHeight.Text = persons[listViewPersons.SelectedIndices[0]].Height;
		    }

	    private void listViewPersons_KeyDown(object objSender, System.Windows.Forms.KeyEventArgs eEventArgs)
		    {
		    if (listViewPersons.SelectedIndices.Count < 1) {return;}
		    // Moving Up past the first item or Down past the last wraps focus into the edit boxes
		    // instead of stopping.
		    if (eEventArgs.KeyValue == (int)Keys.Up && listViewPersons.SelectedIndices[0] == 0)
			    {
			    // Up from the top row lands on the height box, the last of the edit boxes.
			    textBoxHeight.Focus();
			    }
		    if (eEventArgs.KeyValue == (int)Keys.Down && listViewPersons.SelectedIndices[0] == listViewPersons.Items.Count - 1)
			    {
			    textBoxName.Focus();
			    }
		    }

		private void textBoxName_TextChanged(object objSender, System.EventArgs eEventArgs)
		    {
		    if (listViewPersons.SelectedIndices.Count < 1) {return;}
		    // The comparison skips the write when the box was only refilled from the stored name.
		    // When it does write, it also updates the row text so the list stays in step with the
		    // collection.
		    if (persons[listViewPersons.SelectedIndices[0]].Name != textBoxName.Text)
			    {
			    persons[listViewPersons.SelectedIndices[0]].Name = textBoxName.Text;
			    listViewPersons.Items[listViewPersons.SelectedIndices[0]].SubItems[0].Text = textBoxName.Text;
			    }			
			}

		private void textBoxId_TextChanged(object objSender, System.EventArgs eEventArgs)
		    {
		    if (listViewPersons.SelectedIndices.Count < 1) {return;}
			// Id and height are not shown in the list, so they are written on every change,
			// including a refill from a new selection.
			persons[listViewPersons.SelectedIndices[0]].Id = textBoxId.Text;
		    }

		private void textBoxHeight_TextChanged(object objSender, System.EventArgs eEventArgs)
			{
		    if (listViewPersons.SelectedIndices.Count < 1) {return;}
			persons[listViewPersons.SelectedIndices[0]].Height = textBoxHeight.Text;
			}

	    private void menuItemAdd_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    // The new person is named "New" with empty Id and Height; the list is then rebuilt
		    // with its last row selected.
		    persons.AddPerson(new Person(
			    "New",
			    "",
			    ""			    
			    ));
		    updateDisplay(persons.Count - 1);
		    listViewPersons.EnsureVisible(listViewPersons.Items.Count - 1);
		    textBoxName.Focus();
		    // Selecting the text lets the first keystroke replace the placeholder name.
		    textBoxName.SelectAll();
		    }

	    private void menuItemDelete_Click(object objSender, System.EventArgs eEventArgs)
		    {
		    if (listViewPersons.SelectedIndices.Count < 1) {return;}
		    // SelectedIndices still reflects the old list here, because the list view is not
		    // rebuilt until updateDisplay runs. That old index feeds updateDisplay's choice of
		    // which row to select next.
		    persons.RemovePerson(listViewPersons.SelectedIndices[0]);
		    updateDisplay(listViewPersons.SelectedIndices[0]);
		    }

        private void textBoxId_KeyPress(object objSender, System.Windows.Forms.KeyPressEventArgs eEventArgs)
		    {
		    // Digits and backspace only, up to MaxLength 4.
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

        private void textBoxHeight_KeyPress(object objSender, System.Windows.Forms.KeyPressEventArgs eEventArgs)
		    {
		    // Digits and backspace only, up to MaxLength 6, so a decimal point cannot be typed.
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
