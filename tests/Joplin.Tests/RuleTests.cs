/*
 * Tests the utility's classes one at a time, without the form. Each Database starts empty and is
 * filled with Insert; XmlM reads a temporary file written by the Xml helper; RegistryM works on
 * the tests' own registry values written by Driver.SetRegistry. The assertions show that get, set
 * and actions rows are found by id or by name, while the boot tables are selected by position and
 * updated by name.
 */
using System.IO;
using AxSHDocVw;
using Torritix.Joplin.DB;
using Torritix.Joplin.MshtmlManager;
using Torritix.Joplin.RegistryManager;
using Torritix.Joplin.XmlManager;
using Xunit;

namespace Joplin.Tests
{
	/// <summary>
	/// The rules of the in-memory database, the XML loader, the registry counter and the page
	/// helpers that the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void Database_update_keeps_the_errorcode_for_curr_and_looks_up_by_id_or_name()
		{
			Database db = new Database();
			// Insert arguments are table, id, name, value, outcome, errorcode and ischecked;
			// Update takes the key first, then the same columns.
			db.Insert("get", "7", "fanSpeed", "1", "ok", "E1", "0");
			// The errorcode "curr" keeps the stored code E1 while the value still changes to 2.
			db.Update("get", "fanSpeed", "7", "fanSpeed", "2", "fail", "curr", "1");
			Assert.Equal("E1", db.Select("get", "7", "errorcode"));
			Assert.Equal("2", db.Select("get", "7", "value"));
			db.Update("get", "7", "7", "fanSpeed", "2", "fail", "E2", "1");
			Assert.Equal("E2", db.Select("get", "fanSpeed", "errorcode"));
			// An Update with too few values changes nothing, so the name stays fanSpeed.
			db.Update("get", "7", "too", "few");
			Assert.Equal("fanSpeed", db.Select("get", "7", "name"));
		}

		[Fact]
		public void Database_boot_tables_are_selected_by_position_and_updated_by_name()
		{
			Database db = new Database();
			db.Insert("bootdevice", "Disk", "1", "1", "1", "", "", "0", "1");
			db.Insert("bootdevice", "Net", "2", "0", "2", "", "", "0", "1");
			// Position "1" is the second row, Net; the name "Net" and the position "2", which is
			// past the end, both give "".
			Assert.Equal("Net", db.Select("bootdevice", "1", "name"));
			Assert.Equal("", db.Select("bootdevice", "Net", "name"));
			Assert.Equal("", db.Select("bootdevice", "2", "name"));
			// Update finds the row by its name, and Select at position 1 then reads priority 3.
			db.Update("bootdevice", "Net", "Net", "2", "1", "3", "ok", "curr", "1", "1");
			Assert.Equal("3", db.Select("bootdevice", "1", "priority"));
			db.Update("boothdd", "Net", "Net", "2", "1", "ok", "", "1", "1");
			// Updating a name in an empty boothdd table adds no row.
			Assert.Equal(0, db.Count("boothdd"));
		}

		[Fact]
		public void Database_synchronizes_set_from_get_and_answers_unknown_tables()
		{
			Database db = new Database();
			db.Insert("get", "2", "assetTag", "A-1", "ok", "0", "1");
			db.Insert("set", "2", "assetTag", "", "", "", "0");
			db.Insert("set", "3", "other", "x", "", "", "0");
			// Set rows take the value of the get row with the same id and become ticked; row 3 has
			// no get row, so it keeps "x".
			db.Synchronize("set", "get", db);
			Assert.Equal("A-1", db.Select("set", "2", "value"));
			Assert.Equal("1", db.Select("set", "2", "ischecked"));
			Assert.Equal("x", db.Select("set", "3", "value"));

			Assert.Equal(-1, db.Count("nothing"));
			Assert.Equal("", db.Select("nothing", "2", "value"));
			// An Insert with too few values is dropped, so get still has one row.
			db.Insert("get", "9", "too few");
			Assert.Equal(1, db.Count("get"));
		}

		[Fact]
		public void FillDB_reads_contents_and_boot_lists()
		{
			Database db = new Database();
			XmlM xm = Xml(db, "<root><content id='0' title='numLock' value='1' outcome='' errorcode='' ischecked='0'><value>0 = Off</value><value>1 = On</value></content>"
				+ "<bootDev id='48' title='BootDevice' ischecked='1'><device name='Disk' index='1' status='1' priority='1' outcome='' errorcode='' ischecked='0' isactive='1'/></bootDev>"
				+ "<bootHDD id='49' title='BootHDD' ischecked='0'><device name='Sata' index='-' priority='1' outcome='' errorcode='' ischecked='0' isactive='1'/></bootHDD></root>");
			xm.FillDB("set");
			// The bootDev and bootHDD elements each add a set row beside the content element,
			// giving 3 rows, and their devices go into the boot tables from position 0.
			Assert.Equal(3, db.Count("set"));
			Assert.Equal("1", db.Select("set", "48", "ischecked"));
			Assert.Equal("Disk", db.Select("bootdevice", "0", "name"));
			Assert.Equal("-", db.Select("boothdd", "0", "index"));

			xm = Xml(db, "<root><content id='0' title='Flash BIOS' value='' ischecked='0'/><content id='1' title='Reboot' value='na' ischecked='1'/></root>");
			xm.FillDB("actions");
			Assert.Equal("1", db.Select("actions", "Reboot", "ischecked"));

			xm = Xml(db, "<root><content id='0' title='Flash BIOS' value='' ischecked='0'></content><content id='1' title='Reboot' value='na' ischecked='1'></content></root>");
			// A second fill still leaves 2 rows, so the table is replaced rather than appended to;
			// self-closed and empty elements read the same.
			xm.FillDB("actions");
			Assert.Equal(2, db.Count("actions"));
		}

