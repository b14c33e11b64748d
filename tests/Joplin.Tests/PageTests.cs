/*
 * Runs the built utility through Driver, which gives every test its own copied working folder and
 * registry values, and checks each step twice: in the in-memory database reached through DB, and
 * in the HTML the browser frames show. Tests switch pages with Click, which loads a page into the
 * frame "index", then read elements back with Named, Text and Content. File and About dialogs are
 * answered by steps handed to Click or Expect, which the Driver's timer applies to the next modal
 * dialog.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxSHDocVw;
using Xunit;

namespace Joplin.Tests
{
	/// <summary>
	/// Start, moving between the pages, the boot lists and the Help menu, as a user works them.
	/// </summary>
	public class PageTests
	{
		[Fact]
		public void Start_loads_the_shipped_settings_and_shows_the_start_page()
		{
			using (Driver d = new Driver())
			{
				// Count gives -1 for a table it does not know, so these totals show that every
				// table was filled from the settings shipped in the built folder.
				Assert.Equal(50, d.DB.Count("get"));
				Assert.Equal(50, d.DB.Count("set"));
				Assert.Equal(3, d.DB.Count("actions"));
				Assert.Equal(4, d.DB.Count("bootdevice"));
				Assert.Equal(3, d.DB.Count("boothdd"));
				// Id 47 names both the set row and the element nId47 below, so the same number
				// ties a row to its cell on the page.
				Assert.Equal("wakeOnLan", d.DB.Select("set", "47", "name"));
				Assert.Equal("Flash BIOS", d.DB.Select("actions", "0", "name"));
				Assert.Equal(d.WorkingDir + "ui/index.htm", ((mshtml.HTMLDocument)d.Browser.Document).URL);
				Assert.Equal("wakeOnLan", d.Text("nId47"));
			}
		}

		[Fact]
		public void Set_page_shows_what_was_saved_when_it_was_left()
		{
			using (Driver d = new Driver())
			{
				// ddN1 starts disabled while its checkbox is unticked; ticking cbN1 is what
				// enables it, as the check after the round trip shows.
				d.Click("set.htm?from=get");
				Assert.True(d.Named<mshtml.IHTMLSelectElement>("ddN1").disabled);
				d.Tick("cbN1");
				d.Named<mshtml.IHTMLSelectElement>("ddN1").selectedIndex = 2;
				d.Tick("cbN2");
				d.Named<mshtml.IHTMLInputElement>("taN2").value = "ASSET-7";

				// The edits reach the set table only when the page is left: selected index 2 is
				// stored as value "2" with ischecked "1", while the get page's cell for id 1 stays
				// empty.
				d.Click("get.htm?from=set");
				Assert.Equal("2", d.DB.Select("set", "1", "value"));
				Assert.Equal("1", d.DB.Select("set", "1", "ischecked"));
				Assert.Equal("", d.Text("vId1"));

				// Coming back reloads the page from the table, so every field must show what was
				// stored, and cbN3, never ticked, stays clear.
				d.Click("set.htm?from=get");
				Assert.True(d.Named<mshtml.IHTMLInputElement>("cbN1").@checked);
				Assert.Equal(2, d.Named<mshtml.IHTMLSelectElement>("ddN1").selectedIndex);
				Assert.False(d.Named<mshtml.IHTMLSelectElement>("ddN1").disabled);
				Assert.Equal("ASSET-7", d.Named<mshtml.IHTMLInputElement>("taN2").value);
				Assert.False(d.Named<mshtml.IHTMLInputElement>("cbN3").@checked);
				Assert.Contains("AutoPopulate()", d.Content.getElementById("nId35").innerHTML);
				// Each boot device option reads as its name with the index in parentheses.
				Assert.Equal(new[] { "Hard Drive (#1)", "Optical Drive (#1)", "USB Device (#1)", "Network (#1)" }, Options(d, "bdDevN"));
			}
		}

		[Fact]
		public void Actions_page_keeps_a_ticked_action()
		{
			using (Driver d = new Driver())
			{
				d.Click("actions.htm?from=get");
				d.Tick("r1");
				d.Click("get.htm?from=actions");
				// Radio r1 maps to the actions row with id 1.
				Assert.Equal("1", d.DB.Select("actions", "1", "ischecked"));

				d.Click("actions.htm?from=get");
				Assert.True(d.Named<mshtml.IHTMLInputElement>("r1").@checked);
				Assert.False(d.Named<mshtml.IHTMLInputElement>("r0").@checked);
				Assert.Equal("<b>Reboot</b>", d.Content.getElementById("nId1").innerHTML);
			}
		}

		[Fact]
		public void Picked_boot_device_and_hdd_show_their_status_priority_and_outcome()
		{
			using (Driver d = new Driver())
			{
				d.Click("set.htm?from=get");
				d.Click("get.htm?from=set");
				// The values read back below show status 0, priority 4, outcome fail and error
				// code E9 for the Network row, which is matched by its name.
				d.DB.Update("bootdevice", "Network", "Network", "1", "0", "4", "fail", "E9", "0", "1");
				mshtml.IHTMLDocument3 page = d.Content;
				d.Named<mshtml.IHTMLSelectElement>("bdDevN").selectedIndex = 3;
				d.Click("get.htm?from=bd");
				// from=bd refreshes the fields in place, so the content frame must still hold the
				// same document.
				Assert.Same(page, d.Content);
				Assert.Equal("0 = Disable", d.Text("bdSId"));
				Assert.Equal("4", d.Text("bdPId"));
				Assert.Equal("<a class='toolTip' title='E9'><font color='red'><b>fail</b></font></a>", d.Content.getElementById("bdOId").innerHTML);

				d.Named<mshtml.IHTMLSelectElement>("bHddDevN").selectedIndex = 2;
				d.Click("get.htm?from=bhdd");
				Assert.Equal("3", d.Text("bHddPId"));

				d.Click("set.htm?from=get");
				d.Named<mshtml.IHTMLSelectElement>("bdDevN").selectedIndex = 3;
				d.Click("set.htm?from=bd");
				// Status 0 selects the first entry, and priority 4 selects index 3, one less than
				// the priority.
				Assert.Equal(0, d.Named<mshtml.IHTMLSelectElement>("bdSN").selectedIndex);
				Assert.Equal(3, d.Named<mshtml.IHTMLSelectElement>("bdPN").selectedIndex);
			}
		}

		[Fact]
		public void Boot_device_whose_status_is_not_settable_still_shows_its_priority_and_outcome()
		{
			using (Driver d = new Driver())
			{
				string result = Driver.NewFolder() + "/result.xml";
				// The status "<No Value>" is escaped in the XML, so the Disk device has a status
				// that is not a number.
				File.WriteAllText(result, "<root><command name='get'><property name='bootDevice' ischecked=\"1\">"
					+ "<device name='Disk' index='1' status='&lt;No Value&gt;' priority='1' outcome='ok' errorcode='0'/>"
					+ "<device name='Net' index='2' status='0' priority='2' outcome='fail' errorcode='E9'/></property></command></root>");
				// from=of opens a file dialog; Choose types the path into its name box and presses
				// Open.
				d.Click("get.htm?from=of", d.Choose(result));
				d.Click("set.htm?from=get");
				Assert.Equal(new[] { "1", "2" }, Options(d, "bdPN"));

				// Picking Net and then Disk again redraws Disk, whose priority 1 must give index 0
				// and whose outcome ok is shown in green.
				d.Named<mshtml.IHTMLSelectElement>("bdDevN").selectedIndex = 1;
				d.Click("set.htm?from=bd");
				d.Named<mshtml.IHTMLSelectElement>("bdDevN").selectedIndex = 0;
				d.Click("set.htm?from=bd");
				Assert.Equal(0, d.Named<mshtml.IHTMLSelectElement>("bdPN").selectedIndex);
				Assert.Equal("<font color='green'><b>ok</b></font>", d.Content.getElementById("bdOId").innerHTML);
			}
		}

		[Fact]
		public void Help_opens_the_content_in_a_new_window_and_about_shows_the_version()
		{
			using (Driver d = new Driver())
			{
				d.Form.Menu.MenuItems[0].MenuItems[0].PerformClick();
				Form help = Application.OpenForms.Cast<Form>().Single(f => f.Text == d.WorkingDir + "ui/htms/index.htm");
				Assert.Equal(d.WorkingDir + "ui/htms/index.htm", ((mshtml.HTMLDocument)help.Controls.OfType<AxWebBrowser>().Single().Document).URL);
				help.Close();

				string version = null;
				// The About box is modal, so its answer must be queued before the click: the step
				// reads lblVersion and closes the box.
				d.Expect(dialog => { version = dialog.Controls.Find("lblVersion", true)[0].Text; dialog.Close(); });
				d.Form.Menu.MenuItems[0].MenuItems[1].PerformClick();
				Assert.Equal(File.ReadAllLines(d.WorkingDir + "bin/version.txt")[0], version);
			}
		}

		private static string[] Options(Driver d, string name)
		{
			mshtml.IHTMLSelectElement select = d.Named<mshtml.IHTMLSelectElement>(name);
			// select.item(i, i) returns the option at position i, so the texts come back in list
			// order.
			return Enumerable.Range(0, select.length).Select(i => ((mshtml.IHTMLOptionElement)select.item(i, i)).text).ToArray();
		}
	}
}
