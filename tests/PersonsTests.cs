/*
 * Tests the Pro edition's persons support: the persons dialog that adds, renames and deletes
 * people, and the entry form's person picker. The persons list is built from the settings and
 * saved separately once the dialog returns OK. Each entry then carries the picked person's
 * four-digit ID.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using RenveRel.KeepWeightin;
using Xunit;

namespace RenveRel.KeepWeightin.Tests
{
	/// <summary>
	/// Pro: the persons list and the entry form's person picker.
	/// </summary>
	public class PersonsTests
	{
		/// <summary>
		/// xUnit makes a new instance per fact, so every test starts from a reset state.
		/// </summary>
		public PersonsTests()
		{
			Ui.Reset();
		}

		[Fact]
		public void PersonsAddRenameDeleteAndDoneSavesThem()
		{
			// With a height of 175, a fresh persons list holds one person, Default with ID 0000
			// and height 175, as the first form check shows.
			AppSettings settings = Ui.Settings("0", "175");
			Persons persons = new Persons(settings);
			string generatedId = null;
			DialogResult result = DialogResult.None;
			// The first delegate opens the dialog and records its result. The others act on the
			// dialog in the order its states are expected.
			Ui.Run(delegate
			{
				PersonsForm form = new PersonsForm(persons, settings);
				form.ShowDialog();
				result = form.DialogResult;
			},
				delegate(Form form)
				{
					Assert.Equal("Persons (1)", form.Text);
					Assert.Equal(new string[] {"Default", "0000", "175"}, new string[] {Ui.Find<TextBox>(form, "textBoxName").Text,
						Ui.Find<TextBox>(form, "textBoxId").Text, Ui.Find<TextBox>(form, "textBoxHeight").Text});
					Ui.Find<TextBox>(form, "textBoxName").Text = "Bob";
					// The rename to Bob applies to the first person before Add moves the
					// selection, as the saved list later shows.
					Ui.Click(form, "Menu", "Add");
				},
				delegate(Form form)
				{
					// A new person is named New and gets a generated four-digit ID.
					Assert.Equal("New", Ui.Find<TextBox>(form, "textBoxName").Text);
					generatedId = Ui.Find<TextBox>(form, "textBoxId").Text;
					// Deleting the new person before adding another leaves two people, as the
					// Persons (2) title confirms.
					Ui.Click(form, "Menu", "Delete");
				},
				delegate(Form form)
				{
					Ui.Click(form, "Menu", "Add");
				},
				delegate(Form form)
				{
					Ui.Find<TextBox>(form, "textBoxName").Text = "Anna";
					Ui.Find<TextBox>(form, "textBoxId").Text = "0042";
					Ui.Find<TextBox>(form, "textBoxHeight").Text = "170";
					Assert.Equal("Persons (2)", form.Text);
					Ui.Click(form, "Done");
				});
			// As MainForm does when the dialog returns OK.
			if (result == DialogResult.OK) persons.SavePersons();

			Assert.Matches("^[0-9]{4}$", generatedId);
			Persons saved = new Persons(settings);
			Assert.Equal(2, saved.Count);
			// People keep the order they were added in: Bob first, then Anna with the ID and
			// height typed for her.
			Assert.Equal(new string[] {"Bob", "0000", "175", "Anna", "0042", "170"},
				new string[] {saved[0].Name, saved[0].Id, saved[0].Height, saved[1].Name, saved[1].Id, saved[1].Height});
		}

		[Fact]
		public void ProEntryFormPicksAPersonShowsTheirLastWeightAndStoresTheirId()
		{
			// No key is made: the entry form starts free, and the test begins behind the check
			// by taking the registered path that CheckRegistration would have opened.
			Ui.DefaultAndAnna();
			string[] picked = null;
			Ui.Run(delegate
			{
				MainForm entry = new MainForm(false, false, null, null);
				entry.IsRegistered = true;
				// RefreshPersons is private, so it is called by reflection after IsRegistered is
				// set, letting the picker reflect the registered state before the run starts.
				typeof(MainForm).GetMethod("RefreshPersons", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(entry, null);
				Application.Run(entry);
			},
				delegate(Form entry)
				{
					// The picker is a private field read by reflection, not looked up by name like
					// the other controls.
					ComboBox picker = (ComboBox)typeof(MainForm).GetField("comboBoxPerson", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entry);
					string first = Ui.Find<TextBox>(entry, "textBoxWeight").Text;
					// Picking index 1 switches the weight box from Default's last weight, 80.0, to
					// Anna's, 60.0.
					picker.SelectedIndex = 1;
					picked = new string[] {(string)picker.Items[0], (string)picker.Items[1], first, Ui.Find<TextBox>(entry, "textBoxWeight").Text};
					Ui.Find<DateTimePicker>(entry, "dtpDate").Value = new DateTime(2026, 1, 6);
					Ui.Find<DateTimePicker>(entry, "dtpTime").Value = new DateTime(2026, 1, 6, 7, 0, 0);
					Ui.Find<TextBox>(entry, "textBoxWeight").Text = "59.5";
					Ui.Click(entry, "Store!");
				});

			Assert.Equal(new string[] {"Default", "Anna", "80.0", "60.0"}, picked);
			// The stored line carries Anna's ID 0001 instead of 0000, showing that the picked
			// person reached the store.
			Assert.Equal("06 0700 0001 59.5", Ui.Entries("202601")[2]);
		}
	}
}
