/*
 * Reads the current version's settings from the registry and keeps a wrapping file counter there.
 * The Root setter picks the hive. InitReg then reads the version and opens that version's key, and
 * GetFileCtr and UpdateFileCtr work on the key InitReg leaves open.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Torritix.Joplin.RegistryManager
{
	public class RegistryM
	{
	  #region "Variables"
		/// <summary>
		/// The trailing backslash lets the version key be appended directly, giving a path such as
		/// SOFTWARE\TORRITIX\DCCU\&lt;version&gt;\.
		/// </summary>
		private const string m_JoplinRegPath = @"SOFTWARE\TORRITIX\DCCU\";
		private string m_CurrVersion, m_WorkingDir, m_FileCounter;
		private RegistryKey m_RegRoot;

		public string CurrVersion
		{
			get
			{
				return m_CurrVersion;
			}
		}
		public string WorkingDir 
		{
			get 
			{
				return m_WorkingDir;
			}
		}
		public string FileCounter 
		{
			get 
			{
				return m_FileCounter;
			}
			set 
			{
				m_FileCounter = value;
			}
		}
		public string Root
		{
			set
			{
				try
				{
					// The hive abbreviation is matched case-insensitively. An unknown name leaves
					// the root unchanged, and a null value throws on ToLower and is ignored.
					switch (value.ToLower())
					{
						case "hkcr":
							m_RegRoot = Registry.ClassesRoot;
							break;
						case "hkcu":
							m_RegRoot = Registry.CurrentUser;
							break;
						case "hklm":
							m_RegRoot = Registry.LocalMachine;
							break;
						case "hku":
							m_RegRoot = Registry.Users;
							break;
						case "hkcc":
							m_RegRoot = Registry.CurrentConfig;
							break;
					}
				}
				catch {}
			}
		}
		#endregion
	 
		public RegistryM()
		{
			m_CurrVersion = m_WorkingDir = m_FileCounter = "";
		}
		
		#region "Methods"
		/// <summary>
		/// Root must be set first; otherwise the null root throws and false is returned. A missing
		/// key makes OpenSubKey return null, which then throws and also gives false.
		/// </summary>
		public bool InitReg() 
		{
			bool OK = false;
			try 
			{
				m_RegRoot = m_RegRoot.OpenSubKey(m_JoplinRegPath);
				m_CurrVersion = m_RegRoot.GetValue("CurrentVersion").ToString();
				m_RegRoot.Close();
			} 
			catch	
			{
				return OK;
			}

			// The version key is opened writable under HKEY_LOCAL_MACHINE whatever Root chose, and
			// it stays in m_RegRoot for the counter methods.
			m_RegRoot = Registry.LocalMachine;
			try	
			{
				m_RegRoot = m_RegRoot.OpenSubKey(m_JoplinRegPath+CurrVersion+@"\", true);
			} 
			catch	
			{
				return OK;
			}
			try 
			{
				m_WorkingDir = m_RegRoot.GetValue("WorkingDirectory").ToString();
				m_FileCounter = m_RegRoot.GetValue("FileCounter").ToString();
				OK = true;
			}
			catch {
				return OK;
			}
			return OK;
		}
		public bool GetFileCtr() 
		{
			bool OK = false;
			try 
			{
				m_FileCounter = m_RegRoot.GetValue("FileCounter").ToString();
			}
			catch {}
			return OK;
		}
		public bool UpdateFileCtr()
		{
			bool OK = false;
			try 
			{
				int i = Convert.ToInt32(m_FileCounter);
				// The counter runs from 1 to 999 and wraps: "998" writes 999 and "999" writes 1.
				// Only the registry is written, so FileCounter keeps its old value until
				// GetFileCtr reads it back.
				if (i >= 999)
					i = 1;
				else
					i += 1;
				m_RegRoot.SetValue ("FileCounter", i.ToString());
				OK = true;
			}
			catch {}
			return OK;
		}
		#endregion
	}
}
