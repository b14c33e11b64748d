using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxSHDocVw;
using Microsoft.Win32;
using Torritix.Joplin.DB;
using Torritix.Joplin.Main;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Joplin.Tests
{
	/// <summary>
	/// Starts the utility as Main() does, on a fresh copy of the built working folder that a registry
	/// of the tests' own points at, and acts on its pages and dialogs as a user would.
	/// </summary>
	public class Driver : IDisposable
	{
		public readonly string WorkingDir;
		public readonly main Form;
		/// <summary>Captions of the modal dialogs in the order they were answered.</summary>
		public readonly List<string> Dialogs = new List<string>();
		/// <summary>The file name that the last file dialog proposed.</summary>
		public string Proposed;
		private readonly Queue<Action<Form>> m_Steps = new Queue<Action<Form>>();
		private readonly Timer m_Timer = new Timer();
		private Form m_Answered;

		static Driver()
		{
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
			// Mono's file dialogs open on the Desktop when the initial folder does not exist
			// (test.sh points HOME at a folder of the tests' own).
			Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
		}

		public Driver()
		{
			WorkingDir = NewFolder() + "/";
			string built = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../src/Torritix/Joplin/bin/Debug/net48"));
			foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
			{
				string target = WorkingDir + file.Substring(built.Length + 1);
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			Directory.CreateDirectory(WorkingDir + "client/packages");
			SetRegistry(WorkingDir, "1");
			m_Timer.Interval = 100;
			m_Timer.Tick += Answer;
			m_Timer.Start();
			Form = new main();
			Form.Show();
			Application.DoEvents();
		}

		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "joplin-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static RegistryKey SetRegistry(string workingDir, string fileCounter)
		{
			Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TORRITIX\DCCU\").SetValue("CurrentVersion", "1.0");
			RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\TORRITIX\DCCU\1.0\");
			key.SetValue("WorkingDirectory", workingDir);
			key.SetValue("FileCounter", fileCounter);
			return key;
		}

		public static string FileCounter
		{
			get { return (string)Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORRITIX\DCCU\1.0\").GetValue("FileCounter"); }
		}

		public static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public Database DB
		{
			get { return (Database)Field(Form, "m_DB"); }
		}

		public AxWebBrowser Browser
		{
			get { return Form.Controls.OfType<AxWebBrowser>().Single(); }
		}

		/// <summary>The page in the frame "index" (get.htm, set.htm or actions.htm).</summary>
		public mshtml.IHTMLDocument2 Page
		{
			get
			{
				object name = "index";
				return ((mshtml.IHTMLWindow2)((mshtml.IHTMLDocument2)Browser.Document).frames.item(ref name)).document;
			}
		}

		/// <summary>The document in that page's frame "content_frame".</summary>
		public mshtml.IHTMLDocument3 Content
		{
			get
			{
				object name = "content_frame";
				return (mshtml.IHTMLDocument3)((mshtml.IHTMLWindow2)Page.frames.item(ref name)).document;
			}
		}

		public T Named<T>(string name)
		{
			return (T)Content.getElementsByName(name).item(name, 0);
		}

		public string Text(string id)
		{
			return Content.getElementById(id).innerText;
		}

		public void Tick(string name)
		{
			Named<mshtml.IHTMLInputElement>(name).@checked = true;
		}

		/// <summary>Follows a link of the pages, such as "set.htm?from=get", into the frame "index".</summary>
		public void Click(string href, params Action<Form>[] dialogs)
		{
			Expect(dialogs);
			object none = null;
			object target = "index";
			Browser.Navigate(WorkingDir + "ui/" + href, ref none, ref target, ref none, ref none);
		}

		/// <summary>The steps that answer the next modal dialogs, one a dialog.</summary>
		public void Expect(params Action<Form>[] dialogs)
		{
			foreach (Action<Form> step in dialogs)
			{
				m_Steps.Enqueue(step);
			}
		}

		/// <summary>
		/// Answers the top modal dialog with the next step; one that no step is left for is cancelled.
		/// </summary>
		private void Answer(object sender, EventArgs e)
		{
			Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
			if (dialog == null || dialog == m_Answered)
			{
				return;
			}
			m_Answered = dialog;
			Dialogs.Add(dialog.Text);
			Action<Form> step = (m_Steps.Count > 0) ? m_Steps.Dequeue() : Press(DialogResult.Cancel);
			dialog.BeginInvoke(step, dialog);
		}

		public static Action<Form> Press(DialogResult result)
		{
			return dialog => dialog.DialogResult = result;
		}

		public Action<Form> Choose(string path)
		{
			return dialog =>
			{
				ComboBox name = All(dialog).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown);
				Proposed = name.Text;
				name.Text = path;
				All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			};
		}

		public static Action<Form> Type(params string[] nameAndText)
		{
			return dialog =>
			{
				for (int i = 0; i < nameAndText.Length; i += 2)
				{
					dialog.Controls.Find(nameAndText[i], true)[0].Text = nameAndText[i + 1];
				}
				((Button)dialog.AcceptButton).PerformClick();
			};
		}

		public static IEnumerable<Control> All(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in All(child))
				{
					yield return grandChild;
				}
			}
		}

		public void Dispose()
		{
			m_Timer.Dispose();
			Form.Dispose();
			// The utility leaves the current folder in the working folder's bin.
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			Directory.Delete(WorkingDir, true);
		}
	}
}
