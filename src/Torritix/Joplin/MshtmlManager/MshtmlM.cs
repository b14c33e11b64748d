using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.Windows.Forms;
using Torritix.Joplin.DB;
using Torritix.Joplin.XmlManager;
using Torritix.Joplin.RegistryManager;
using Torritix.Joplin.Main;

namespace Torritix.Joplin.MshtmlManager
{
	/// <summary>
	/// MshtmlM wrapps all transaction between the HTML client and Admintool
	/// </summary>
	public class MshtmlM
	{
		// constant Entity ID 
		private const string m_ChkBoxName = "cbN";
		private const string m_ChkBoxId = "cbId";
		private const string m_NameName = "nN";
		private const string m_NameId = "nId";
		private const string m_ValueName = "vN";
		private const string m_ValueId = "vId";
		private const string m_OutcomeName = "oN";
		private const string m_OutcomeId = "oId";
		private const string m_ErrorcodeName = "eN";
		private const string m_ErrorcodeId = "eId";
		private const string m_DropDownName = "ddN";
		private const string m_DropDownId = "ddId";
		private const string m_TextAreaName = "taN";
		private const string m_TextAreaId = "taId";
		private const string m_ActionChkBoxName = "r";
		private const string m_ActionTextAreaName = "ta";
		
		// bootHdd dropdown entity ID
		private const string m_BHddDeviceName = "bHddDevN";
		private const string m_BHddDeviceId = "bHddDevId";
		private const string m_BHddPriorityName = "bHddPN";
		private const string m_BHddPriorityId = "bHddPId";
		private const string m_BHddOutcomeName = "bHddON";
		private const string m_BHddOutcomeId = "bHddOId";
		
		// bootDevice dropdown entity ID
		private const string m_BDevDeviceName = "bdDevN";
		private const string m_BDevDeviceId = "bdDevId";
		private const string m_BDevStatusName = "bdSN";
		private const string m_BDevStatusId = "bdSId";
		private const string m_BDevPriorityName = "bdPN";
		private const string m_BDevPriorityId = "bdPId";
		private const string m_BDevOutcomeName = "bdON";
		private const string m_BDevOutcomeId = "bdOId";

		// CMOS and BOOT passwords constants
		private const string m_CMOSName = "biossetup";
		private const string BOOT_PASSWORD = "bootpassword";

		// xml string manager constant
		private const string m_CommandXmlName = "command.xml";
		private const string m_StartElement = "root";
		private const string m_InitBootDeviceXPath = "root/bootDev/device";
		private const string m_InitBootHddXPath = "root/bootHDD/device";
		private const string m_MapValueXPath = "root/content[@title='";
		private const string m_MapValueXPath2 = "']/value";
		
		// for get interface
		private const string m_BootGetDeviceXPath = "root/command[@name='get']/property[@name='bootDevice']/device";
		private const string m_GetBootHddXPath = "root/command[@name='get']/property[@name='bootHDD']/device";
		
		// for set interface
		private const string m_BootSetDeviceXPath = "root/command[@name='set']/property[@name='bootDevice']/device";
		private const string m_SetBootHddXPath = "root/command[@name='set']/property[@name='bootHDD']/device";

		// constant default index for 0XFEH
		private const int m_IndexOfFEH = 0;

		// constant for handling outcomes
		private const string m_SetNotSettable = "<No Value>";
		/// <summary>
		/// m_SetNotSettable is the marker stored for a value that cannot be set. m_NotSettableText
		/// is the text the page shows for it.
		/// </summary>
		private const string m_NotSettableText = "Not settable";

		// calculate max frame entities collection
		private int m_MaxElems;
		
		/// <summary>
		/// These are objects because item() takes the frame name by reference as an object.
		/// </summary>
		private object m_IndexFrameName = "index";
		private object m_ContentFrameName = "content_frame";
		
		// MSHTML objects definition
		private AxSHDocVw.AxWebBrowser m_WB;
		private mshtml.IHTMLDocument2 m_Doc2;
		private mshtml.IHTMLFramesCollection2 m_FrameCol2;
		private mshtml.IHTMLWindow2 m_SelectedFrame;
		private mshtml.IHTMLDocument3 m_FrameDoc3;
		private mshtml.IHTMLElementCollection m_ElemColl;
		private mshtml.IHTMLInputElement m_InputElem;
		private mshtml.IHTMLElement m_Elem;
		private mshtml.IHTMLElement m_Elem2;
		private mshtml.IHTMLSelectElement m_SelectElem;
		private mshtml.IHTMLOptionElement m_OptionElem;

		// command.xml string handler object
		private string m_PackagePath;
		private string m_CommandXml;
		private XmlTextWriter m_XWriter;

		// to get command string to set password
		private string authString;

		// Auto populate script constant
		private const string m_AutoPopulate = "&nbsp;&nbsp;<a title='Click here to set Asset Tag and Property Ownership Tag based on Service Tag' href='javascript:void(0);' onclick='AutoPopulate();'><font size='-2'>auto populate</font></a>";

		/// <summary>
		/// Sets the max Elements of the HTML
		/// </summary>
		public int MaxElems
		{
			// Until this is set, it is 0 and every page loop does nothing.
			set{m_MaxElems = value;}
		}


		/// <summary>
		/// Sets the package location. This is used for constructing the command xml file path
		/// </summary>
		public string PackagePath
		{
			set{m_PackagePath = value;}
		}


		/// <summary>
		/// Creates the manager for the web browser hosting the HTML pages
		/// </summary>
		/// <param name="axWebBrowser1">The hosting web browser</param>
		public MshtmlM(ref AxSHDocVw.AxWebBrowser axWebBrowser1)
		{
			m_WB = axWebBrowser1;
			// Nothing is read from the browser here. Each page method fetches the frame documents
			// again.
			m_CommandXml = "";
		}


