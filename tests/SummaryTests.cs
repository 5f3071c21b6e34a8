/*
 * Tests the summary window: the month list with each month's first and last weight, a month's
 * entries with BMI, details, edit, delete, CSV export, the update check and the Pro person menu.
 * Row and Rows read the list view, so the checks look at what the user sees. In each fact the
 * delegates follow the forms in the order they open, ending with Quit on the entry form.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using RenveRel.KeepWeightin;
using RenveRel.KeepWeightin.Stubs;
using Xunit;

namespace RenveRel.KeepWeightin.Tests
{
	/// <summary>
	/// Summary: months, entries, details, edit, delete, export, update check and the Pro person menu.
	/// </summary>
	public class SummaryTests
	{
		/// <summary>
		/// A new instance per xUnit fact makes this reset run before every test.
		/// </summary>
		public SummaryTests()
		{
			Ui.Reset();
		}

		/// <summary>
		/// Returns the row's first two columns: the label and the value text such as "80.0 - 79.0
		/// kg".
		/// </summary>
		private static string[] Row(Form summary, int row)
		{
			ListViewItem item = Ui.Find<ListView>(summary, "listViewSummary").Items[row];
			return new string[] {item.SubItems[0].Text, item.SubItems[1].Text};
		}

		private static int Rows(Form summary)
		{
			return Ui.Find<ListView>(summary, "listViewSummary").Items.Count;
		}

		[Fact]
		public void MonthListShowsFirstAndLastWeightOfEachMonth()
		{
			Ui.Settings("0", "");
			// February is written first and holds a single entry, so its first and last weights
			// are both 78.0.
			Ui.Month("202602", new string[] {"01", "0800", "0000", "78.0", ""});
			Ui.Month("202601", new string[] {"02", "0800", "0000", "80.0", ""}, new string[] {"28", "0800", "0000", "79.0", ""});
			string[][] rows = null;
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary)
				{
					rows = new string[][] {Row(summary, 0), Row(summary, 1)};
					Assert.Equal(2, Rows(summary));
					Ui.Click(summary, "Close");
				},
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			// January's first weight is 80.0 on the 2nd and its last is 79.0 on the 28th. January
			// is listed before February although it was written second.
			Assert.Equal(new string[] {"Jan 2026", "80.0 - 79.0 kg"}, rows[0]);
			Assert.Equal(new string[] {"Feb 2026", "78.0 - 78.0 kg"}, rows[1]);
		}

		[Fact]
		public void MonthListWithoutEntriesSaysNoDataFound()
		{
			Ui.Settings("0", "");
			// The only entry belongs to ID 0042, so the default person's list is empty. The window
			// then shows the no-data label and has no Menu at all.
			Ui.Month("202601", new string[] {"02", "0800", "0042", "80.0", ""});
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary)
				{
					Assert.Equal(0, Rows(summary));
					Assert.Equal("No Data Found!", Ui.Find<Label>(summary, "labelNoData").Text);
					Assert.Null(Ui.MenuItem(summary, "Menu"));
					Ui.Click(summary, "Close");
				},
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });
		}

		[Fact]
		public void OpenShowsEntriesWithBmiAndDetailsShowStatusAndComment()
		{
			Ui.Settings("0", "175");
			Ui.Month("202601", new string[] {"05", "0830", "0000", "70.0", "morning"});
			string[] row = null;
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary) { Ui.Click(summary, "Menu", "Open"); },
				delegate(Form summary)
				{
					// Open switches the same window to the month's entries, and "< Months"
					// switches it back, with the title changing each way.
					row = Row(summary, 0);
					Assert.Equal("Summary - Jan 2026", summary.Text);
					Ui.Click(summary, "Menu", "Details");
				},
				delegate(Form details) { Ui.Answer(details, DialogResult.OK); },
				delegate(Form summary) { Ui.Click(summary, "< Months"); },
				delegate(Form summary)
				{
					Assert.Equal("Summary", summary.Text);
					Ui.Click(summary, "Close");
				},
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			Assert.EndsWith("*", row[0]);
			// The height of 175 with weight 70.0 gives 70 / 1.75² ≈ 22.86, shown as 22.9, which
			// falls in the Normal category.
			Assert.Equal("70.0 kg, 22.9", row[1]);
			Assert.Contains("\nWeight: 70.0 kg\nBMI: 22.9 (Normal)\nComment: morning", Ui.Messages[0]);
		}

		[Fact]
		public void BmiInStandardUnitsUsesPoundsAndInches()
		{
			// Standard units: the height is 65 and the weight 150.
			Ui.Settings("1", "65");
			Ui.Month("202601", new string[] {"05", "0830", "0000", "150", ""});
			string[] row = null;
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary) { Ui.Click(summary, "Menu", "Open"); },
				delegate(Form summary)
				{
					row = Row(summary, 0);
					Ui.Click(summary, "Menu", "Details");
				},
				delegate(Form details) { Ui.Answer(details, DialogResult.OK); },
				delegate(Form summary) { summary.DialogResult = DialogResult.OK; },
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			// 150 at 65 gives 703 × 150 / 4225 ≈ 24.96, shown as 25 without decimals, and the
			// details report Overweight.
			Assert.Equal("150 lbs, 25", row[1]);
			Assert.Contains("BMI: 25 (Overweight)", Ui.Messages[0]);
		}

		[Fact]
		public void EditSaveReplacesTheEntryAndCancelKeepsIt()
		{
			Ui.Settings("0", "");
			Ui.Month("202601", new string[] {"05", "0830", "0000", "70.0", ""}, new string[] {"06", "0830", "0000", "71.0", "late"});
			string[] shown = null;
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary) { Ui.Click(summary, "Menu", "Open"); },
				delegate(Form summary)
				{
					// Row 1 is the 6th with 71.0 and the comment late. The edit form must show
					// both, and the comment survives when only the weight is saved.
					Ui.Select(summary, "listViewSummary", 1);
					Ui.Click(summary, "Menu", "Edit");
				},
				delegate(Form edit)
				{
					Assert.Equal("Edit", edit.Text);
					shown = new string[] {Ui.Find<TextBox>(edit, "textBoxWeight").Text, Ui.Find<TextBox>(edit, "textBoxComments").Text};
					Ui.Find<TextBox>(edit, "textBoxWeight").Text = "70.5";
					Ui.Click(edit, "Save");
				},
				delegate(Form summary)
				{
					Assert.Equal("70.5 kg", Row(summary, 1)[1]);
					Ui.Select(summary, "listViewSummary", 0);
					Ui.Click(summary, "Menu", "Edit");
				},
				delegate(Form edit)
				{
					Ui.Find<TextBox>(edit, "textBoxWeight").Text = "99";
					// Cancel leaves the 5th at 70.0 although 99 was typed.
					Ui.Click(edit, "Cancel");
				},
				delegate(Form summary) { summary.DialogResult = DialogResult.OK; },
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			Assert.Equal(new string[] {"71.0", "late"}, shown);
			Assert.Equal(new string[] {"05 0830 0000 70.0", "06 0830 0000 70.5 late"}, Ui.Entries("202601"));
		}

		[Fact]
		public void DeleteAsksAndRemovesOnlyOnYes()
		{
			Ui.Settings("0", "");
			Ui.Month("202601", new string[] {"05", "0830", "0000", "70.0", ""}, new string[] {"06", "0830", "0000", "71.0", ""});
			// No row is picked before Delete, and the 05th, the first row, is the entry removed
			// once the answer is Yes.
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary) { Ui.Click(summary, "Menu", "Open"); },
				delegate(Form summary) { Ui.Click(summary, "Menu", "Delete"); },
				delegate(Form question) { Ui.Answer(question, DialogResult.No); },
				delegate(Form summary)
				{
					Assert.Equal(2, Rows(summary));
					Ui.Click(summary, "Menu", "Delete");
				},
				delegate(Form question) { Ui.Answer(question, DialogResult.Yes); },
				delegate(Form summary)
				{
					Assert.Equal(1, Rows(summary));
					summary.DialogResult = DialogResult.OK;
				},
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			Assert.StartsWith("Delete the measurement taken on ", Ui.Messages[0]);
			Assert.Equal(new string[] {"06 0830 0000 71.0"}, Ui.Entries("202601"));
		}

		[Fact]
		public void ExportWritesTheMonthAsQuotedSemicolonSeparatedValues()
		{
			Ui.Settings("0", "175");
			// The comment holds double quotes to exercise escaping in the export.
			Ui.Month("202601", new string[] {"05", "0830", "0000", "70.0", "said \"hi\""}, new string[] {"06", "0900", "0000", "71.0", ""});
			Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
				delegate(Form summary) { Ui.Click(summary, "Menu", "Export"); },
				delegate(Form question) { Ui.Answer(question, DialogResult.OK); },
				delegate(Form done) { Ui.Answer(done, DialogResult.OK); },
				delegate(Form summary) { Ui.Click(summary, "Close"); },
				delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });

			string csv = Path.Combine(Ui.Folder, "Export", "202601.csv");
			Assert.Equal("Export successfully completed and stored at " + csv, Ui.Messages[1]);
			DateTime first = new DateTime(2026, 1, 5, 8, 30, 0), second = new DateTime(2026, 1, 6, 9, 0, 0);
			// Every field is quoted and separated by semicolons, and inner quotes are doubled.
			// Dates and times follow the current culture's short formats. BMI for 71.0 at 175 is
			// 71 / 3.0625 ≈ 23.18, written as 23.2.
			Assert.Equal(new string[]
			{
				"Date;Time;Weight (kg);BMI;Comment",
				"\"" + first.ToShortDateString() + "\";\"" + first.ToShortTimeString() + "\";\"70.0\";\"22.9\";\"said \"\"hi\"\"\"",
				"\"" + second.ToShortDateString() + "\";\"" + second.ToShortTimeString() + "\";\"71.0\";\"23.2\";\"\""
			}, File.ReadAllLines(csv));
		}

		[Fact]
		public void UpdateCheckOffersANewerVersionOnly()
		{
			// The third value turns the automatic update check on, so opening the summary triggers
			// it.
			Ui.Settings("0", "", "1");
			Ui.Month("202601", new string[] {"05", "0830", "0000", "70.0", ""});
			foreach (string latest in new string[] {"2.1", "2.0"})
			{
				// Binding to port 0 lets the system pick a free port, which is read and released
				// for the update server.
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				int port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				UpdateServer server = new UpdateServer(port, "Keep Weightin'", latest);
				server.Start();
				// As the README's start command does: the program's requests go through http_proxy.
				Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
				// The default proxy is rebuilt after the variable changes. The finally block
				// rebuilds it again once the variable is cleared, so later requests are not sent
				// to a stopped server.
				WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
				try
				{
					if (latest == "2.1")
					{
						Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
							delegate(Form offer) { Ui.Answer(offer, DialogResult.No); },
							delegate(Form summary) { Ui.Click(summary, "Close"); },
							delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });
					}
					else
					{
						Ui.Start(delegate(Form entry) { Ui.Click(entry, "Menu", "Summary"); },
							delegate(Form summary) { Ui.Click(summary, "Close"); },
							delegate(Form entry) { Ui.Click(entry, "Menu", "Quit"); });
					}
				}
				finally
				{
					server.Stop();
					Environment.SetEnvironmentVariable("http_proxy", null);
					WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
				}
			}

			// Over both rounds only one message appears: 2.1 is newer than 2.0 and is offered,
			// while an equal 2.0 shows nothing.
			Assert.Equal(new string[] {"There is a new version of Keep Weightin' available. Do you want to visit its homepage?"}, Ui.Messages.ToArray());
		}

		[Fact]
		public void ProSummaryShowsTheChosenPersonsMonthsAndExportsUnderTheName()
		{
			AppSettings settings = Ui.DefaultAndAnna();
			// Anna's February entry uses her ID 0001, so it must show only under her name.
			Ui.Month("202602", new string[] {"01", "0900", "0001", "61.0", ""});
			string[][] rows = null;
			// The entry form is built only to pass its folders and product data to the summary.
			// The using block disposes it afterwards.
			using (MainForm entry = new MainForm(false, false, null, null))
			{
				Ui.Run(delegate { new SummaryForm(new Persons(settings), settings, true, entry.Folders, entry.ProductData).ShowDialog(); },
					delegate(Form summary)
					{
						// Default has only January at 80.0, so Anna's February entry is kept out
						// of his list.
						Assert.Equal(new string[] {"Jan 2026", "80.0 - 80.0 kg"}, Row(summary, 0));
						Assert.Equal(1, Rows(summary));
						// Choosing Anna reloads the months from her entries: January at 60.0 and
						// February at 61.0.
						Ui.Click(summary, "Menu", "Person", "Anna");
					},
					delegate(Form summary)
					{
						rows = new string[][] {Row(summary, 0), Row(summary, 1)};
						Ui.Click(summary, "Menu", "Open");
					},
					delegate(Form summary)
					{
						Assert.Equal("60.0 kg, 20.8", Row(summary, 0)[1]);
						Ui.Click(summary, "< Months");
					},
					delegate(Form summary) { Ui.Click(summary, "Menu", "Export"); },
					delegate(Form question) { Ui.Answer(question, DialogResult.OK); },
					delegate(Form done) { Ui.Answer(done, DialogResult.OK); },
					delegate(Form summary) { Ui.Click(summary, "Close"); });
			}

			Assert.Equal(new string[] {"Jan 2026", "60.0 - 60.0 kg"}, rows[0]);
			Assert.Equal(new string[] {"Feb 2026", "61.0 - 61.0 kg"}, rows[1]);
			// Under a chosen person the export file name is the month key, an underscore and the
			// person's name.
			Assert.True(File.Exists(Path.Combine(Ui.Folder, "Export", "202601_Anna.csv")));
		}
	}
}