		[Fact]
		public void UpdateDB_applies_a_result_file_and_mirrors_the_tags()
		{
			Database db = new Database();
			db.Insert("get", "1", "fanSpeed", "", "", "", "0");
			db.Insert("get", "2", "assetTag", "", "", "", "0");
			db.Insert("set", "1", "fanSpeed", "0", "", "", "0");
			db.Insert("set", "2", "assetTag", "", "", "", "0");
			XmlM xm = Xml(db, "<root><command name='get'><property name='fanSpeed' value='3' outcome='ok' errorcode='0' ischecked='1'/>"
				+ "<property name='assetTag' value='A-9' outcome='ok' errorcode='0' ischecked='0'/>"
				+ "<property name='bootHDD' ischecked='1'><device name='Sata' index='1' priority='2' outcome='fail' errorcode='E3'/></property></command></root>");
			// UpdateDB matches properties by name; the set rows take the values too, even
			// assetTag, whose ischecked is 0, and the bootHDD device fills an empty boothdd table.
			Assert.True(xm.UpdateDB());
			Assert.Equal("3", db.Select("get", "1", "value"));
			Assert.Equal("A-9", db.Select("set", "2", "value"));
			Assert.Equal("3", db.Select("set", "1", "value"));
			Assert.Equal("E3", db.Select("boothdd", "0", "errorcode"));
		}

		[Fact]
		public void File_counter_advances_and_wraps_from_999_to_1_and_init_needs_every_value()
		{
			RegistryM reg = Registry("998");
			reg.UpdateFileCtr();
			// FileCounter is read again only by GetFileCtr, which is why each update is followed
			// by one: 998 becomes 999, and 999 wraps to 1.
			reg.GetFileCtr();
			Assert.Equal("999", reg.FileCounter);
			reg.UpdateFileCtr();
			reg.GetFileCtr();
			Assert.Equal("1", reg.FileCounter);

			// Without WorkingDirectory, InitReg fails.
			Driver.SetRegistry("/tmp/", "1").DeleteValue("WorkingDirectory");
			reg = new RegistryM();
			reg.Root = "HKLM";
			Assert.False(reg.InitReg());

			// Without CurrentVersion, InitReg fails as well.
			Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TORRITIX\DCCU\", true).DeleteValue("CurrentVersion");
			reg = new RegistryM();
			reg.Root = "HKLM";
			Assert.False(reg.InitReg());
		}

		[Fact]
		public void Page_helpers_split_values_format_outcomes_and_map_choices()
		{
			AxWebBrowser browser = null;
			// These helpers work on strings and tables only, so a null browser is enough.
			MshtmlM mm = new MshtmlM(ref browser);
			// GetEnum keeps the number in front of " = " and gives "" when a value has none.
			Assert.Equal("1", mm.GetEnum("1 = Enable"));
			Assert.Equal("", mm.GetEnum("Enable"));
			// Outcomes are matched whatever their case: ok is green, fail gets a tooltip with the
			// escaped error code, n/a becomes a blue N/A, and anything else gives "".
			Assert.Equal("<font color='green'><b>OK</b></font>", mm.ProcessOutcome("OK", "0"));
			Assert.Equal("<a class='toolTip' title='&lt;E&gt;'><font color='red'><b>fail</b></font></a>", mm.ProcessOutcome("fail", "<E>"));
			Assert.Equal("<font color='#5357B4'><b>N/A</b></font>", mm.ProcessOutcome("n/a", ""));
			Assert.Equal("", mm.ProcessOutcome("done", ""));

			XmlM xm = Xml(new Database(), "<root><content id='0' title='numLock' value='1' outcome='' errorcode='' ischecked='0'><value>0 = Off</value><value>1 = On</value></content></root>");
			// Values are found by title and number: "1" in the numLock list gives "1 = On" at
			// index 1, and an unknown title gives -1.
			Assert.Equal("1 = On", mm.MapGetValue("1", "numLock", xm));
			Assert.Equal("", mm.MapGetValue("5", "numLock", xm));
			Assert.Equal(1, mm.MapGetIndex("1", "numLock", xm));
			Assert.Equal(-1, mm.MapGetIndex("1", "other", xm));

			Database db = new Database();
			db.Insert("set", "0", "numLock", "1", "", "", "0");
			db.Insert("set", "1", "fanSpeed", "1", "", "", "1");
			db.Insert("actions", "0", "Flash BIOS", "", "0");
			// Only set has a ticked row; get has no rows, and the one action is unticked.
			Assert.True(mm.IsAnyPropChecked("set", db));
			Assert.False(mm.IsAnyPropChecked("get", db));
			Assert.False(mm.IsAnyPropChecked("actions", db));
		}

		private static XmlM Xml(Database db, string content)
		{
			// Each call gets a new folder, so the files written by the tests never overwrite each
			// other.
			string file = Driver.NewFolder() + "/file.xml";
			File.WriteAllText(file, content);
			XmlM xm = new XmlM();
			xm.DB = db;
			xm.XmlFile = file;
			return xm;
		}

		private static RegistryM Registry(string fileCounter)
		{
			Driver.SetRegistry("/tmp/", fileCounter);
			RegistryM reg = new RegistryM();
			reg.Root = "HKLM";
			// Every counter test starts from a registry that InitReg accepts.
			Assert.True(reg.InitReg());
			return reg;
		}
	}
}