		/// <summary>
		/// Download the file based on the input URL.
		/// </summary>
		/// <param name="url">Input URL</param>
		/// <param name="Reg">RegisrtyM class</param>
		/// <param name="fn">Downloaded file name</param>
		/// <returns>Success of download</returns>
		private bool DownloadFile(string url, RegistryM Reg, out string fn)
		{
			fn = "";
			bool retVal = false;

			// fix URL with empty spaces " "
			url = url.Replace("%20", " ");

			// The extension test looks for .exe or .hdr anywhere in the lowercased text, not only
			// at the end.
			if((-1 < url.ToLower().IndexOf(".exe")) || (-1 < url.ToLower().IndexOf(".hdr")))
			{
				// first determine if it's on the web.  
				if(-1 < url.ToLower().IndexOf("http"))
				{
					// get file name
					string [] pa = url.Split(new char[]{'/'});
					// A URL ending in "/" has an empty last segment and returns false without a
					// message.
					if((0 < pa.Length) && ("" != pa[pa.GetUpperBound(0)]))
					{
						// siteName plus fileName rebuilds the same URL. The last path segment is
						// used as the local file name.
						string siteName = url.Substring(0, url.Length-pa[pa.GetUpperBound(0)].Length);
						string fileName = pa[pa.GetUpperBound(0)];

						// Creates File Downloader
						WebClient client = new WebClient();
						
						// Transferring file...
						string uri = siteName + fileName;

						// Downloads the requested resource as a file specified in location 1.
						try
						{
							// The file is saved under WorkingDir + "client/packages/", replacing
							// any file of the same name. WorkingDir must end with a separator.
							client.DownloadFile(uri, Reg.WorkingDir+"client/packages/"+fileName);
						}
						catch
						{
							MessageBox.Show("Unable to download file from the given location.  The file will be downloaded from the client.", "Error occured...", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return false;
						}

						// check package location for file existence
						if(File.Exists(Reg.WorkingDir+"client/packages/"+fileName))
						{
							// fn is set only on success and otherwise stays "".
							fn = fileName;
							retVal = true;
						}
						else
						{
							MessageBox.Show("Unable to download file.  Client will try to download the file again.", "Error occured...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					return retVal;
				}
				// second, determine if it's just on the local computer.
				else if(File.Exists(url))
				{
					// just cp the file to the working directory.
					FileInfo fi = new FileInfo(url);

					try
					{
						if(!Directory.Exists(Reg.WorkingDir+"client/packages/"))
						{
							Directory.CreateDirectory(Reg.WorkingDir+"client/packages/");
						}

						// The copy overwrites a file of the same name in the packages directory.
						File.Copy(url, Reg.WorkingDir+"client/packages/"+fi.Name, true);

						fn = fi.Name;
						return true;
					}
					catch
					{
						MessageBox.Show("Unable to download the file.", "Error occured...", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}
				}
				else
				{
					MessageBox.Show("File doesn't exist", "Error occured...", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			else
			{
				MessageBox.Show("The file is neither an EXE nor an HDR.", "Invalid file", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}


		/// <summary>
		/// Build command.xml file path
		/// </summary>
		/// <returns>Success of building command.xml file path</returns>
		private bool BuildCommandXmlPath()
		{
			bool retVal = false;

			// A null path passes this test, then Split throws and the catch returns false.
			// m_CommandXml keeps its previous value.
			if(m_PackagePath != "")
			{
				try
				{
					// The last segment is split on both separator kinds, and the text before its
					// last occurrence is kept. For example, C:\pkgs\job1\package.xml becomes
					// C:\pkgs\job1\command.xml.
					string [] pa = m_PackagePath.Split(new char[]{'\\', '/'});
					if(pa.Length > 0)
					{
						m_CommandXml = m_PackagePath.Substring(0, m_PackagePath.LastIndexOf(pa[pa.GetUpperBound(0)])) + m_CommandXmlName;
						retVal = true;
					}
				}
				catch
				{
					// do nothing
				}
			}

			return retVal;
		}


		/// <summary>
		/// Initialize the output command.xml
		/// </summary>
		/// <returns>Success of initializing command.xml</returns>
		private bool InitOutXml()
		{
			bool retVal = false;

			try
			{
				// Any earlier command.xml is removed first, so a failed open leaves no stale file
				// at that path.
				if(File.Exists(m_CommandXml)){File.Delete(m_CommandXml);}

				// The file is written as UTF-16 with indentation. If the path is empty, this
				// throws, and the writer left from any earlier call stays in the field.
				m_XWriter = new XmlTextWriter(m_CommandXml, Encoding.Unicode);

				m_XWriter.Formatting = Formatting.Indented;

				// Write the root element
				m_XWriter.WriteStartElement(m_StartElement);
				retVal = true;
			}
			catch
			{
				// do nothing
			}

			return retVal;
		}


		/// <summary>
		/// Close the output command.xml file
		/// </summary>
		/// <returns>Success of closure</returns>
		private bool CloseOutXml()
		{
			bool retVal = false;
			try
			{
				// Only the root is closed explicitly; Close ends any elements still open. Returns
				// false when the writer is null or already closed.
				m_XWriter.WriteEndElement();
				// write the XML back to the file and close it
				m_XWriter.Close();

				retVal = true;
			}
			catch
			{}

			return retVal;
		}


		/// <summary>
		/// Structure initializations of MSHTML objects
		/// </summary>
		/// <returns>Success of initialization</returns>
		private bool InitMshtmlElements()
		{
			bool retVal = false;
			try
			{
				// initialize mshtml objects
				m_Doc2 = (mshtml.IHTMLDocument2)(m_WB.Document);
				m_FrameCol2 = (mshtml.IHTMLFramesCollection2)m_Doc2.frames;
				m_SelectedFrame = (mshtml.IHTMLWindow2) m_FrameCol2.item(ref m_IndexFrameName);
				m_Doc2 = (mshtml.IHTMLDocument2)m_SelectedFrame.document;
				m_FrameCol2 = (mshtml.IHTMLFramesCollection2)m_Doc2.frames;
				m_SelectedFrame = (mshtml.IHTMLWindow2) m_FrameCol2.item(ref m_ContentFrameName);
				// On failure, the fields keep their last values or stay null. Every per-item
				// lookup in the callers then throws and is skipped.
				m_FrameDoc3 =(mshtml.IHTMLDocument3)m_SelectedFrame.document;
				retVal = true;
			}
			catch
			{
				// do nothing
			}
			
			return retVal;
		}


		/// <summary>
		/// Encrypt the input string using the external encryptor
		/// </summary>
		/// <param name="val">Input string to encrypt</param>
		/// <param name="Reg">RegistryM class</param>
		/// <returns>The encrypted string; when encryption failed an exception is thrown, so the text never goes out in clear.</returns>
		private string encrypt(string val, RegistryM Reg)
		{
			Process proc = null;

			// set working director to bin directory
			Directory.SetCurrentDirectory(Reg.WorkingDir+"bin/");
			string app = Reg.WorkingDir+"bin/se.exe";

			// start encrypting process
			try
			{
				// The value is passed as one quoted command-line argument, so each quote is
				// escaped and the backslashes in front of it are doubled. For example, a\"b
				// becomes a\\\"b and is read back by the encryptor as a\"b.
				string arg = Regex.Replace(val ?? "", @"(\\*)""", @"$1$1\""");
				// Trailing backslashes are doubled so they cannot escape the closing quote added
				// on the next line. For example, c:\dir\ is sent as "c:\dir\\".
				arg = Regex.Replace(arg, @"(\\+)$", @"$1$1");
				// A null value is sent as an empty quoted argument. If the process cannot be
				// started, proc stays null and the method ends in the exception below.
				proc = Process.Start(app, "\""+arg+"\"");
				// Blocks the calling thread until the encryptor exits. ExitCode below can only be
				// read after that.
				while(!proc.HasExited)
				{
					Thread.SpinWait(100);
				}
			}
			catch
			{
				// do nothing
			}

			// Only exit code 0 counts as success. Any other code, or a missing or unreadable
			// output file, falls through to the exception.
			if(proc != null && proc.ExitCode == 0)
			{
				try
				{
					// read encrypted file
					StreamReader sr = new StreamReader(Reg.WorkingDir+"bin/cpr.dccu", true);
					val = sr.ReadToEnd();
					// The output file is deleted after it is read, so a later run that exits 0
					// without writing cannot return this text.
					sr.Close();

					// delete file after use
					try{File.Delete(Reg.WorkingDir+"bin/cpr.dccu");}
					catch{}

					// return encrypted text
					return val;
				}
				catch
				{
					// do nothing
				}
			}

			// the encryptor could not be started, failed or left no output
			throw new ApplicationException("Encryption failed.");
		}


		/// <summary>
		/// Saves get page state in the database.
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="XM"></param>
		/// <param name="IsInit"></param>
		public void SaveGetPageState(Database DB, XmlM XM, bool IsInit)
		{
			// update database here
			try
			{
				// The result is ignored. Each item below is wrapped in its own try, so one missing
				// element skips only that item.
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

				string name, val, outcome, isChecked;

				// update database here
				// loop thru the elements
				for(int x = 0; x<m_MaxElems; x++)
				{
					try
					{
						// grab the attributes from the HTML element
						m_ElemColl = m_FrameDoc3.getElementsByName(m_ChkBoxName+x.ToString());
						m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ChkBoxName+x.ToString(),0));
						// The checkbox is named "cbN" + index. A missing checkbox throws and the
						// whole item is skipped.
						isChecked = m_InputElem.@checked?"1":"0";
						
						// populate 0XFE and 0XFF
						if(x.ToString() == Constants.Constants.BOOT_DEVICE_ID)
						{
							// If the XML file is missing, the boot row is not updated at all and
							// the stored device list is kept.
							if(File.Exists(XM.XmlFile))
							{
								//update database
								try
								{
									m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
									name = m_Elem.innerText;
								}
								catch
								{
									name = "BootDevice";
								}

								// The boot rows store only their name and checkbox state. Their
								// details live in the bootdevice table.
								DB.Update("get", x.ToString(), new string[]{x.ToString(), name, "", "", "", isChecked});
								
								// load the XML into the document
								XmlDocument doc = new XmlDocument();
								doc.XmlResolver = null;
								doc.Load(XM.XmlFile);

								XmlNodeList nlist;
								// On the initial load, devices come from the root list. Otherwise
								// they come from the reply to the get command.
								if(IsInit)
									nlist = doc.SelectNodes(m_InitBootDeviceXPath);
								else
									nlist = doc.SelectNodes(m_BootGetDeviceXPath);
								// The table is dropped and refilled only when the XML has device
								// nodes, so an empty reply keeps the previous list.
								if(nlist.Count > 0)
								{
									DB.Drop("bootdevice");
									XmlNodeReader nreader = null;
									foreach(XmlNode node in nlist)
									{
										nreader = new XmlNodeReader(node);
										nreader.MoveToContent();
										// Each device row takes the checkbox state of the boot
										// row. An attribute missing from the node gives null.
										DB.Insert("bootdevice", new string[]{nreader.GetAttribute("name"), nreader.GetAttribute("index"), nreader.GetAttribute("status"), nreader.GetAttribute("priority"), nreader.GetAttribute("outcome"), nreader.GetAttribute("errorcode"), isChecked, nreader.GetAttribute("isactive")});
									}
								}
							}
						}// end if x == 48
						else if(x.ToString() == Constants.Constants.BOOT_HDD_ID)
						{
							if(File.Exists(XM.XmlFile))
							{
								//update database
								try
								{
									m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
									name = m_Elem.innerText;
								}
								catch
								{
									name = "BootHDD";
								}

								DB.Update("get", x.ToString(), new string[]{x.ToString(), name, "", "", "", isChecked});
								
								// load the XML into the document
								XmlDocument doc = new XmlDocument();
								doc.XmlResolver = null;
								doc.Load(XM.XmlFile);

								XmlNodeList nlist;
								if(IsInit)
									nlist = doc.SelectNodes(m_InitBootHddXPath);
								else
									nlist = doc.SelectNodes(m_GetBootHddXPath);
								if(nlist.Count > 0)
								{
									DB.Drop("boothdd");
									XmlNodeReader nreader = null;
									foreach(XmlNode node in nlist)
									{
										nreader = new XmlNodeReader(node);
										nreader.MoveToContent();
										DB.Insert("boothdd", new string[]{nreader.GetAttribute("name"), nreader.GetAttribute("index"), nreader.GetAttribute("priority"), nreader.GetAttribute("outcome"), nreader.GetAttribute("errorcode"), isChecked, nreader.GetAttribute("isactive")});
									}
								}
							}
						}// end if x == 49
						else
						{
							// get name from the input text
							m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
							name = m_Elem.innerText;
							
							// get value from input textbox
							m_Elem = m_FrameDoc3.getElementById(m_ValueId+x.ToString());
							try
							{
							// Text in "code = description" form is stored as its trimmed code. For
							// example, "1 = Enable" is stored as "1". Text without '=' is stored
							// whole.
							val = (GetEnum(m_Elem.innerText.Trim())!="")?GetEnum(m_Elem.innerText.Trim()):m_Elem.innerText.Trim();
							}
							catch
							{
								val = "";
							}
							
							// get result from the input text
							m_Elem = m_FrameDoc3.getElementById(m_OutcomeId+x.ToString());
							// The fifth column is always "curr" for ordinary rows, and empty for
							// the two boot rows.
							outcome = m_Elem.innerText;
							
							// update the database record
							DB.Update("get", x.ToString(), new string[]{x.ToString(), name, val, outcome, "curr", isChecked});
						}
					}
					catch
					{
						// do nothing
					}//various...		
				}//end for
		}


		/// <summary>
		/// Saves set page state in the database.
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="XM"></param>
		/// <param name="IsInit"></param>
		public void SaveSetPageState(Database DB, XmlM XM, bool IsInit)
		{
			// update database here
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

				string name, val, outcome, isChecked;

				// update database here
				// loop thru the elements
				for(int x = 0; x<m_MaxElems; x++)
				{
					try
					{	
						// grab the attributes from the HTML element
						m_ElemColl = m_FrameDoc3.getElementsByName(m_ChkBoxName+x.ToString());
						m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ChkBoxName+x.ToString(),0));
						isChecked = m_InputElem.@checked?"1":"0";

						// populate 0XFE and 0XFF
						if(x.ToString() == Constants.Constants.BOOT_DEVICE_ID)
						{
							// Here only an empty path skips the boot row. A missing file makes
							// Load throw after the row update, and the rest of this item is
							// skipped.
							if(XM.XmlFile != "")
							{
								//update database
								try
								{
									m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
									name = m_Elem.innerText;
								}
								catch
								{
									name = "BootDevice";
								}
								
								DB.Update("set", x.ToString(), new string[]{x.ToString(), name, "", "", "", isChecked});
								
								// load the XML into the document
								XmlDocument doc = new XmlDocument();
								doc.XmlResolver = null;
								doc.Load(XM.XmlFile);

								XmlNodeList nlist;
								if(IsInit)
									nlist = doc.SelectNodes(m_InitBootDeviceXPath);
								else
									nlist = doc.SelectNodes(m_BootSetDeviceXPath);
								if(nlist.Count > 0)
								{
									DB.Drop("bootdevice");
									XmlNodeReader nreader = null;
									foreach(XmlNode node in nlist)
									{
										nreader = new XmlNodeReader(node);
										nreader.MoveToContent();
										DB.Insert("bootdevice", new string[]{nreader.GetAttribute("name"), nreader.GetAttribute("index"), nreader.GetAttribute("status"), nreader.GetAttribute("priority"), nreader.GetAttribute("outcome"), nreader.GetAttribute("errorcode"), isChecked, nreader.GetAttribute("isactive")});
									}
								}
							}
						}// end if x == 48
						else if(x.ToString() == Constants.Constants.BOOT_HDD_ID)
						{
							if(XM.XmlFile != "")
							{
								//update database
								try
								{
									m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
									name = m_Elem.innerText;
								}
								catch
								{
									// The spelling differs from the get page. CreateXml compares
									// names in lower case, so both map to bootHDD.
									name = "BootHdd";
								}
								
								DB.Update("set", x.ToString(), new string[]{x.ToString(), name, "", "", "", isChecked});
								
								// load the XML into the document
								XmlDocument doc = new XmlDocument();
								doc.XmlResolver = null;
								doc.Load(XM.XmlFile);

								XmlNodeList nlist;
								if(IsInit)
									nlist = doc.SelectNodes(m_InitBootHddXPath);
								else
									nlist = doc.SelectNodes(m_SetBootHddXPath);
								if(nlist.Count > 0)
								{
									DB.Drop("boothdd");
									XmlNodeReader nreader = null;
									foreach(XmlNode node in nlist)
									{
										nreader = new XmlNodeReader(node);
										nreader.MoveToContent();
										DB.Insert("boothdd", new string[]{nreader.GetAttribute("name"), nreader.GetAttribute("index"), nreader.GetAttribute("priority"), nreader.GetAttribute("outcome"), nreader.GetAttribute("errorcode"), isChecked, nreader.GetAttribute("isactive")});
									}
								}
							}
						}// end if x == 49
						else
						{
							// get name from the input text
							m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
							name = m_Elem.innerText;
							
							// get value from input textbox or dropdown
							// test if this exists
							try
							{
								// try dropdown
								m_ElemColl = m_FrameDoc3.getElementsByName(m_DropDownName+x.ToString());
								m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_DropDownName+x.ToString(),0));
								// A dropdown whose selected value has no '=' is stored as "",
								// because GetEnum returns "" then.
								val = GetEnum(m_SelectElem.value.Trim());
							}
							catch
							{
								try
								{
									// try textarea
									m_ElemColl = m_FrameDoc3.getElementsByName(m_TextAreaName+x.ToString());
									// Each lookup that finds no element throws when read, and that
									// exception is what moves on to the next kind of control.
									m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_TextAreaName+x.ToString(),0));
									val = m_InputElem.value.ToString();
								}
								catch
								{
									// try input
									m_Elem = m_FrameDoc3.getElementById(m_ValueId+x.ToString());
									try
									{
										// "Not settable", in any case, is stored as the <No Value>
										// marker so the populate methods leave the cell as it is.
										if(m_Elem.innerText.ToLower() != m_NotSettableText.ToLower())
										{
											string enumStr = GetEnum(m_Elem.innerText.Trim());
											// Text without '=' is kept untrimmed here, unlike the
											// get page.
											val=(enumStr=="")?m_Elem.innerText:enumStr;
										}
										else
										{
											val=m_SetNotSettable;
										}
									}
									catch
									{
										val="";
									}
								}
							}
							
							// get result from the input text
							m_Elem = m_FrameDoc3.getElementById(m_OutcomeId+x.ToString());
							outcome = m_Elem.innerText;
							
							// update the database record
							DB.Update("set", x.ToString(), new string[]{x.ToString(), name, val, outcome, "curr", isChecked});
						}
					}
					catch
					{
						// do nothing
					}//various...		
				}//end for
		}
		

		/// <summary>
		/// Saves actions page cookie state.
		/// </summary>
		/// <param name="DB"></param>
		public void SaveActionsPageState(Database DB)
		{
			// update database here
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

				string name, val, isChecked;

				// update database here
				// loop thru the elements
				for(int x = 0; x<m_MaxElems; x++)
				{
					try
					{
						// grab the attributes from the HTML element
						m_ElemColl = m_FrameDoc3.getElementsByName(m_ActionChkBoxName+x.ToString());
						m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ActionChkBoxName+x.ToString(),0));
						isChecked = m_InputElem.@checked?"1":"0";
						
						// get name from the input text
						m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
						name = m_Elem.innerText;
						
						// get value from input textbox
						if(x==m_IndexOfFEH)
						{
							// Only action 0 has a text area. Every other action stores "na" as its
							// value.
							m_ElemColl = m_FrameDoc3.getElementsByName(m_ActionTextAreaName+x.ToString());
							m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ActionTextAreaName+x.ToString(),0));
							val = m_InputElem.value.ToString();
						}
						else
						{
							val = "na";
						}

						// update the database record
						DB.Update("actions", x.ToString(), new string[]{x.ToString(), name, val, isChecked});
					}
					catch
					{
						// do nothing
					}//various...		
				}//end for
		}


