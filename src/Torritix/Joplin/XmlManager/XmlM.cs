/*
 * Loads an XML file into a Database. FillDB builds the get, set or actions table from content
 * elements, and UpdateDB writes values from command elements onto rows already in the get and set
 * tables. Both walk the one forward-only XmlTextReader that the XmlFile setter opens and read it
 * to its end, so XmlFile must be set again before the next pass, and DB must be set before either.
 * The boot drive and boot device lists are not taken from the stream; instead the whole file is
 * loaded again into an XmlDocument and queried by XPath to refill the boothdd and bootdevice
 * tables.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using Torritix.Joplin.DB;

namespace Torritix.Joplin.XmlManager
{
	public class XmlM
	{
	  #region "Variables"
		private XmlTextReader m_XReader;
		private Database m_DB;
		private string m_XmlFile, m_PageName;
		
		//Xml Tags
		private const string m_ContentNode = @"content";
		private const string m_PropertyNode = @"property";

		private const string m_BootHddNode = @"bootHdd";
		private const string m_BootDeviceNode = @"bootDev";
		private const string m_InitBootDeviceXPath = @"root/bootDev/device";
		private const string m_BootDeviceXPath = @"root/command[@name='";
		private const string m_BootDeviceXPath2 = @"']/property[@name='bootDevice']/device";
		private const string m_InitBootHddXPath = @"root/bootHDD/device";
		private const string m_BootHddXPath = @"root/command[@name='";
		private const string m_BootHddXPath2 = @"']/property[@name='bootHDD']/device";

		private const string m_GetNodes = @"root/command[@name='get']";
		private const string m_SetNodes = @"root/command[@name='set']";
		private const string m_SetPropertyNodes = @"root/command[@name='set']/property";

		private const string m_CommandNode = @"command";
		private const string m_GetNode = @"get";
		private const string m_SetNode = @"set";
		private const string m_DeviceNode = @"device";
		
		private const string m_TempXmlGetFile = @"ui/xmls/TmpGet.xml";
		private const string m_TempXmlSetFile = @"ui/xmls/TmpSet.xml";
		#endregion

		#region "Properties"
		public string XmlFile 
		{
			get 
			{
				return m_XmlFile;
			}
			set 
			{
				// The previous reader is closed, so its file is not left open; setting "" opens no other.
				m_XmlFile = value;
				if (m_XReader != null)
				{
					m_XReader.Close();
				}
				if (m_XmlFile != "")
				{
					m_XReader = new XmlTextReader(m_XmlFile);
					// A null resolver stops the reader from fetching external DTDs or entities.
					// With no whitespace handling, Read skips whitespace-only text between tags.
					m_XReader.XmlResolver = null;
					m_XReader.WhitespaceHandling = WhitespaceHandling.None;
				}
			}
		}
		public string PageName 
		{
			get 
			{
				return m_PageName;
			}
			set 
			{
				m_PageName = value;
			}
		}
		public Database DB 
		{
			set 
			{
				m_DB = value;
			}
		}
		#endregion
		#region "Methods"
		public bool UpdateDB()
		{
			// dbOk starts true and the &= lines below leave it unchanged, so only a caught
			// exception makes the result false.
			bool dbOk = true, getOk = false, setOk = false, isBootHdd = false, isBootDevice = false;
			// Each node is handled in its own try, so a property missing an attribute is skipped,
			// reading goes on and the method reports false.
			while (m_XReader.Read())
			{
				try
				{
					// getOk and setOk record which command element the reader is inside, and the
					// two are never both true. End tags are ignored, so the choice holds until the
					// next command start tag. The name attribute must already be lower case,
					// because only the element name is lower-cased.
					if (m_CommandNode.ToLower() == m_XReader.Name.ToLower() 
						&& m_GetNode.ToLower() == m_XReader.GetAttribute("name") 
						&& m_XReader.NodeType != XmlNodeType.EndElement)
					{
						getOk = true;
						setOk = !getOk;
					}
					if (m_CommandNode.ToLower() == m_XReader.Name.ToLower() 
						&& m_SetNode.ToLower() == m_XReader.GetAttribute("name") 
						&& m_XReader.NodeType != XmlNodeType.EndElement)
					{
						setOk = true;
						getOk = !setOk;
					}
					// Any device node, start or end tag, reloads the whole file and queries the
					// device list under the current command. If the query finds devices, boothdd
					// is dropped and refilled and isBootHdd blocks repeats. If neither get nor set
					// has been seen yet, the set path is used. If nothing matches, the flag stays
					// false and the next device node reloads again.
					if (!isBootHdd && m_DeviceNode.ToLower() == m_XReader.Name.ToLower())
					{
						XmlDocument xDoc = new XmlDocument();
						xDoc.XmlResolver = null;
						xDoc.Load(m_XmlFile);
						XmlNodeList xNodeList = xDoc.SelectNodes(m_BootHddXPath + (getOk ? m_GetNode : m_SetNode) + m_BootHddXPath2);
						if (xNodeList.Count > 0)
						{
							m_DB.Drop("boothdd");
							XmlNodeReader nodeReader = null;
							foreach (XmlNode xn in xNodeList)
							{
								nodeReader = new XmlNodeReader(xn);
								nodeReader.MoveToContent();
								// The last two values are fixed at "1" and "0", where FillDB
								// passes the ischecked and isactive attributes. If one device
								// lacks an attribute, the table keeps only the devices inserted
								// before it, and the flag stays false, so the next device node
								// drops the table and tries again.
								m_DB.Insert("boothdd", nodeReader.GetAttribute("name").Trim(), nodeReader.GetAttribute("index").Trim(), nodeReader.GetAttribute("priority").Trim(), nodeReader.GetAttribute("outcome").Trim(), nodeReader.GetAttribute("errorcode").Trim(), "1", "0");
							}
							isBootHdd = true;
							dbOk &= isBootHdd;
						}
					}
					// Same steps as the boot drive block, but for the bootDevice property and the
					// bootdevice table, whose rows also take a status.
					if (!isBootDevice && m_DeviceNode.ToLower() == m_XReader.Name.ToLower())
					{
						XmlDocument xDoc = new XmlDocument();
						xDoc.XmlResolver = null;
						xDoc.Load(m_XmlFile);
						XmlNodeList xNodeList = xDoc.SelectNodes(m_BootDeviceXPath + (getOk ? m_GetNode : m_SetNode) + m_BootDeviceXPath2);
						if (xNodeList.Count > 0)
						{
							m_DB.Drop("bootdevice");
							XmlNodeReader nodeReader = null;
							foreach (XmlNode xn in xNodeList)
							{
								nodeReader = new XmlNodeReader(xn);
								nodeReader.MoveToContent();
								m_DB.Insert("bootdevice", nodeReader.GetAttribute("name").Trim(), nodeReader.GetAttribute("index").Trim(), nodeReader.GetAttribute("status").Trim(), nodeReader.GetAttribute("priority").Trim(), nodeReader.GetAttribute("outcome").Trim(), nodeReader.GetAttribute("errorcode").Trim(), "1", "0");
							}
							isBootDevice = true;
							dbOk &= isBootDevice;
						}
					}
					if (getOk && m_PropertyNode.ToLower() == m_XReader.Name.ToLower() && m_XReader.NodeType != XmlNodeType.EndElement)
					{
						// The name is looked up in the get table for its id. An empty id is taken
						// as no matching row, and the property is skipped.
						string id = m_DB.Select(m_GetNode, m_XReader.GetAttribute("name"), "id");
						// Boot drive and boot device rows keep only their checked state: value,
						// outcome and errorcode are written empty, and the device details live in
						// boothdd and bootdevice.
						if (id == Constants.Constants.BOOT_DEVICE_ID || id == Constants.Constants.BOOT_HDD_ID)
						{
							m_DB.Update(m_GetNode, m_XReader.GetAttribute("name").Trim(), id.Trim(), m_XReader.GetAttribute("name").Trim(), "", "", "", m_XReader.GetAttribute("ischecked").Trim());
						}
						else if (id != "")
						{
							m_DB.Update(m_GetNode, m_XReader.GetAttribute("name").Trim(), id.Trim(), m_XReader.GetAttribute("name").Trim(), m_XReader.GetAttribute("value").Trim(), m_XReader.GetAttribute("outcome").Trim(), m_XReader.GetAttribute("errorcode").Trim(), m_XReader.GetAttribute("ischecked").Trim());
							// The asset tag and ownership tag results are written to the set table
							// as well, so both tables hold the same value for them.
							if (id == Constants.Constants.ASSET_TAG_ID || id == Constants.Constants.PROPERTY_OWNERSHIP_TAG_ID)
								m_DB.Update(m_SetNode, m_XReader.GetAttribute("name").Trim(), id.Trim(), m_XReader.GetAttribute("name").Trim(), m_XReader.GetAttribute("value").Trim(), m_XReader.GetAttribute("outcome").Trim(), m_XReader.GetAttribute("errorcode").Trim(), m_XReader.GetAttribute("ischecked").Trim());
						}
					}
					if (setOk && m_PropertyNode.ToLower() == m_XReader.Name.ToLower() && m_XReader.NodeType != XmlNodeType.EndElement)
					{
						string id = m_DB.Select(m_SetNode, m_XReader.GetAttribute("name"), "id");
						if ( id != "")
						{
							m_DB.Update(m_SetNode, m_XReader.GetAttribute("name").Trim(), id.Trim(), m_XReader.GetAttribute("name").Trim(), m_XReader.GetAttribute("value").Trim(), m_XReader.GetAttribute("outcome").Trim(), m_XReader.GetAttribute("errorcode").Trim(), m_XReader.GetAttribute("ischecked").Trim());
						}
					}
				}
				catch { dbOk = false; }
			}
			// After the pass the file is loaded once more. Synchronize is called with the set and
			// get table names only when the file has no property under a set command.
			XmlDocument xDoc1 = new XmlDocument();
			xDoc1.XmlResolver = null;
			xDoc1.Load(m_XmlFile);
			XmlNodeList xNodeList1 = xDoc1.SelectNodes(m_SetPropertyNodes);
			if (xNodeList1.Count == 0)
			{
				m_DB.Synchronize(m_SetNode, m_GetNode, m_DB);
			}
			return dbOk;
		}
		/// <summary>
		/// tableType names the table to fill and also chooses, case-insensitively, which branch
		/// reads the nodes. Any other value drops a nonempty table, reads the whole file, inserts
		/// nothing and returns false.
		/// </summary>
		public bool FillDB(string tableType)
		{
			if (m_DB.Count(tableType) > 0)
			{
				m_DB.Drop(tableType);
			}
			// Each content insert overwrites dbOk, so the result follows the last one, and the &=
			// after a device list leaves it unchanged.
			bool dbOk = false, isBootHdd = false, isBootDevice = false;
			// This try wraps the whole loop, so the first node missing an attribute ends the pass.
			// Later nodes are not loaded and dbOk is returned as it stood, unlike UpdateDB, which
			// keeps reading.
			try
			{
				while (m_XReader.Read())
				{
					switch (tableType.ToLower())
					{
						case m_GetNode:
							if (m_ContentNode.ToLower() == m_XReader.Name.ToLower() && m_XReader.NodeType != XmlNodeType.EndElement)
							{
								dbOk = m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), m_XReader.GetAttribute("value").Trim(), m_XReader.GetAttribute("outcome").Trim(), m_XReader.GetAttribute("errorcode").Trim(), m_XReader.GetAttribute("ischecked").Trim());
							}
							// A bootHdd element adds a row with empty value, outcome and
							// errorcode. Then boothdd is dropped and refilled from
							// root/bootHDD/device, which lies outside any command. The flag is set
							// only when devices are found. Otherwise a separate end tag of the
							// same name, which has no attributes, throws on Trim and ends the
							// pass.
							if (!isBootHdd && m_BootHddNode.ToLower() == m_XReader.Name.ToLower())
							{
								m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), "", "", "", m_XReader.GetAttribute("ischecked").Trim());
								m_DB.Drop("boothdd");
								XmlDocument xDoc = new XmlDocument();
								xDoc.XmlResolver = null;
								xDoc.Load(m_XmlFile);
								XmlNodeList xNodeList = xDoc.SelectNodes(m_InitBootHddXPath);
								if (xNodeList.Count > 0)
								{
									XmlNodeReader nodeReader = null;
									foreach (XmlNode xn in xNodeList)
									{
										nodeReader = new XmlNodeReader(xn);
										nodeReader.MoveToContent();
										m_DB.Insert("boothdd", nodeReader.GetAttribute("name").Trim(), nodeReader.GetAttribute("index").Trim(), nodeReader.GetAttribute("priority").Trim(), nodeReader.GetAttribute("outcome").Trim(), nodeReader.GetAttribute("errorcode").Trim(), nodeReader.GetAttribute("ischecked").Trim(), nodeReader.GetAttribute("isactive").Trim());
									}
									isBootHdd = true;
									dbOk &= isBootHdd;
								}
							}
							// Same steps for a bootDev element, refilling bootdevice from
							// root/bootDev/device with rows that also carry a status.
							if (!isBootDevice && m_BootDeviceNode.ToLower() == m_XReader.Name.ToLower())
							{
								m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), "", "", "", m_XReader.GetAttribute("ischecked").Trim());
								m_DB.Drop("bootdevice");
								XmlDocument xDoc = new XmlDocument();
								xDoc.XmlResolver = null;
								xDoc.Load(m_XmlFile);
								XmlNodeList xNodeList = xDoc.SelectNodes(m_InitBootDeviceXPath);
								if (xNodeList.Count > 0)
								{
									XmlNodeReader nodeReader = null;
									foreach (XmlNode xn in xNodeList)
									{
										nodeReader = new XmlNodeReader(xn);
										nodeReader.MoveToContent();
										m_DB.Insert("bootdevice", nodeReader.GetAttribute("name").Trim(), nodeReader.GetAttribute("index").Trim(), nodeReader.GetAttribute("status").Trim(), nodeReader.GetAttribute("priority").Trim(), nodeReader.GetAttribute("outcome").Trim(), nodeReader.GetAttribute("errorcode").Trim(), nodeReader.GetAttribute("ischecked").Trim(), nodeReader.GetAttribute("isactive").Trim());
									}
									isBootDevice = true;
									dbOk &= isBootDevice;
								}
							}
							break;
						// The set branch follows the same steps as the get branch but writes to
						// the set table.
						case m_SetNode:
							if (m_ContentNode.ToLower() == m_XReader.Name.ToLower() && m_XReader.NodeType != XmlNodeType.EndElement)
							{
								dbOk = m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), m_XReader.GetAttribute("value").Trim(), m_XReader.GetAttribute("outcome").Trim(), m_XReader.GetAttribute("errorcode").Trim(), m_XReader.GetAttribute("ischecked").Trim());
							}
							if (!isBootHdd && m_BootHddNode.ToLower() == m_XReader.Name.ToLower())
							{
								m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), "", "", "", m_XReader.GetAttribute("ischecked").Trim());
								m_DB.Drop("boothdd");
								XmlDocument xDoc = new XmlDocument();
								xDoc.XmlResolver = null;
								xDoc.Load(m_XmlFile);
								XmlNodeList xNodeList = xDoc.SelectNodes(m_InitBootHddXPath);
								if (xNodeList.Count > 0)
								{
									XmlNodeReader nodeReader = null;
									foreach (XmlNode xn in xNodeList)
									{
										nodeReader = new XmlNodeReader(xn);
										nodeReader.MoveToContent();
										m_DB.Insert("boothdd", nodeReader.GetAttribute("name").Trim(), nodeReader.GetAttribute("index").Trim(), nodeReader.GetAttribute("priority").Trim(), nodeReader.GetAttribute("outcome").Trim(), nodeReader.GetAttribute("errorcode").Trim(), nodeReader.GetAttribute("ischecked").Trim(), nodeReader.GetAttribute("isactive").Trim());
									}
									isBootHdd = true;
									dbOk &= isBootHdd;
								}
							}
							if (!isBootDevice && m_BootDeviceNode.ToLower() == m_XReader.Name.ToLower())
							{
								m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), "", "", "", m_XReader.GetAttribute("ischecked"));
								m_DB.Drop("bootdevice");
								XmlDocument xDoc = new XmlDocument();
								xDoc.XmlResolver = null;
								xDoc.Load(m_XmlFile);
								XmlNodeList xNodeList = xDoc.SelectNodes(m_InitBootDeviceXPath);
								if (xNodeList.Count > 0)
								{
									XmlNodeReader nodeReader = null;
									foreach (XmlNode xn in xNodeList)
									{
										nodeReader = new XmlNodeReader(xn);
										nodeReader.MoveToContent();
										m_DB.Insert("bootdevice", nodeReader.GetAttribute("name").Trim(), nodeReader.GetAttribute("index").Trim(), nodeReader.GetAttribute("status").Trim(), nodeReader.GetAttribute("priority").Trim(), nodeReader.GetAttribute("outcome").Trim(), nodeReader.GetAttribute("errorcode").Trim(), nodeReader.GetAttribute("ischecked").Trim(), nodeReader.GetAttribute("isactive").Trim());
									}
									isBootDevice = true;
									dbOk &= isBootDevice;
								}
							}
							break;
						// Actions rows take only id, title, value and ischecked, and no device
						// lists are read for them.
						case "actions":
							if (m_ContentNode.ToLower() == m_XReader.Name.ToLower() && m_XReader.NodeType != XmlNodeType.EndElement)
							{
								dbOk = m_DB.Insert(tableType, m_XReader.GetAttribute("id").Trim(), m_XReader.GetAttribute("title").Trim(), m_XReader.GetAttribute("value").Trim(), m_XReader.GetAttribute("ischecked").Trim());
							}
							break;
					}
				}
			}
			catch {}
			return dbOk;
		}
		#endregion
	}
}
