// Stand-in for the Internet Explorer WebBrowser ActiveX control (AxSHDocVw.AxWebBrowser): it
// loads XHTML pages and their frames from disk, tells the sinks that Advise registered of frame
// navigations, opens "_blank" targets in a new window and paints the text of its documents.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);
	public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

	public class DWebBrowserEvents2_NavigateComplete2Event
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_NavigateComplete2Event(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public class DWebBrowserEvents2_DocumentCompleteEvent
	{
		public object pDisp;
		public object uRL;

		public DWebBrowserEvents2_DocumentCompleteEvent(object pDisp, object uRL)
		{
			this.pDisp = pDisp;
			this.uRL = uRL;
		}
	}

	public class AxWebBrowser : Control, ISupportInitialize
	{
		private mshtml.HTMLDocument m_Document;
		private AxHost.State m_OcxState;
		private ConnectionPoint m_Events = new ConnectionPoint();

		public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
		public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

		public AxWebBrowser()
		{
			BackColor = Color.White;
			ResizeRedraw = true;
		}

		public AxHost.State OcxState
		{
			get{return m_OcxState;} set{m_OcxState = value;}
		}

		/// <summary>
		/// The top document (mshtml.IHTMLDocument2 and IHTMLDocument3), null before the first Navigate.
		/// </summary>
		public object Document
		{
			get{return m_Document;}
		}

		public void BeginInit() {}

		public void EndInit() {}

		/// <summary>
		/// The connection point container through which SHDocVw.DWebBrowserEvents sinks are advised.
		/// </summary>
		public object GetOcx()
		{
			return m_Events;
		}

		/// <summary>
		/// No target loads URL as the top page; "_blank" opens it in a new window; a frame name first
		/// asks every sink through FrameBeforeNavigate and loads URL into that frame unless one cancels.
		/// </summary>
		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			string target = TargetFrameName as string;
			if(target == "_blank")
			{
				Form window = new Form();
				AxWebBrowser browser = new AxWebBrowser();
				browser.Dock = DockStyle.Fill;
				window.Text = URL;
				window.Size = Size;
				window.Controls.Add(browser);
				object none = null;
				browser.Navigate(URL, ref none, ref none, ref none, ref none);
				window.Show();
				return;
			}

			mshtml.HTMLWindow frame = (m_Document != null && target != null && target != "") ? m_Document.FindFrame(target) : null;
			if(frame == null)
			{
				m_Document = mshtml.HTMLDocument.Load(URL, null);
				Completed(m_Document);
			}
			else
			{
				bool cancel = false;
				foreach(SHDocVw.DWebBrowserEvents sink in m_Events.Sinks)
				{
					sink.FrameBeforeNavigate(URL, 0, target, ref PostData, "", ref cancel);
				}
				if(!cancel)
				{
					frame.Document = mshtml.HTMLDocument.Load(URL, frame.Document);
					FrameCompleted(frame.Document);
					Completed(frame.Document);
				}
			}
			if(NavigateComplete2 != null)
			{
				NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(m_Document, URL));
			}
			if(DocumentComplete != null)
			{
				DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent(m_Document, URL));
			}
			Invalidate();
		}

		/// <summary>
		/// Tells the sinks of every frame document held by doc, depth first.
		/// </summary>
		private void Completed(mshtml.HTMLDocument doc)
		{
			foreach(mshtml.HTMLWindow frame in doc.Frames)
			{
				FrameCompleted(frame.Document);
				Completed(frame.Document);
			}
		}

		private void FrameCompleted(mshtml.HTMLDocument doc)
		{
			foreach(SHDocVw.DWebBrowserEvents sink in m_Events.Sinks)
			{
				sink.FrameNavigateComplete(doc.URL);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if(m_Document != null)
			{
				TextRenderer.DrawText(e.Graphics, m_Document.Render(), Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
			}
		}

		/// <summary>
		/// The control's only connection point: it keeps the SHDocVw.DWebBrowserEvents sinks by cookie.
		/// </summary>
		private class ConnectionPoint : UCOMIConnectionPointContainer, UCOMIConnectionPoint
		{
			private Hashtable m_Sinks = new Hashtable();
			private int m_NextCookie = 1;

			public ICollection Sinks
			{
				get{return new ArrayList(m_Sinks.Values);}
			}

			public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
			{
				ppCP = (riid == typeof(SHDocVw.DWebBrowserEvents).GUID) ? this : null;
			}

			public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum)
			{
				ppEnum = null;
			}

			public void Advise(object pUnkSink, out int pdwCookie)
			{
				pdwCookie = m_NextCookie++;
				m_Sinks[pdwCookie] = (SHDocVw.DWebBrowserEvents)pUnkSink;
			}

			public void Unadvise(int dwCookie)
			{
				m_Sinks.Remove(dwCookie);
			}

			public void GetConnectionInterface(out Guid pIID)
			{
				pIID = typeof(SHDocVw.DWebBrowserEvents).GUID;
			}

			public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC)
			{
				ppCPC = this;
			}

			public void EnumConnections(out UCOMIEnumConnections ppEnum)
			{
				ppEnum = null;
			}
		}
	}
}

namespace SHDocVw
{
	/// <summary>
	/// The events of the WebBrowser's old event interface that the stand-in raises.
	/// </summary>
	public interface DWebBrowserEvents
	{
		void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel);
		void FrameNavigateComplete(string URL);
	}
}