		/// <summary>
		///  Populates the Get page.
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="XM"></param>
		public void PopulateGetPage(Database DB, XmlM XM)
		{
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

			// set control status for boot device and HDD
			bool isChecked = false;

			// read from the database and populate the cookie HTML
			for(int x=0; x<m_MaxElems; x++)
			{
				try
				{
					m_ElemColl = m_FrameDoc3.getElementsByName(m_ChkBoxName+x.ToString());
					m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ChkBoxName+x.ToString(),0));

					// A stored state other than "1", including a missing one, leaves the box
					// unchecked.
					m_InputElem.@checked = DB.Select("get", x.ToString(), "ischecked")=="1";
					isChecked = m_InputElem.@checked;

					// populate boot device and hdd
					if(x.ToString() == Constants.Constants.BOOT_DEVICE_ID)
					{
						int indx = 0;
						string indxStr = "";

						//remove the existing options
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevDeviceName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevDeviceName,0));

						// Options are removed from the last index down, so earlier indices do not
						// shift during removal.
						indx = m_SelectElem.length - 1;
						for(; indx >= 0; indx--)
						{
							m_SelectElem.remove(indx);
						}

						// add the devices
						for(indx = 0; indx < DB.Count("bootdevice"); indx++)
						{
							// create new option 
							m_Elem = m_Doc2.createElement("option");
							m_OptionElem = (mshtml.IHTMLOptionElement) m_Elem;

							indxStr = DB.Select("bootdevice", indx.ToString(), "index");

							// format the index to be a little more user friendly
							if(indxStr != "-")
							{
								// The index "-" means the device has none, and the name is shown
								// alone. Otherwise name "USB" with index "2" shows as "USB (#2)".
								m_OptionElem.text = DB.Select("bootdevice", indx.ToString(), "name")+" (#"+indxStr+")";
							}
							else
							{
								m_OptionElem.text = DB.Select("bootdevice", indx.ToString(), "name");
							}

							// add the option value
							m_SelectElem.add((mshtml.IHTMLElement)m_OptionElem, null);
						}

