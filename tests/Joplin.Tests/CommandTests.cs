using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Joplin.Tests
{
	/// <summary>
	/// Creating packages, opening a result file and browsing for a flash file, with the dialogs
	/// answered as a user answers them.
	/// </summary>
	public class CommandTests
	{
		[Fact]
		public void Package_from_the_get_page_lists_the_ticked_properties()
		{
			using (Driver d = new Driver())
			{
				// cbN1 and cbN48 correspond to acPowerRecovery and bootDevice, the two property
				// names checked below.
				d.Tick("cbN1");
				d.Tick("cbN48");
				string package = d.WorkingDir + "client/packages/Mine.exe";
				// Choose answers the save dialog with the package path, and Press answers the
				// Success message.
				d.Click("get.htm?from=cp", d.Choose(package), Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "Save package output file...", "Success" }, d.Dialogs);
				// The save dialog proposed DefaultPackage1 and the file counter moved from 1 to 2;
				// when nothing is ticked the counter stays at 1.
				Assert.Equal("DefaultPackage1", d.Proposed);
				Assert.Equal("2", Driver.FileCounter);
				// The entry order matters: update.exe -x starts the archive with command.xml, and
				// each later option appends its own file.
				XmlDocument command = Command(package, "command.xml", "fe.exe", "fh.hdr", "actions.txt");
				Assert.Equal(new[] { "acPowerRecovery", "bootDevice" }, Names(command, "root/command[@name='get']/property"));
				// command.xml is built beside the package but must not be left there.
				Assert.False(File.Exists(d.WorkingDir + "client/packages/command.xml"));
			}
		}

		[Fact]
		public void Package_from_the_set_page_holds_values_and_encrypted_passwords()
		{
			using (Driver d = new Driver())
			{
				d.Click("set.htm?from=get");
				d.Tick("cbN1");
				// Index 2 of ddN1 must come out as value 2 of acPowerRecovery.
				d.Named<mshtml.IHTMLSelectElement>("ddN1").selectedIndex = 2;
				d.Tick("cbN5");
				d.Named<mshtml.IHTMLInputElement>("taN5").value = "s3cret";
				string package = d.WorkingDir + "client/packages/Set.exe";
				// Type fills txtAUTH and txtBIOS in the authorization dialog; the BIOS entry has
				// to repeat the password typed on the page.
				d.Click("set.htm?from=cp", d.Choose(package), Driver.Type("txtAUTH", "admin", "txtBIOS", "s3cret"), Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "Save package output file...", "Authorization Dialog", "Success" }, d.Dialogs);
				XmlDocument command = Command(package, "command.xml", "fe.exe", "fh.hdr", "actions.txt");
				Assert.Equal("2", Value(command, "root/command[@name='set']/property[@name='acPowerRecovery']"));
				string password = Value(command, "root/command[@name='set']/property[@name='biosSetupPassword']");
				string authorization = Value(command, "root/command[@name='Authenticate']");
				Assert.NotEqual("s3cret", password);
				Assert.NotEqual("admin", authorization);
				Assert.True(System.Convert.FromBase64String(authorization).Length >= 32);
			}
		}

		[Fact]
		public void Authorization_dialog_refuses_a_bios_password_that_does_not_match()
		{
			using (Driver d = new Driver())
			{
				d.Click("set.htm?from=get");
				d.Tick("cbN5");
				d.Named<mshtml.IHTMLInputElement>("taN5").value = "s3cret";
				string package = d.WorkingDir + "client/packages/Set.exe";
				// After No match the authorization dialog opens again, and Cancel there ends the
				// command without writing a package.
				d.Click("set.htm?from=cp", d.Choose(package), Driver.Type("txtAUTH", "admin", "txtBIOS", "wrong"), Driver.Press(DialogResult.OK), Driver.Press(DialogResult.Cancel));

				Assert.Equal(new[] { "Save package output file...", "Authorization Dialog", "No match", "Authorization Dialog" }, d.Dialogs);
				Assert.False(File.Exists(package));
			}
		}

		[Fact]
		public void Set_package_is_refused_when_the_passwords_cannot_be_encrypted()
		{
			// No encryptor: the BIOS password is encrypted before the authorization dialog.
			using (Driver d = new Driver())
			{
				File.Delete(d.WorkingDir + "bin/se.exe");
				d.Click("set.htm?from=get");
				d.Tick("cbN5");
				d.Named<mshtml.IHTMLInputElement>("taN5").value = "s3cret";
				string package = d.WorkingDir + "client/packages/Set.exe";
				d.Click("set.htm?from=cp", d.Choose(package), Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "Save package output file...", "Error Occured" }, d.Dialogs);
				Assert.False(File.Exists(package));
			}
			// The encryptor cannot write its output and exits with an error: the authorization.
			using (Driver d = new Driver())
			{
				Directory.CreateDirectory(d.WorkingDir + "bin/cpr.dccu");
				d.Click("set.htm?from=get");
				// Only cbN1 is ticked, so no BIOS password is encrypted and the authorization is
				// the first thing sent to the encryptor.
				d.Tick("cbN1");
				string package = d.WorkingDir + "client/packages/Set.exe";
				d.Click("set.htm?from=cp", d.Choose(package), Driver.Type("txtAUTH", "admin"), Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "Save package output file...", "Authorization Dialog", "Error Occured" }, d.Dialogs);
				Assert.False(File.Exists(package));
			}
		}

		[Fact]
		public void Package_reports_a_packager_that_cannot_be_started()
		{
			using (Driver d = new Driver())
			{
				File.Delete(d.WorkingDir + "client/bin/update.exe");
				d.Tick("cbN1");
				d.Click("get.htm?from=cp", d.Choose(d.WorkingDir + "client/packages/Mine.exe"), Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "Save package output file...", "Error Occured" }, d.Dialogs);
				// The command file and actions.txt must both be removed again when packaging
				// fails.
				Assert.False(File.Exists(d.WorkingDir + "client/packages/command.xml"));
				Assert.False(File.Exists(d.WorkingDir + "ui/xmls/actions.txt"));
			}
		}

		[Fact]
		public void Package_from_the_actions_page_carries_the_flash_file()
		{
			using (Driver d = new Driver())
			{
				// With a .hdr flash file the package carries bios.hdr instead of fh.hdr and keeps
				// fe.exe.
				string flash = Driver.NewFolder() + "/bios.hdr";
				File.WriteAllText(flash, "header");
				d.Click("actions.htm?from=get");
				d.Tick("r0");
				d.Named<mshtml.IHTMLInputElement>("ta0").value = flash;
				string package = d.WorkingDir + "client/packages/Flash.exe";
				// Yes answers Download File, and OK answers the Success message.
				d.Click("actions.htm?from=cp", d.Choose(package), Driver.Press(DialogResult.Yes), Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "Save package output file...", "Download File", "Success" }, d.Dialogs);
				XmlDocument command = Command(package, "command.xml", "bios.hdr", "fe.exe", "actions.txt");
				Assert.Equal("Flash BIOS", ((XmlElement)command.SelectSingleNode("root/command")).GetAttribute("name"));
				// The url is Flash plus the flash file's extension, here .hdr; the URL test below
				// gets Flash.exe from fw.exe.
				Assert.Equal("Flash.hdr", ((XmlElement)command.SelectSingleNode("root/command")).GetAttribute("url"));
				Assert.False(File.Exists(d.WorkingDir + "client/packages/bios.hdr"));
			}
		}

		[Fact]
		public void Package_from_the_actions_page_downloads_a_flash_file_given_by_url()
		{
			// Binding port 0 makes the system pick a free port, which is then released for the
			// HttpListener to use.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			using (HttpListener server = new HttpListener())
			using (Driver d = new Driver())
			{
				server.Prefixes.Add(site);
				server.Start();
				// Serves only the first request and answers it with the five bytes "flash".
				server.BeginGetContext(request =>
				{
					HttpListenerContext context = server.EndGetContext(request);
					byte[] body = Encoding.ASCII.GetBytes("flash");
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}, null);
				d.Click("actions.htm?from=get");
				d.Tick("r0");
				d.Named<mshtml.IHTMLInputElement>("ta0").value = site + "fw.exe";
				string package = d.WorkingDir + "client/packages/Web.exe";
				d.Click("actions.htm?from=cp", d.Choose(package), Driver.Press(DialogResult.Yes), Driver.Press(DialogResult.OK));

				// The downloaded fw.exe takes the place of fe.exe, while fh.hdr stays.
				XmlDocument command = Command(package, "command.xml", "fw.exe", "fh.hdr", "actions.txt");
				Assert.Equal("Flash.exe", ((XmlElement)command.SelectSingleNode("root/command")).GetAttribute("url"));
			}
		}

		[Fact]
		public void Package_needs_a_ticked_property()
		{
			using (Driver d = new Driver())
			{
				// With no box ticked, the warning is the only dialog and it is answered with OK.
				d.Click("get.htm?from=cp", Driver.Press(DialogResult.OK));

				Assert.Equal(new[] { "No property checked" }, d.Dialogs);
				Assert.Equal("1", Driver.FileCounter);
				Assert.Empty(Directory.GetFiles(d.WorkingDir + "client/packages"));
			}
		}

		[Fact]
		public void Opened_result_file_shows_its_values_and_outcomes()
		{
			using (Driver d = new Driver())
			{
				string result = Driver.NewFolder() + "/result.xml";
				// Each property carries ischecked, and opening the file must strip that attribute
				// from it.
				File.WriteAllText(result, "<root><command name='get'>"
					+ "<property name='acPowerRecovery' value='2' outcome='ok' errorcode='0' ischecked=\"1\"/>"
					+ "<property name='assetTag' value='A-17' outcome='fail' errorcode='E4' ischecked=\"1\"/>"
					+ "<property name='bootDevice' ischecked=\"1\"><device name='Disk' index='2' status='1' priority='1' outcome='n/a' errorcode='0'/></property>"
					+ "</command></root>");
				d.Click("get.htm?from=of", d.Choose(result));

				Assert.DoesNotContain("ischecked=\"1\"", File.ReadAllText(result));
				// Raw value 2 is shown with its label, and the ok outcome as green bold markup,
				// while fail stays plain text.
				Assert.Equal("2 = Last State", d.Text("vId1"));
				Assert.Equal("<font color='green'><b>ok</b></font>", d.Content.getElementById("oId1").innerHTML);
				Assert.Equal("A-17", d.Text("vId2"));
				Assert.Equal("fail", d.Text("oId2"));
				// After opening a result, cbN1 is unticked even though the file marked it.
				Assert.False(d.Named<mshtml.IHTMLInputElement>("cbN1").@checked);
				// The device outcome n/a is shown as N/A.
				Assert.Equal("N/A", d.Text("bdOId"));
				// The assetTag value from the file must reach the database under set, 2 and value.
				Assert.Equal("A-17", d.DB.Select("set", "2", "value"));
			}
		}

		[Fact]
		public void Browsed_flash_file_stands_in_the_flash_bios_row()
		{
			using (Driver d = new Driver())
			{
				string flash = Driver.NewFolder() + "/new.exe";
				File.WriteAllText(flash, "flash");
				d.Click("actions.htm?from=get");
				mshtml.IHTMLDocument3 page = d.Content;
				// The from=bf command fills the open page instead of loading a new one, so the
				// document object stays the same.
				d.Click("actions.htm?from=bf", d.Choose(flash));

				Assert.Same(page, d.Content);
				Assert.True(d.Named<mshtml.IHTMLInputElement>("r0").@checked);
				Assert.Equal(flash, d.Named<mshtml.IHTMLInputElement>("ta0").value);
				// Choosing the file also ticks r0 and enables ta0.
				Assert.False(d.Named<mshtml.IHTMLInputElement>("ta0").disabled);
			}
		}

		/// <summary>
		/// The package's entries must be exactly these files; returns its command.xml.
		/// </summary>
		private static XmlDocument Command(string package, params string[] entries)
		{
			using (ZipArchive zip = ZipFile.OpenRead(package))
			{
				// Assert.Equal on sequences compares order as well as content.
				Assert.Equal(entries, zip.Entries.Select(e => e.Name));
				XmlDocument command = new XmlDocument();
				using (Stream stream = zip.GetEntry("command.xml").Open())
				{
					command.Load(stream);
				}
				return command;
			}
		}

		private static string[] Names(XmlDocument doc, string xpath)
		{
			return doc.SelectNodes(xpath).Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToArray();
		}

		private static string Value(XmlDocument doc, string xpath)
		{
			// GetAttribute returns an empty string when the attribute is absent.
			return ((XmlElement)doc.SelectSingleNode(xpath)).GetAttribute("value");
		}
	}
}
