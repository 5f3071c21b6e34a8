/*
 * Exercises the free edition's entry form end to end: first start, storing a weight, the weight
 * box's key filter, conversion of old data, quitting, help pages, registration, About and Options.
 * Each fact prepares settings and month data, then passes one delegate per form it expects to
 * meet, in the order the forms appear. Values read inside a delegate are kept in locals and
 * asserted once the run is over. Month entries are five fields: day, time as hhmm, a four-digit
 * person ID, weight and comment.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RenveRel.KeepWeightin;
using Xunit;

namespace RenveRel.KeepWeightin.Tests
{
	/// <summary>
	/// The entry form: start, store, conversion, help, registration, about, options and quit.
	/// </summary>
	public class EntryFormTests
	{
		/// <summary>
		/// xUnit makes a new instance for every fact, so this reset runs before each test and no
		/// test sees another's files or messages.
		/// </summary>
		public EntryFormTests()
		{
			Ui.Reset();
		}

		/// <summary>
		/// No settings are prepared here, so this start must create the default settings itself.
		/// </summary>
		[Fact]
		public void StartCreatesDefaultSettingsAndShowsTheLatestMonthsLastWeight()
		{
			// Written in an order unlike the months', so the listing's order is not theirs.
			foreach (int month in new int[] {7, 2, 11, 5, 12, 1, 9, 3, 10, 6, 4, 8})
			{
				// Month 12 gives 82.0 on day 03 and 82.5 on day 20, so 82.5 is the latest weight
				// of the latest month. The "00" format pads 1 to 01, giving keys such as 202501.
				Ui.Month("2025" + month.ToString("00"), new string[] {"03", "0800", "0000", (70 + month) + ".0", ""},
					new string[] {"20", "0700", "0000", (70 + month) + ".5", ""});
			}
			// Captured inside the delegate and asserted only after the form has closed.
			string weight = null;
			Ui.Start(delegate(Form entry)
			{
				weight = Ui.Find<TextBox>(entry, "textBoxWeight").Text;
				Assert.Equal("Keep Weightin'", entry.Text);
				// In the unregistered edition the entry form has no Persons item at all, not
				// merely a disabled one.
				Assert.Null(Ui.MenuItem(entry, "Menu", "Persons"));
				Assert.True(Ui.MenuItem(entry, "Menu", "Summary").Enabled);
				Ui.Click(entry, "Menu", "Quit");
			});

			Assert.Equal("82.5", weight);
			AppSettings settings = new AppSettings();
			// The expected unit follows the machine's region, 0 when metric and 1 otherwise, so
			// the test passes on either kind of machine.
			Assert.Equal(System.Globalization.RegionInfo.CurrentRegion.IsMetric ? "0" : "1", settings.UnitSystem);
			Assert.Equal("", settings.Height);
			Assert.Equal("1", settings.AutoCheck);
		}

		[Fact]
		public void StoreKeepsEntriesSortedAndNeedsAWeight()
		{
			// Metric units and no height; the first value is the unit system and the second the
			// height, as the options test reads them back.
			Ui.Settings("0", "");
			Ui.Month("202603", new string[] {"10", "0800", "0000", "79.0", ""}, new string[] {"20", "0700", "0000", "78.5", ""});
			// The first delegate tries to store with an empty weight; the second expects the same
			// entry form still open and stores again with a weight.
			Ui.Start(delegate(Form entry)
			{
				Ui.Find<DateTimePicker>(entry, "dtpDate").Value = new DateTime(2026, 3, 15);
				Ui.Find<DateTimePicker>(entry, "dtpTime").Value = new DateTime(2026, 3, 15, 7, 30, 0);
				Ui.Find<TextBox>(entry, "textBoxWeight").Text = "";
				Ui.Find<TextBox>(entry, "textBoxComments").Text = "after a run";
				Ui.Click(entry, "Store!");
			}, delegate(Form entry)
			{
				// An empty weight keeps the form open.
				Assert.Equal("Keep Weightin'", entry.Text);
				Ui.Find<TextBox>(entry, "textBoxWeight").Text = "80.5";
				Ui.Click(entry, "Store!");
			});

			// The 15th lands between the 10th and the 20th, 07:30 becomes 0730, and the comment
			// follows the weight after a space. Entries with an empty comment end at the weight.
			Assert.Equal(new string[] {"10 0800 0000 79.0", "15 0730 0000 80.5 after a run", "20 0700 0000 78.5"}, Ui.Entries("202603"));
		}

		[Fact]
		public void WeightBoxTakesDigitsAndOneDecimalSeparator()
		{
			// The form is built directly rather than through a start, since only the key filter of
			// its weight box is under test.
			using (MainForm entry = new MainForm(false, false, null, null))
			{
				TextBox box = Ui.Find<TextBox>(entry, "textBoxWeight");
				box.Text = "80";
				Func<char, bool> refused = delegate(char key)
				{
					KeyPressEventArgs e = new KeyPressEventArgs(key);
					Ui.Raise(box, "OnKeyPress", e);
					// Handled set to true means the box refused the key.
					return e.Handled;
				};
				Assert.False(refused('7'));
				// Backspace must pass so the user can still erase digits.
				Assert.False(refused('\b'));
				Assert.True(refused('a'));
				Assert.True(refused('-'));
				Assert.False(refused('.'));
				box.Text = "80.";
				// Once the text holds a separator, a second one is refused.
				Assert.True(refused('.'));
			}
		}

		[Fact]
		public void StartConvertsOldDataAndMovesItToBackup()
		{
			Ui.Settings("0", "");
			// The old format is date|time|weight|comment with a comma as decimal separator. After
			// conversion the 3rd becomes "03 0730 0000 80.5 first" and the 1st becomes "01 0800
			// 0000 81". They are sorted by day although the 3rd was written first, and 81 gains no
			// decimals.
			File.WriteAllLines(Path.Combine(Ui.Folder, "weightdb.txt"), new string[] {"2025-11-03|07-30|80,5|first", "2025-11-01|08-00|81|"});
			// The forms met are the conversion question, then the completion message, then the
			// entry form.
			Ui.Start(delegate(Form question) { Ui.Answer(question, DialogResult.OK); },
				delegate(Form done) { Ui.Answer(done, DialogResult.OK); },
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			Assert.StartsWith("Keep Weightin' detected data", Ui.Messages[0]);
			Assert.StartsWith("All data were successfully converted!", Ui.Messages[1]);
			Assert.Equal(new string[] {"01 0800 0000 81", "03 0730 0000 80.5 first"}, Ui.Entries("202511"));
			Assert.False(File.Exists(Path.Combine(Ui.Folder, "weightdb.txt")));
			// The old file is moved into the Backup folder, not deleted.
			Assert.True(File.Exists(Path.Combine(Ui.Folder, "Backup", "weightdb.txt")));
		}

		[Fact]
		public void QuitClosesWithoutStoring()
		{
			Ui.Settings("0", "");
			Ui.Start(delegate(Form entry)
			{
				Ui.Find<TextBox>(entry, "textBoxWeight").Text = "70";
				Ui.Click(entry, "Menu", "Quit");
			});

			// No Data folder is created, so Quit stored nothing even though a weight was typed.
			Assert.False(Directory.Exists(Path.Combine(Ui.Folder, "Data")));
		}

		[Fact]
		public void HelpPagesShipBesideTheProgramAndAMissingOneIsReported()
		{
			Ui.Settings("0", "");
			string help = Path.Combine(Ui.Folder, "Help.html");
			// The license and Pro pages must ship beside the program as well as the help page.
			Assert.True(File.Exists(Path.Combine(Ui.Folder, "License.html")));
			Assert.True(File.Exists(Path.Combine(Ui.Folder, "Pro.html")));
			File.Move(help, help + ".away");
			try
			{
				Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Help", "Contents"); },
					delegate(Form missing) { Ui.Answer(missing, DialogResult.OK); },
					delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });
			}
			finally
			{
				// Restored in finally so that later tests find Help.html even if this one fails.
				File.Move(help + ".away", help);
			}

			Assert.Equal(new string[] {"The file 'Help.html' cannot be found in the application directory."}, Ui.Messages.ToArray());
		}

		[Fact]
		public void RegisterShowsTheInstallIdAndRefusesWrongAndEmptyKeys()
		{
			Ui.Settings("0", "");
			string installId = null;
			// The sequence is a wrong key, its refusal, an empty key, its refusal, then Cancel.
			// Each refusal returns to the same Register form.
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Help", "Register!"); },
				delegate(Form register)
				{
					installId = Ui.Find<LinkLabel>(register, "linkLabelInstallId").Text;
					Ui.Find<TextBox>(register, "textBoxKey").Text = "abc123";
					Ui.Click(register, "Done");
				},
				delegate(Form refused) { Ui.Answer(refused, DialogResult.OK); },
				delegate(Form register)
				{
					Assert.Equal("Register", register.Text);
					Ui.Find<TextBox>(register, "textBoxKey").Text = "";
					Ui.Click(register, "Done");
				},
				delegate(Form refused) { Ui.Answer(refused, DialogResult.OK); },
				delegate(Form register) { Ui.Click(register, "Cancel"); },
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			// The install ID is exactly ten uppercase hexadecimal characters.
			Assert.Matches("^[0-9A-F]{10}$", installId);
			Assert.Equal(new string[] {"Please enter the right registration key.", "Please enter the right registration key."}, Ui.Messages.ToArray());
			// Neither refused key nor Cancel leaves a pro.key file behind.
			Assert.False(File.Exists(Path.Combine(Ui.Folder, "pro.key")));
		}

		[Fact]
		public void AboutShowsNameVersionEditionAndInstallId()
		{
			Ui.Settings("0", "");
			string[] labels = null;
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Help", "About"); },
				delegate(Form about)
				{
					labels = new string[] {Ui.Find<Label>(about, "labelProduct").Text, Ui.Find<Label>(about, "labelVersion").Text,
						Ui.Find<Label>(about, "labelInstallId").Text};
					Ui.Click(about, "Done");
				},
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			// No key exists, so the free edition's name carries no Pro suffix.
			Assert.Equal("Keep Weightin'", labels[0]);
			Assert.Equal("Version 2.0", labels[1]);
			// The expected ID comes from a separate LicenseManager given the same name and
			// version. The test holds only while GetPrivateKey returns the same value for equal
			// product data.
			Assert.Equal("Install ID: " + new LicenseManager(new string[] {"Keep Weightin'", "2.0"}).GetPrivateKey(), labels[2]);
		}

		[Fact]
		public void OptionsDoneSavesAndCancelKeepsTheSettings()
		{
			Ui.Settings("0", "175");
			string unit = null;
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Options"); },
				delegate(Form options)
				{
					Assert.Equal(0, Ui.Find<ComboBox>(options, "comboBoxMeasurements").SelectedIndex);
					Assert.Equal("175", Ui.Find<TextBox>(options, "textBoxHeight").Text);
					Assert.False(Ui.Find<CheckBox>(options, "checkBoxUpdates").Checked);
					Ui.Find<ComboBox>(options, "comboBoxMeasurements").SelectedIndex = 1;
					Ui.Find<TextBox>(options, "textBoxHeight").Text = "69";
					// The box starts unchecked with these settings, so one click checks it, and
					// Done saves auto check as "1".
					Ui.Raise(Ui.Find<CheckBox>(options, "checkBoxUpdates"), "OnClick", EventArgs.Empty);
					Ui.Click(options, "Done");
				},
				delegate(Form entry)
				{
					// The entry form shows lbs right after Done, so the new unit applies without a
					// restart.
					unit = Ui.Find<Label>(entry, "labelUnit").Text;
					Ui.Click(entry, "Menu", "Options");
				},
				delegate(Form options)
				{
					Ui.Find<ComboBox>(options, "comboBoxMeasurements").SelectedIndex = 0;
					Ui.Find<TextBox>(options, "textBoxHeight").Text = "180";
					// Cancel discards both changes: the unit stays lbs and the saved height stays
					// 69.
					Ui.Click(options, "Cancel");
				},
				delegate(Form entry)
				{
					Assert.Equal("lbs", Ui.Find<Label>(entry, "labelUnit").Text);
					Ui.Click(entry, "Menu", "Quit");
				});

			Assert.Equal("lbs", unit);
			AppSettings settings = new AppSettings();
			Assert.Equal(new string[] {"1", "69", "1"}, new string[] {settings.UnitSystem, settings.Height, settings.AutoCheck});
		}

		[Fact]
		public void OptionsInTheRegisteredEditionHaveNoHeightRow()
		{
			// With true as the second argument, the form leaves out the height box and its label
			// but keeps the update check box.
			using (OptionsForm options = new OptionsForm(Ui.Settings("0", "175"), true))
			{
				Assert.Null(Ui.Find<TextBox>(options, "textBoxHeight"));
				Assert.Null(Ui.Find<Label>(options, "labelHeight"));
				Assert.NotNull(Ui.Find<CheckBox>(options, "checkBoxUpdates"));
			}
		}
	}
}