						// enable the device dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;

						// populate and display the possibly select values of the status dropdown in hex and the selection described in alpha
						m_Elem = m_FrameDoc3.getElementById(m_BDevStatusId);
						// The details come from row 0, matching the first option, which a refilled
						// dropdown shows. A <No Value> status leaves the cell unchanged.
						if(DB.Select("bootdevice", "0", "status").ToLower() != m_SetNotSettable.ToLower())
						{
							string dispVal = DB.Select("bootdevice", "0", "status");
							// Only "0" shows as disabled. Any other stored status shows as "1 =
							// Enable".
							m_Elem.innerText=(dispVal=="0")?"0 = Disable":"1 = Enable";
						}


						// populate and display the priority
						m_Elem = m_FrameDoc3.getElementById(m_BDevPriorityId);
						if(DB.Select("bootdevice", "0", "priority").ToLower() != m_SetNotSettable.ToLower())
						{
							m_Elem.innerText = DB.Select("bootdevice", "0", "priority");
						}

						// populate the result according to the returned value
						m_Elem = m_FrameDoc3.getElementById(m_BDevOutcomeId);
						// ProcessOutcome gives markup only for ok, fail and n/a. Any other outcome
						// is shown as plain text.
						string procRes = ProcessOutcome(DB.Select("bootdevice", "0", "outcome"), DB.Select("bootdevice", "0", "errorcode"));
						if(procRes != "")
						{
							m_Elem.innerHTML = procRes;
						}
						else
						{
							m_Elem.innerText = DB.Select("bootdevice", "0", "outcome");
						}
					}
					else if(x.ToString() == Constants.Constants.BOOT_HDD_ID)
					{
						int indx = 0;
						string indxStr = "";

						//remove the existing options
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddDeviceName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddDeviceName,0));

						indx = m_SelectElem.length - 1;
						for(; indx >= 0; indx--)
						{
							m_SelectElem.remove(indx);
						}

						// add the devices
						for(indx = 0; indx < DB.Count("boothdd"); indx++)
						{
							// create new option 
							m_Elem = m_Doc2.createElement("option");
							m_OptionElem = (mshtml.IHTMLOptionElement) m_Elem;

							indxStr = DB.Select("boothdd", indx.ToString(), "index");

							// format the index to be a little more user friendly
							if(indxStr != "-")
							{
								m_OptionElem.text = DB.Select("boothdd", indx.ToString(), "name")+" (#"+indxStr+")";
							}
							else
							{
								m_OptionElem.text = DB.Select("boothdd", indx.ToString(), "name");
							}

							// add the option value
							m_SelectElem.add((mshtml.IHTMLElement)m_OptionElem, null);
						}

						// enable the device dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;

						// populate and display the priority
						m_Elem = m_FrameDoc3.getElementById(m_BHddPriorityId);
						if(DB.Select("boothdd", "0", "priority").ToLower() != m_SetNotSettable.ToLower())
						{
							m_Elem.innerText = DB.Select("boothdd", "0", "priority");
						}

						// populate the result according to the returned value
						m_Elem = m_FrameDoc3.getElementById(m_BHddOutcomeId);
						string procRes = ProcessOutcome(DB.Select("boothdd", "0", "outcome"), DB.Select("boothdd", "0", "errorcode"));
						if(procRes != "")
						{
							m_Elem.innerHTML = procRes;
						}
						else
						{
							m_Elem.innerText = DB.Select("boothdd", "0", "outcome");
						}
					}
					else
					{
						// populate value
						m_Elem = m_FrameDoc3.getElementById(m_ValueId+x.ToString());
						// MapGetValue returns the full "code = description" entry from the XML.
						// With no match, the stored code is shown trimmed.
						string temp = MapGetValue(DB.Select("get", x.ToString(), "value"), DB.Select("get", x.ToString(), "name"), XM);
						m_Elem.innerText = (temp != "")?temp:DB.Select("get", x.ToString(), "value").Trim();

						// populate and format the result according to the returned value
						m_Elem = m_FrameDoc3.getElementById(m_OutcomeId+x.ToString());
						string procRes = ProcessOutcome(DB.Select("get", x.ToString(), "outcome"), DB.Select("get", x.ToString(), "errorcode"));
						if(procRes != "")
						{
							m_Elem.innerHTML = procRes;
						}
						else
						{
							m_Elem.innerText = DB.Select("get", x.ToString(), "outcome");
						}
					}
				}//end try
				catch
				{
					// do nothing
				}
			}//end for
				
		}


		/// <summary>
		///  Populates the Set page.
		/// </summary>
		/// <param name="DB"></param>
		/// <param name="XM"></param>
		public void PopulateSetPage(Database DB, XmlM XM)
		{
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

			// set control status for boot device and HDD
			bool isChecked = false;

			// read from the database and populate the cookie HTML
			for(int x=0; x<m_MaxElems; x++)
			{
				try
				{
					m_ElemColl = m_FrameDoc3.getElementsByName(m_ChkBoxName+x.ToString());
					m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ChkBoxName+x.ToString(),0));
					
					m_InputElem.@checked = DB.Select("set", x.ToString(), "ischecked")=="1";
					isChecked = m_InputElem.@checked;

					// populate boot device and hdd
					if(x.ToString() == Constants.Constants.BOOT_DEVICE_ID)
					{
						int indx = 0;
						string indxStr = "";
						
						//remove the existing options
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevDeviceName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevDeviceName,0));

						indx = m_SelectElem.length - 1;
						for(; indx >= 0; indx--)
						{
							m_SelectElem.remove(indx);
						}

						// add the devices
						for(indx = 0; indx < DB.Count("bootdevice"); indx++)
						{
							// create new option 
							m_Elem = m_Doc2.createElement("option");
							m_OptionElem = (mshtml.IHTMLOptionElement) m_Elem;

							indxStr = DB.Select("bootdevice", indx.ToString(), "index");

							// format the index to be a little more user friendly
							if(indxStr != "-")
							{
								m_OptionElem.text = DB.Select("bootdevice", indx.ToString(), "name")+" (#"+indxStr+")";
							}
							else
							{
								m_OptionElem.text = DB.Select("bootdevice", indx.ToString(), "name");
							}

							// add the option value
							m_SelectElem.add((mshtml.IHTMLElement)m_OptionElem, null);
						}

						// enable the dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;

						// select device status
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevStatusName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevStatusName,0));

						if(DB.Select("bootdevice", "0", "status").ToLower() != m_SetNotSettable.ToLower())
						{
							// Status option i is taken to stand for status value i. A non-numeric
							// status throws and skips the rest of this item.
							m_SelectElem.selectedIndex = Convert.ToInt32(DB.Select("bootdevice", "0", "status"));
						}

						// enable the dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;


						// populate the priority
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevPriorityName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevPriorityName,0));
					
						//remove existing options
						indx = m_SelectElem.length - 1;
						for(; indx >= 0; indx--)
						{
							m_SelectElem.remove(indx);
						}

						// add the options
						for(indx = 0; indx < DB.Count("bootdevice"); indx++)
						{
							// create new option 
							m_Elem = m_Doc2.createElement("option");
							m_OptionElem = (mshtml.IHTMLOptionElement) m_Elem;
							// One priority option is added per device, in table order, so option i
							// matches device row i. Correspond relies on this.
							m_OptionElem.text = DB.Select("bootdevice", indx.ToString(), "priority");

							// add the option value
							m_SelectElem.add((mshtml.IHTMLElement)m_OptionElem, null);
						}

						// enable the dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;

						// populate the result according to the returned value
						m_Elem = m_FrameDoc3.getElementById(m_BDevOutcomeId);
						string procRes = ProcessOutcome(DB.Select("bootdevice", "0", "outcome"), DB.Select("bootdevice", "0", "errorcode"));
						if(procRes != "")
						{
							m_Elem.innerHTML = procRes;
						}
						else
						{
							m_Elem.innerText = DB.Select("bootdevice", "0", "outcome");
						}
					}
					else if(x.ToString() == Constants.Constants.BOOT_HDD_ID)
					{
						int indx = 0;
						string indxStr = "";

						//remove the existing options
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddDeviceName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddDeviceName,0));

						indx = m_SelectElem.length - 1;
						for(; indx >= 0; indx--)
						{
							m_SelectElem.remove(indx);
						}

						// add the devices
						for(indx = 0; indx < DB.Count("boothdd"); indx++)
						{
							// create new option 
							m_Elem = m_Doc2.createElement("option");
							m_OptionElem = (mshtml.IHTMLOptionElement) m_Elem;

							indxStr = DB.Select("boothdd", indx.ToString(), "index");

							// format the index to be a little more user friendly
							if(indxStr != "-")
							{
								m_OptionElem.text = DB.Select("boothdd", indx.ToString(), "name")+" (#"+indxStr+")";
							}
							else
							{
								m_OptionElem.text = DB.Select("boothdd", indx.ToString(), "name");
							}

							// add the option value
							m_SelectElem.add((mshtml.IHTMLElement)m_OptionElem, null);
						}

						// enable the dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;

						// populate the boothdd priority
						m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddPriorityName);
						m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddPriorityName,0));
					
						//remove existing options
						indx = m_SelectElem.length - 1;
						for(; indx >= 0; indx--)
						{
							m_SelectElem.remove(indx);
						}

						// add the options
						for(indx = 0; indx < DB.Count("boothdd"); indx++)
						{
							// create new option 
							m_Elem = m_Doc2.createElement("option");
							m_OptionElem = (mshtml.IHTMLOptionElement) m_Elem;

							// The hdd priority "-" is shown as the <No Value> marker. Device
							// priorities are shown as stored.
							if(DB.Select("boothdd", indx.ToString(), "priority").ToLower() != "-")
							{
								m_OptionElem.text = DB.Select("boothdd", indx.ToString(), "priority");
							}
							else
							{
								m_OptionElem.text = m_SetNotSettable;
							}

							// add the option value
							m_SelectElem.add((mshtml.IHTMLElement)m_OptionElem, null);
						}

						// enable the dropdown depending on the isChecked state
						m_SelectElem.disabled = !isChecked;

						// populate the result according to the returned value
						m_Elem = m_FrameDoc3.getElementById(m_BHddOutcomeId);
						string procRes = ProcessOutcome(DB.Select("boothdd", "0", "outcome"), DB.Select("boothdd", "0", "errorcode"));
						if(procRes != "")
						{
							m_Elem.innerHTML = procRes;
						}
						else
						{
							m_Elem.innerText = DB.Select("boothdd", "0", "outcome");
						}
					}
					else
					{
						try
						{
							// get name from the input text
							m_ElemColl = m_FrameDoc3.getElementsByName(m_DropDownName+x.ToString());
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_DropDownName+x.ToString(),0));

							// The index is the position of the matching value node in the XML,
							// which is taken to match the option order.
							int indxVal = MapGetIndex(DB.Select("set", x.ToString(), "value"), DB.Select("set", x.ToString(), "name"), XM);
							
							// With no match, the first option is selected.
							m_SelectElem.selectedIndex = (indxVal != -1)?indxVal:0;
							m_SelectElem.disabled = !isChecked;
						}
						catch
						{
							// maybe this is the autotag 0074h?
							try
							{
								m_ElemColl = m_FrameDoc3.getElementsByName(m_TextAreaName+x.ToString());
								m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_TextAreaName+x.ToString(),0));

								m_InputElem.value = DB.Select("set", x.ToString(), "value");
								m_InputElem.disabled = !isChecked;
							}
							catch
							{
								// populate value
								m_Elem = m_FrameDoc3.getElementById(m_ValueId+x.ToString());
								string temp = MapGetValue(DB.Select("set", x.ToString(), "value"), DB.Select("set", x.ToString(), "name"), XM);

								if(temp != "")
								{
									// A stored <No Value> marker leaves the existing cell text as
									// it is.
									m_Elem.innerText = temp;
								}
								else if(DB.Select("set", x.ToString(), "value").Trim() != m_SetNotSettable)
								{
									m_Elem.innerText = DB.Select("set", x.ToString(), "value").Trim();
								}

								// put the autopopulate button when name equals Settings Tag
								if(x.ToString() == Constants.Constants.SERVICE_TAG_ID && DB.Select("set", x.ToString(), "value") != m_SetNotSettable)
								{
									// Only for the SERVICE_TAG_ID item with a settable value. The
									// link markup is appended to the name cell's HTML.
									m_Elem2 = m_FrameDoc3.getElementById(m_NameId+x.ToString());
									m_Elem2.innerHTML += m_AutoPopulate;
								}
							}
						}

						// populate and format the result according to the returned value
						m_Elem = m_FrameDoc3.getElementById(m_OutcomeId+x.ToString());
						string procRes = ProcessOutcome(DB.Select("set", x.ToString(), "outcome"), DB.Select("set", x.ToString(), "errorcode"));
						if(procRes != "")
						{
							m_Elem.innerHTML = procRes;
						}
						else
						{
							m_Elem.innerText = DB.Select("set", x.ToString(), "outcome");
						}
					}
				}//end try
				catch
				{
					// do nothing
				}
			}//end for
		}


		/// <summary>
		/// Populates the Actions page.
		/// </summary>
		/// <param name="DB"></param>
		public void PopulateActionsPage(Database DB)
		{
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

			// read from the database and populate the cookie HTML
			bool isChecked = false;
			for(int x=0; x<m_MaxElems; x++)
			{
				try
				{
					m_ElemColl = m_FrameDoc3.getElementsByName(m_ActionChkBoxName+x.ToString());
					m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ActionChkBoxName+x.ToString(),0));
					m_InputElem.@checked = DB.Select("actions", x.ToString(), "ischecked")=="1";
					isChecked = m_InputElem.@checked;

					// get name from the input text
					m_Elem = m_FrameDoc3.getElementById(m_NameId+x.ToString());
					// The stored name is encoded, so markup in it shows as text inside the bold
					// tag.
					m_Elem.innerHTML = "<b>"+WebUtility.HtmlEncode(DB.Select("actions", x.ToString(), "name") ?? "")+"</b>";

					// get value from input textbox
					if(x==m_IndexOfFEH)
					{
						m_ElemColl = m_FrameDoc3.getElementsByName(m_ActionTextAreaName+x.ToString());
						m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ActionTextAreaName+x.ToString(),0));
						m_InputElem.value = DB.Select("actions", x.ToString(), "value");

						// The text area is only ever enabled here, never disabled.
						if(isChecked)
						{
							m_InputElem.disabled = false;
						}
					}
				}//end try
				catch
				{
					// do nothing
				}
			}//end for
		}


		/// <summary>
		/// Function to see if a given section of the UI has any of its check boxes checked or not.
		/// </summary>
		/// <param name="tableType">DB table corresponding to the section of the UI being checked for changes(get, set or actions).</param>
		/// <param name="DB">The database object through which we're accessing the application db.</param>
		/// <returns></returns>
		public bool IsAnyPropChecked(string tableType, Database DB)
		{
			bool retVal = false;
			int itemCount = -1;

			// Any other table name returns false. The search stops at the first row stored as "1".
			switch(tableType.ToLower())
			{
				case "get":
				case "set":
					// Indices 0 to count-1 are read from the page table only, but the count
					// includes both boot tables.
					itemCount = (DB.Count(tableType)+DB.Count("bootdevice")+DB.Count("boothdd"));
					for(int indx = 0; indx < itemCount; indx++)
					{
						retVal = retVal || DB.Select(tableType, indx.ToString(), "ischecked") == "1";
						
						if(retVal)
						{
							break;
						}
					}
					break;
				case "actions":
					itemCount = DB.Count(tableType);
					for(int indx = 0; indx < itemCount; indx++)
					{
						retVal = retVal || DB.Select(tableType, indx.ToString(), "ischecked") == "1";
						
						if(retVal)
						{
							break;
						}
					}
					break;
			}
			
			
			return retVal;
		}


		/// <summary>
		/// The function to see if any of the TextBox.text, DropDown.SelectedItem or TextArea.Text
		/// correspond to item in the Database.This function will be called on an onChange event for the 
		/// TextBox, the onSelect event for the DropDown and the onChange event for the TextArea.
		/// </summary>
		/// <param name="PageName">The page to be checked get, set or actions.</param>
		/// <param name="PropName">The property name, itemIds in HTML.</param>
		/// <param name="DB">The database object through which we're accessing the application db.</param>
		/// <returns></returns>
		public bool Correspond(string PageName, string PropName, Database DB )
		{
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

			// Unlike the populate methods, failures in the switch below are not caught and reach
			// the caller.
			string selIndex = "";
			string status = "";
			string priority = "";
			string outcome = "";
			string errorcode = "";

			bool hasCOR = false;
			
			// Only the PropName values "bd" and "bhdd" do anything. The selected option index is
			// used as the table row key, since options were added in row order.
			switch(PageName.ToLower())
			{
				case "get":
					// boot device
					switch(PropName.ToLower())
					{
						case "bd":
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevDeviceName);
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevDeviceName,0));
							// With nothing selected, selectedIndex is -1 and row "-1" is looked
							// up.
							selIndex = m_SelectElem.selectedIndex.ToString();

							status = DB.Select("bootdevice", selIndex, "status");
							priority = DB.Select("bootdevice", selIndex, "priority");
							outcome = DB.Select("bootdevice", selIndex, "outcome");
							errorcode = DB.Select("bootdevice", selIndex, "errorcode");

							m_Elem = m_FrameDoc3.getElementById(m_BDevStatusId);
							if(status.ToLower()!=m_SetNotSettable.ToLower())
							{
								m_Elem.innerText=(status=="0")?"0 = Disable":"1 = Enable";
							}


							// populate and display the priority
							m_Elem = m_FrameDoc3.getElementById(m_BDevPriorityId);
							if(priority.ToLower()!=m_SetNotSettable.ToLower())
							{
								m_Elem.innerText = priority;
							}

							// populate the result according to the returned value
							m_Elem = m_FrameDoc3.getElementById(m_BDevOutcomeId);
							string procRes = ProcessOutcome(outcome, errorcode);
							if(procRes != "")
							{
								m_Elem.innerHTML = procRes;
							}
							else
							{
								m_Elem.innerText = outcome;
							}
							break;
						case "bhdd":
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddDeviceName);
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddDeviceName,0));
							selIndex = m_SelectElem.selectedIndex.ToString();

							priority = DB.Select("boothdd", selIndex, "priority");
							outcome = DB.Select("boothdd", selIndex, "outcome");
							errorcode = DB.Select("boothdd", selIndex, "errorcode");

							// populate and display the priority
							m_Elem = m_FrameDoc3.getElementById(m_BHddPriorityId);
							if(priority.ToLower()!=m_SetNotSettable.ToLower())
							{
								m_Elem.innerText = priority;
							}

							// populate the result according to the returned value
							m_Elem = m_FrameDoc3.getElementById(m_BHddOutcomeId);
							string procRes2 = ProcessOutcome(outcome, errorcode);
							if(procRes2 != "")
							{
								m_Elem.innerHTML = procRes2;
							}
							else
							{
								m_Elem.innerText = outcome;
							}
							break;
					} // end GET switch
					break;
				case "set":
					// boot device
					switch(PropName.ToLower())
					{
						case "bd":
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevDeviceName);
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevDeviceName,0));
							selIndex = m_SelectElem.selectedIndex.ToString();

							status = DB.Select("bootdevice", selIndex, "status");
							outcome = DB.Select("bootdevice", selIndex, "outcome");
							errorcode = DB.Select("bootdevice", selIndex, "errorcode");

							// select device status
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevStatusName);
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevStatusName,0));

							if(status.ToLower()!=m_SetNotSettable.ToLower())
							{
								m_SelectElem.selectedIndex = Convert.ToInt32(status);
							}


							// populate the priority
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevPriorityName);
							// The set page priority dropdown has one option per device in the same
							// order, so it takes the device's index.
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevPriorityName,0));

							// population option
							m_SelectElem.selectedIndex = Convert.ToInt32(selIndex);


							// populate the result according to the returned value
							m_Elem = m_FrameDoc3.getElementById(m_BDevOutcomeId);
							string procRes = ProcessOutcome(outcome, errorcode);
							if(procRes != "")
							{
								m_Elem.innerHTML = procRes;
							}
							else
							{
								m_Elem.innerText = outcome;
							}
							break;
						case "bhdd":
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddDeviceName);
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddDeviceName,0));
							selIndex = m_SelectElem.selectedIndex.ToString();

							outcome = DB.Select("boothdd", selIndex, "outcome");
							errorcode = DB.Select("boothdd", selIndex, "errorcode");

							// populate the priority
							m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddPriorityName);
							m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddPriorityName,0));

							// populate the option
							m_SelectElem.selectedIndex = Convert.ToInt32(selIndex);

							// populate the result according to the returned value
							m_Elem = m_FrameDoc3.getElementById(m_BHddOutcomeId);
							string procRes2 = ProcessOutcome(outcome, errorcode);
							if(procRes2 != "")
							{
								m_Elem.innerHTML = procRes2;
							}
							else
							{
								m_Elem.innerText = outcome;
							}
							break;
					} // end SET switch
					break;
			}

			return hasCOR;
		}


		/// <summary>
		/// Writes all the checked data out to the command.xml file to be sent to the client to be executed
		/// on one or more systems.
		/// </summary>
		/// <param name="PageName">
		/// Which Package page is making the call to create the xml to be executed.
		/// </param>
		/// <param name="DB">The database object through which we're accessing the application db.</param>
		/// <param name="Reg">RegistryM class</param>
		/// <param name="fn">The downloaded file name</param>
		/// <returns>Command.xml</returns>
		public string CreateXml(string PageName, Database DB, RegistryM Reg, out string fn)
		{
			fn = "";

			switch(PageName.ToLower())
			{
				case "get":
				case "set":
					try
					{
						InitMshtmlElements();
					}
					catch
					{
						// do nothing
					}

					//  Get counts and stuff for all 3
					bool isAnyGetChecked = false;
					bool isAnySetChecked = false;

					isAnyGetChecked = IsAnyPropChecked("get", DB);
					isAnySetChecked = IsAnyPropChecked("set", DB);

					// Both the get and the set tables are examined whatever PageName is. The file
					// receives a get command, a set command, or both.
					if(isAnyGetChecked || isAnySetChecked)
					{
						BuildCommandXmlPath();
						InitOutXml();
					}

					if(isAnyGetChecked)
					{
						string name = "";
						// Indices 0 to count-1 are read from the get table only, but the count
						// includes the boot device and boot HDD tables.
						int itemCnt = (DB.Count("get")+DB.Count("boothdd")+DB.Count("bootdevice"));

						try
						{
							// Write 'get' command
							m_XWriter.WriteStartElement("command");
							m_XWriter.WriteAttributeString("name", "get");

							for(int indx=0; indx<itemCnt; indx++)
							{
								if(DB.Select("get", indx.ToString(), "ischecked")=="1")
								{
									// name
									name = DB.Select("get", indx.ToString(), "name");

									// The save methods store these rows under names such as
									// BootDevice and BootHdd. Comparing in lower case maps every
									// spelling to the element names the client expects.
									if(name.ToLower()=="bootdevice")
									{
										name = "bootDevice";
									}
									else if(name.ToLower()=="boothdd")
									{
										name = "bootHDD";
									}

									m_XWriter.WriteStartElement("property");
									m_XWriter.WriteAttributeString("name", name);

									m_XWriter.WriteEndElement();
								}
							}
							// end 'get' command
							m_XWriter.WriteEndElement();
						}
						catch
						{
							// do nothing
						}
					}

					if(isAnySetChecked)
					{
						string name = "";
						string val = "";
						string index = "";
						string status = "";
						string priority = "";

						bool isBootDevice = false;
						bool isBootHdd = false;

						int itemCnt = (DB.Count("set")+DB.Count("boothdd")+DB.Count("bootdevice"));

						try
						{
							//write the set command
							m_XWriter.WriteStartElement("command");
							m_XWriter.WriteAttributeString("name", "set");

							string cmosConfigPwd = null;
							string bootPasswd = null;

							for(int indx=0; indx<itemCnt; indx++)
							{
								if(DB.Select("set", indx.ToString(), "ischecked")=="1")
								{
									// Once a later checked row with a higher index is reached,
									// these flags are reset. The boot rows are saved at
									// BOOT_DEVICE_ID and BOOT_HDD_ID, so each flag is true only
									// during its own row's pass.
									if(indx > Convert.ToInt32(Constants.Constants.BOOT_DEVICE_ID))
									{
										isBootDevice = false;
									}

									if(indx > Convert.ToInt32(Constants.Constants.BOOT_HDD_ID))
									{
										isBootHdd = false;
									}

									// name
									name = DB.Select("set", indx.ToString(), "name");
									val = DB.Select("set", indx.ToString(), "value");

									// Any row whose lowercased name contains the CMOS or boot
									// password key is captured here in clear for the password
									// dialog. If several rows match, the last checked one wins.
									if(name.ToLower().IndexOf(m_CMOSName)>-1)
									{
										cmosConfigPwd = val;
									}

									if(name.ToLower().IndexOf(BOOT_PASSWORD)>-1)
									{
										bootPasswd = val;
									}
									
									if(name.ToLower() == "bootdevice")
									{
										isBootDevice = true;
										
										name = "bootDevice";
										m_XWriter.WriteStartElement("property");
										m_XWriter.WriteAttributeString("name", name);

										if(PageName.ToLower()=="set")
										{
											// device
											m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevDeviceName);
											m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevDeviceName,0));

											// The device dropdown was filled in table order, so
											// its selected index is also the bootdevice row key.
											name = DB.Select("bootdevice", m_SelectElem.selectedIndex.ToString(), "name");
											index = DB.Select("bootdevice", m_SelectElem.selectedIndex.ToString(), "index");

											// status
											m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevStatusName);
											m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevStatusName,0));
											
											// item(i, i) returns the selected option itself. Its
											// text, not its value, is what gets written.
											m_OptionElem = (mshtml.IHTMLOptionElement) (m_SelectElem.item(m_SelectElem.selectedIndex, m_SelectElem.selectedIndex));

											status = m_OptionElem.text;
											// Status options show "code = description". Only the
											// trimmed code is written, so "1 = Enable" becomes
											// "1".
											if(status.IndexOf("=") > -1)
											{
												string [] pa = status.Split(new char[]{'='});
												if(pa.Length > 0)
												{
													status = pa[pa.GetLowerBound(0)].Trim();
												}
											}

											// priority
											m_ElemColl = m_FrameDoc3.getElementsByName(m_BDevPriorityName);
											m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BDevPriorityName,0));
											
											m_OptionElem = (mshtml.IHTMLOptionElement) (m_SelectElem.item(m_SelectElem.selectedIndex, m_SelectElem.selectedIndex));
											
											priority = m_OptionElem.text;
											

											// A device entry is written only when every attribute
											// is non-empty. Otherwise the property element is left
											// with no device.
											if(name != "" && index != "" && status != "" && priority != "")
											{
												// dev
												m_XWriter.WriteStartElement("device");
												m_XWriter.WriteAttributeString("name", name);
												m_XWriter.WriteAttributeString("index", index);
												m_XWriter.WriteAttributeString("status", status);
												m_XWriter.WriteAttributeString("priority", priority);
												m_XWriter.WriteEndElement();
											}
										}
										else if(PageName.ToLower() == "get")
										{
											// The get page has no editable boot dropdowns, so
											// every stored device is written as it was read.
											for(int xx = 0; xx < DB.Count("bootdevice"); xx++)
											{
												name = DB.Select("bootdevice", xx.ToString(), "name");
												index = DB.Select("bootdevice", xx.ToString(), "index");
												status = DB.Select("bootdevice", xx.ToString(), "status");
												priority = DB.Select("bootdevice", xx.ToString(), "priority");
												
												if(name != "" && index != "" && status != "" && priority != "")
												{
													// dev
													m_XWriter.WriteStartElement("device");
													m_XWriter.WriteAttributeString("name", name);
													m_XWriter.WriteAttributeString("index", index);
													m_XWriter.WriteAttributeString("status", status);
													m_XWriter.WriteAttributeString("priority", priority);
													m_XWriter.WriteEndElement();
												}
											}
										}
										
										// bootdevice
										m_XWriter.WriteEndElement();
									}
									else if(name.ToLower() == "boothdd")
									{
										isBootHdd = true;

										name = "bootHDD";
										m_XWriter.WriteStartElement("property");
										m_XWriter.WriteAttributeString("name", name);
										
										if(PageName.ToLower()=="set")
										{
											// populate the dropdown with items from device list
											m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddDeviceName);
											m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddDeviceName,0));

											name = DB.Select("boothdd", m_SelectElem.selectedIndex.ToString(), "name");
											index = DB.Select("boothdd", m_SelectElem.selectedIndex.ToString(), "index");

											// populate the priority
											m_ElemColl = m_FrameDoc3.getElementsByName(m_BHddPriorityName);
											m_SelectElem = (mshtml.IHTMLSelectElement) (m_ElemColl.item(m_BHddPriorityName,0));
						
											m_OptionElem = (mshtml.IHTMLOptionElement) (m_SelectElem.item(m_SelectElem.selectedIndex, m_SelectElem.selectedIndex));
											
											priority = m_OptionElem.text;

											if(name != "" && index != "" && priority != "")
											{
												// hdd
												m_XWriter.WriteStartElement("device");
												m_XWriter.WriteAttributeString("name", name);
												m_XWriter.WriteAttributeString("index", index);
												m_XWriter.WriteAttributeString("priority", priority);
												m_XWriter.WriteEndElement();
											}
										}
										else if(PageName.ToLower() == "get")
										{
											for(int xx = 0; xx < DB.Count("boothdd"); xx++)
											{
												name = DB.Select("boothdd", xx.ToString(), "name");
												index = DB.Select("boothdd", xx.ToString(), "index");
												priority = DB.Select("boothdd", xx.ToString(), "priority");

												if(name != "" && index != "" && priority != "")
												{
													// dev
													m_XWriter.WriteStartElement("device");
													m_XWriter.WriteAttributeString("name", name);
													m_XWriter.WriteAttributeString("index", index);
													m_XWriter.WriteAttributeString("priority", priority);
													m_XWriter.WriteEndElement();
												}
											}
										}
										
										// boothdd
										m_XWriter.WriteEndElement();
									}


									// The boot rows already wrote their property element above,
									// and the flags keep them from being written a second time as
									// a plain name/value property.
									if(!isBootDevice && !isBootHdd)
									{
										m_XWriter.WriteStartElement("property");
										m_XWriter.WriteAttributeString("name", name);

										if(name.ToLower().IndexOf(m_CMOSName)>-1 || name.ToLower().IndexOf(BOOT_PASSWORD)>-1)
										{
											// If encryption fails, encrypt throws and the catch
											// below closes the file and returns "". A clear
											// password is never written as the value.
											val = encrypt(val, Reg);
										}

										m_XWriter.WriteAttributeString("value", val);
										m_XWriter.WriteEndElement();
									}
								}
							}

							// Get and validate the passwords

							CMOSPwd pwd = new CMOSPwd(cmosConfigPwd, bootPasswd);
							// The dialog always runs once the set rows are written, even when
							// neither password row was checked; then it receives nulls.
							DialogResult dr = pwd.ShowDialog();

							if(dr == DialogResult.OK)
							{
								authString = pwd.AuthPassword;

								// The set command is closed only on OK, so Authenticate is written
								// as a sibling command after it, not inside it.
								m_XWriter.WriteEndElement();	// end set element

								// write authenticate
								m_XWriter.WriteStartElement("command");
								m_XWriter.WriteAttributeString("name", "Authenticate");
								m_XWriter.WriteAttributeString("value", encrypt(authString, Reg));
								m_XWriter.WriteEndElement();
							}
							else
							{
								// On cancel, CloseOutXml still closes the root and writes the file
								// to disk, but an empty return means the caller gets no path.
								CloseOutXml();
								return "";
							}
						}
						catch
						{
							// a command file that stops part way is not handed on
							CloseOutXml();
							MessageBox.Show("Create package failed.", "Error Occured", MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return "";
						}
					}
					break;
				case "actions":
					try
					{
						InitMshtmlElements();
					}
					catch
					{
						// do nothing
					}

					// The writer is opened only when an action is checked; the code below relies
					// on that to make the closing call fail when none is.
					if(IsAnyPropChecked("actions", DB))
					{
						BuildCommandXmlPath();
						InitOutXml();
					}

					string actionName = "";
					string flashUrl = "";
					int actionCnt = DB.Count("actions");
					// If no action is checked, the writer was not reopened. Writing to the writer
					// left closed by an earlier call throws, and the closing call then returns "".
					try
					{
						// Write 'actions' command
						m_XWriter.WriteStartElement("command");

						for(int indx=0; indx<actionCnt; indx++)
						{
							if(DB.Select("actions", indx.ToString(), "ischecked")=="1")
							{
								// name
								actionName = DB.Select("actions", indx.ToString(), "name");
								// Only the first checked action is written. Its name becomes the
								// name attribute of the single command element.
								m_XWriter.WriteAttributeString("name", actionName);

								if(actionName.ToLower()=="flash bios")
								{
									// get value
									flashUrl = DB.Select("actions", indx.ToString(), "value");

									if(flashUrl != "")
									{
										// if the resource is online, copy the files to the package location
										// or the last directory of the package
										if(DialogResult.Yes == MessageBox.Show("Do you want to download the file now?", "Download File", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
										{
											// fn carries the real downloaded file name back to the
											// caller.
											bool dlRes = DownloadFile(flashUrl, Reg, out fn);

											if(dlRes)
											{
												if(fn != "")
												{
													// The XML always refers to the fixed name Flash.exe
													// or Flash.hdr, whatever the file was downloaded as.
													// A name containing both extensions picks Flash.exe.
													if(-1 < fn.ToLower().IndexOf(".exe"))
													{
														m_XWriter.WriteAttributeString("url", "Flash.exe");
													}
													else if(-1 < fn.ToLower().IndexOf(".hdr"))
													{
														m_XWriter.WriteAttributeString("url", "Flash.hdr");
													}
												}
												else
												{
													return "";
												}
											}
											else
											{
												// If the download or copy fails, the command points
												// at the original location instead of a packaged
												// file.
												m_XWriter.WriteAttributeString("url", flashUrl);
											}
										}
										else
										{
											m_XWriter.WriteAttributeString("url", flashUrl);
										}
									}
								}

								m_XWriter.WriteEndElement();

								// There's only one action
								break;
							}
						}// end for
					}
					catch
					{
						// do nothing
					}
					break;
			}// end switch
			
			// only a command file opened and closed by this call is handed on
			return CloseOutXml() ? m_CommandXml : "";
		}


		/// <summary>
		/// Parse a value to retrieve the enumeration
		/// </summary>
		/// <param name="val">Input value</param>
		/// <returns>Enumeration</returns>
		public string GetEnum(string val)
		{
			string retVal = "";

			// Returns the trimmed text before the first '=', or "" when there is none. For
			// example, "2 = Enabled" returns "2". A null value throws.
			if(val.IndexOf("=") > -1)
			{
				string [] pa = val.Split(new char[]{'='});
				if(pa.Length > 0)
				{
					retVal = pa[pa.GetLowerBound(0)];
				}
			}

			return retVal.Trim();
		}


		/// <summary>
		/// Process the outcome attribute of an element
		/// </summary>
		/// <param name="val">Input string</param>
		/// <param name="ec">Error code</param>
		/// <returns>Output string</returns>
		public string ProcessOutcome(string val, string ec)
		{
			string retVal = "";

			// Matching ignores case. Any other value returns "", and callers then fall back to
			// plain innerText.
			switch(val.ToLower())
			{
				case "ok":
					retVal = "<font color='green'><b>"+val+"</b></font>";
					break;
				case "fail":
					// val goes into the markup unencoded only because it has matched one of these
					// words. The error code is encoded because it lands in an attribute.
					retVal = "<a class='toolTip' title='"+WebUtility.HtmlEncode(ec ?? "")+"'><font color='red'><b>"+val+"</b></font></a>";
					break;
				case "n/a":
					retVal = "<font color='#5357B4'><b>"+val.ToUpper()+"</b></font>";
					break;
				default:
					break;
			}

			return retVal;
		}


		/// <summary>
		/// Provide the corresponding value for value in the XML.
		/// </summary>
		/// <param name="val">Input string</param>
		/// <param name="cond">Configuration condition</param>
		/// <param name="XM">XmlM class</param>
		/// <returns>Corresponding value</returns>
		public string MapGetValue(string val, string cond, XmlM XM)
		{
			string res = "";

			try
			{
				// load the XML into the document
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(XM.XmlFile);

				// cond goes between single quotes in the XPath, so a name containing an apostrophe
				// makes the query throw, and the result is "".
				XmlNodeList nlist = doc.SelectNodes(m_MapValueXPath+cond+m_MapValueXPath2);
				if(nlist.Count > 0)
				{
					bool found = false;
					XmlNodeReader nreader = null;
					foreach(XmlNode node in nlist)
					{
						nreader = new XmlNodeReader(node);
						while(nreader.Read())
						{
							// Every node under each value node is read. An element node's Value is
							// empty, so an empty val matches it and returns "".
							string [] pa = nreader.Value.ToLower().Split(new char[]{'='});
							if(pa.Length > 0 && val.ToLower() == pa[pa.GetLowerBound(0)].Trim())
							{
								// The full original text is returned, not just the code. With "0 =
								// Disable" and "1 = Enable", val "1" returns "1 = Enable".
								res = nreader.Value;
								found = true;
								break;
							}
						}
						if(found){break;}
					}
				}
			}
			catch
			{
				// do nothing
			}

			return res;
		}


		/// <summary>
		/// MapGetValue returns a string given an array.  This functions returns
		/// the index in which the condition is true.
		/// </summary>
		/// <param name="val">Input string</param>
		/// <param name="cond">Configuration condition</param>
		/// <param name="XM">XmlM class</param>
		/// <returns>Corresponding value</returns>
		public int MapGetIndex(string val, string cond, XmlM XM)
		{
			// Stays -1 when nothing matches, the file cannot be loaded, or the query fails.
			int res = -1;

			try
			{
				// load the XML into the document
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(XM.XmlFile);

				XmlNodeList nlist = doc.SelectNodes(m_MapValueXPath+cond+m_MapValueXPath2);
				if(nlist.Count > 0)
				{
					bool found = false;
					XmlNodeReader nreader = null;
					for(int indx = 0; indx < nlist.Count; indx++)
					{
						nreader = new XmlNodeReader(nlist[indx]);
						while(nreader.Read())
						{
							string [] pa = nreader.Value.ToLower().Split(new char[]{'='});
							if(pa.Length > 0 && val.ToLower() == pa[pa.GetLowerBound(0)].Trim())
							{
								// This is the position among the value nodes. An empty val matches
								// at the first node and gives 0.
								res = indx;
								found = true;
								break;
							}
						}
						if(found){break;}
					}
				}
			}
			catch
			{
				// do nothing
			}

			return res;
		}


		/// <summary>
		/// Checks the Flash Bios checkbox and insert 0XFEH in the Action textarea
		/// </summary>
		/// <param name="val">Input value</param>
		public void InsertFEH(string val)
		{
			try
			{
				InitMshtmlElements();
			}
			catch
			{
				// do nothing
			}

			try
			{
				// Only the page is changed. The database picks up the new state when
				// SaveActionsPageState runs.
				m_ElemColl = m_FrameDoc3.getElementsByName(m_ActionChkBoxName+m_IndexOfFEH);
				m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ActionChkBoxName+m_IndexOfFEH,0));

				m_InputElem.@checked = true;

				m_ElemColl = m_FrameDoc3.getElementsByName(m_ActionTextAreaName+m_IndexOfFEH);
				m_InputElem = (mshtml.IHTMLInputElement) (m_ElemColl.item(m_ActionTextAreaName+m_IndexOfFEH,0));

				m_InputElem.value = val;
				m_InputElem.disabled = false;
			}
			catch
			{
				// do nothing
			}
		}
	}
}
