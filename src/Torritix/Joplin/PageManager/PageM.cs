/*
 * Holds six strings, among them PageFrom, PageTo and CommandXml, each kept in a private field
 * behind a read-write property that does no checks.
 */
using System.Windows.Forms;

namespace Torritix.Joplin.PageManager
{
	public class PageM
	{
	  #region "Variables"
		private string m_PageFrom, m_PageTo, m_OpenXmlResult, m_BrowseActionsFile, m_PackageFile, m_CommandXml;

		public string CommandXml
		{
			get 
			{
				return m_CommandXml;
			}
			set 
			{
				m_CommandXml = value;
			}
		}
		public string PageFrom
		{
			get 
			{
				return m_PageFrom;
			}

			set
			{
				m_PageFrom = value;
			}
		}
		public string PageTo
		{
			get 
			{
				return m_PageTo;
			}

			set
			{
				m_PageTo = value;
			}
		}
		public string OpenXmlResult
		{
			get 
			{
				return m_OpenXmlResult;
			}

			set
			{
				m_OpenXmlResult = value;
			}
		}
		public string BrowseActionsFile
		{
			get 
			{
				return m_BrowseActionsFile;
			}

			set
			{
				m_BrowseActionsFile = value;
			}
		}
		public string PackageFile
		{
			get 
			{
				return m_PackageFile;
			}
			set 
			{
				m_PackageFile = value;
			}
		}
		#endregion
		/// <summary>
		/// Every field starts as an empty string, so a new instance returns "" rather than null
		/// until a caller assigns null.
		/// </summary>
		public PageM()
		{
			m_PageFrom = "";
			m_PageTo = "";
			m_OpenXmlResult = "";
			m_BrowseActionsFile = "";
			m_PackageFile = "";
			m_CommandXml = "";
		}
	}
}
