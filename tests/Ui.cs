using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RenveRel.KeepWeightin;
using Xunit;

namespace RenveRel.KeepWeightin.Tests
{
	/// <summary>
	/// Drives the program's forms as a person would: menu items by text, controls by name, and
	/// message boxes answered from a Windows Forms timer.
	/// </summary>
	internal static class Ui
	{
		/// <summary>
		/// The program keeps its files beside its executable.
		/// </summary>
		public static readonly string Folder = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);

		/// <summary>
		/// Texts of the message boxes answered since the last Reset.
		/// </summary>
		public static readonly List<string> Messages = new List<string>();

		/// <summary>
		/// Removes what the program keeps beside its executable, as before a first start.
		/// </summary>
		public static void Reset()
		{
			Messages.Clear();
			foreach (string folder in new string[] {"Data", "Export", "Backup"})
			{
				if (Directory.Exists(Path.Combine(Folder, folder))) Directory.Delete(Path.Combine(Folder, folder), true);
			}
			foreach (string file in new string[] {"KeepWeightin.config", "Persons.xml", "pro.key", "weightdb.txt"})
			{
				File.Delete(Path.Combine(Folder, file));
			}
		}

		/// <summary>
		/// Saves settings as the Options screen does; auto-check is off unless asked for.
		/// </summary>
		public static AppSettings Settings(string unitSystem, string height, string autoCheck = "0")
		{
			AppSettings settings = new AppSettings();
			settings.UnitSystem = unitSystem;
			settings.Height = height;
			settings.AutoCheck = autoCheck;
			settings.LastCheck = "";
			settings.Save();
			return settings;
		}

		/// <summary>
		/// Pro data: the persons Default (0000) and Anna (0001, 170 cm), and January 2026 with one
		/// entry for each.
		/// </summary>
		public static AppSettings DefaultAndAnna()
		{
			AppSettings settings = Settings("0", "");
			Persons persons = new Persons(settings);
			persons.AddPerson(new Person("Anna", "0001", "170"));
			persons.SavePersons();
			Month("202601", new string[] {"05", "0830", "0000", "80.0", ""}, new string[] {"05", "0900", "0001", "60.0", ""});
			return settings;
		}

		/// <summary>
		/// Writes a month file, Data/yyyyMM.kwg, in the program's format. Each entry is
		/// day, HHmm time, person ID, weight and comment.
		/// </summary>
		public static void Month(string month, params string[][] entries)
		{
			Directory.CreateDirectory(Path.Combine(Folder, "Data"));
			string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><kwg month=\"" + month + "\">";
			foreach (string[] e in entries)
			{
				xml += String.Format("<it dt=\"{0}\" tm=\"{1}\" ps=\"{2}\" wg=\"{3}\" cm=\"{4}\" />", e[0], e[1], e[2], e[3],
					System.Security.SecurityElement.Escape(e[4]));
			}
			File.WriteAllText(Path.Combine(Folder, "Data", month + ".kwg"), xml + "</kwg>");
		}

		/// <summary>
		/// The entry lines of a month file, as the program wrote them.
		/// </summary>
		public static string[] Entries(string month)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(Path.Combine(Folder, "Data", month + ".kwg"));
			List<string> lines = new List<string>();
			foreach (System.Xml.XmlNode it in doc.SelectNodes("kwg/it"))
			{
				lines.Add(String.Format("{0} {1} {2} {3} {4}", it.Attributes["dt"].Value, it.Attributes["tm"].Value,
					it.Attributes["ps"].Value, it.Attributes["wg"].Value, it.Attributes["cm"].Value).Trim());
			}
			return lines.ToArray();
		}

		/// <summary>
		/// Calls open, which shows a form and returns when it closes. Meanwhile each step acts, one
		/// per timer tick, on the newest visible form. After a failing or stuck step every form is
		/// closed.
		/// </summary>
		public static void Run(Action open, params Action<Form>[] steps)
		{
			int next = 0;
			Exception failure = null;
			DateTime deadline = DateTime.Now.AddSeconds(30);
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form top = null;
				foreach (Form form in OpenForms())
				{
					if (form.Visible) top = form;
				}
				if (top == null) return;
				if (failure == null && DateTime.Now > deadline) failure = new TimeoutException("Stuck after step " + next + " on " + top.Text);
				if (failure != null)
				{
					top.DialogResult = DialogResult.Cancel;
					top.Close();
					return;
				}
				if (next >= steps.Length) return;
				// A tick does not fire while another runs, so the step runs after this tick: a
				// modal form that it opens then still gets the next steps.
				Action<Form> step = steps[next++];
				top.BeginInvoke((MethodInvoker)delegate
				{
					try
					{
						step(top);
					}
					catch (Exception e)
					{
						failure = e;
					}
				});
			};
			timer.Start();
			try
			{
				open();
			}
			finally
			{
				timer.Stop();
				timer.Dispose();
			}
			if (failure != null) throw new Exception("Step " + next + " failed", failure);
			Assert.Equal(steps.Length, next);
		}

		/// <summary>
		/// Starts the program as Program.Main does, and runs the steps on its forms.
		/// </summary>
		public static void Start(params Action<Form>[] steps)
		{
			Run(delegate { Application.Run(new MainForm(false, false, null, null)); }, steps);
		}

		private static Form[] OpenForms()
		{
			List<Form> forms = new List<Form>();
			foreach (Form form in Application.OpenForms) forms.Add(form);
			return forms.ToArray();
		}

		/// <summary>
		/// Clicks a menu item, found by the texts of its path, such as "Menu", "Summary".
		/// </summary>
		public static void Click(Form form, params string[] path)
		{
			MenuItem item = MenuItem(form, path);
			Assert.True(item != null, "No menu item " + String.Join(" > ", path) + " on " + form.Text);
			item.PerformClick();
		}

		/// <summary>
		/// A menu item by the texts of its path; null when it is not there.
		/// </summary>
		public static MenuItem MenuItem(Form form, params string[] path)
		{
			Menu menu = form.Menu;
			foreach (string text in path)
			{
				MenuItem found = null;
				foreach (MenuItem item in menu.MenuItems)
				{
					if (item.Text == text) found = item;
				}
				if (found == null) return null;
				menu = found;
			}
			return (MenuItem)menu;
		}

		/// <summary>
		/// A control of the form, by name; null when the form does not hold it.
		/// </summary>
		public static T Find<T>(Form form, string name) where T : Control
		{
			Control[] found = form.Controls.Find(name, true);
			return found.Length > 0 ? (T)found[0] : null;
		}

		/// <summary>
		/// Selects one row of a list view (a ListView is multi-select by default).
		/// </summary>
		public static void Select(Form form, string listName, int row)
		{
			ListView list = Find<ListView>(form, listName);
			foreach (ListViewItem item in list.Items) item.Selected = false;
			list.Items[row].Selected = true;
		}

		/// <summary>
		/// Answers a message box, noting its text.
		/// </summary>
		public static void Answer(Form messageBox, DialogResult answer)
		{
			FieldInfo text = messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(text != null, "Not a message box: " + messageBox.Text);
			Messages.Add((string)text.GetValue(messageBox));
			messageBox.DialogResult = answer;
		}

		/// <summary>
		/// Raises a control's protected event method, such as OnClick or OnKeyPress.
		/// </summary>
		public static void Raise(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] {e.GetType()}, null)
				.Invoke(control, new object[] {e});
		}
	}
}
