// Stand-in for the HTML document object model of the Internet Explorer WebBrowser ActiveX
// control (mshtml): pages are read as XML, and only the members the utility calls are offered.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace mshtml
{
	public interface IHTMLDocument2
	{
		IHTMLFramesCollection2 frames { get; }
		IHTMLElement createElement(string eTag);
	}

	public interface IHTMLDocument3
	{
		IHTMLElementCollection getElementsByName(string v);
		IHTMLElement getElementById(string v);
	}

	public interface IHTMLFramesCollection2
	{
		object item(ref object pvarIndex);
	}

	public interface IHTMLWindow2
	{
		IHTMLDocument2 document { get; }
	}

	public interface IHTMLElementCollection
	{
		object item(object name, object index);
	}

	public interface IHTMLElement
	{
		string innerText { get; set; }
		string innerHTML { get; set; }
	}

	public interface IHTMLInputElement
	{
		bool @checked { get; set; }
		string value { get; set; }
		bool disabled { get; set; }
	}

	public interface IHTMLSelectElement
	{
		int length { get; }
		int selectedIndex { get; set; }
		string value { get; }
		bool disabled { get; set; }
		void add(IHTMLElement element, object before);
		void remove(int index);
		object item(object name, object index);
	}

	public interface IHTMLOptionElement
	{
		string text { get; set; }
	}

	/// <summary>
	/// One page read from disk, with the documents of its frame and iframe elements.
	/// </summary>
	public class HTMLDocument : IHTMLDocument2, IHTMLDocument3
	{
		private XmlDocument m_Xml;
		private string m_Url;
		private ArrayList m_Frames = new ArrayList();
		private Hashtable m_Elements = new Hashtable();

		/// <summary>
		/// Reads the page at url (the part after '?' is no part of the file name); a relative url is
		/// taken from the folder of the page relativeTo.
		/// </summary>
		public static HTMLDocument Load(string url, HTMLDocument relativeTo)
		{
			if(url.StartsWith("file:"))
			{
				url = new Uri(url).LocalPath;
			}
			if(!Path.IsPathRooted(url) && relativeTo != null)
			{
				url = Path.Combine(Path.GetDirectoryName(relativeTo.FileName), url);
			}
			HTMLDocument doc = new HTMLDocument();
			doc.m_Url = url;
			doc.m_Xml = new XmlDocument();
			doc.m_Xml.XmlResolver = null;
			doc.m_Xml.Load(doc.FileName);
			foreach(XmlElement e in doc.m_Xml.GetElementsByTagName("*"))
			{
				if((e.LocalName == "frame" || e.LocalName == "iframe") && e.GetAttribute("name") != "" && e.GetAttribute("src") != "")
				{
					doc.m_Frames.Add(new HTMLWindow(e.GetAttribute("name"), Load(e.GetAttribute("src"), doc)));
				}
			}
			return doc;
		}

		public string URL
		{
			get{return m_Url;}
		}

		private string FileName
		{
			get{return m_Url.Split('?')[0];}
		}

		public ArrayList Frames
		{
			get{return m_Frames;}
		}

		public IHTMLFramesCollection2 frames
		{
			get{return new HTMLFramesCollection(m_Frames);}
		}

		/// <summary>
		/// The frame of that name in this page or, depth first, in its frames' pages; null if none.
		/// </summary>
		public HTMLWindow FindFrame(string name)
		{
			foreach(HTMLWindow frame in m_Frames)
			{
				HTMLWindow found = (frame.Name == name) ? frame : frame.Document.FindFrame(name);
				if(found != null)
				{
					return found;
				}
			}
			return null;
		}

		public IHTMLElement createElement(string eTag)
		{
			return Wrap(m_Xml.CreateElement(eTag));
		}

		public IHTMLElementCollection getElementsByName(string v)
		{
			ArrayList items = new ArrayList();
			foreach(XmlElement e in m_Xml.GetElementsByTagName("*"))
			{
				if(e.GetAttribute("name") == v)
				{
					items.Add(Wrap(e));
				}
			}
			return new HTMLElementCollection(items);
		}

		public IHTMLElement getElementById(string v)
		{
			foreach(XmlElement e in m_Xml.GetElementsByTagName("*"))
			{
				if(e.GetAttribute("id") == v)
				{
					return Wrap(e);
				}
			}
			return null;
		}

		/// <summary>
		/// The one wrapper of a node, so that what is set through it (such as innerHTML) stays.
		/// </summary>
		internal HTMLElement Wrap(XmlElement node)
		{
			HTMLElement elem = (HTMLElement)m_Elements[node];
			if(elem == null)
			{
				switch(node.LocalName)
				{
					case "input":
						elem = new HTMLInputElement();
						break;
					case "select":
						elem = new HTMLSelectElement();
						break;
					case "option":
						elem = new HTMLOptionElement();
						break;
					default:
						elem = new HTMLElement();
						break;
				}
				Adopt(elem, node);
			}
			return elem;
		}

		internal void Adopt(HTMLElement elem, XmlElement node)
		{
			elem.m_Node = node;
			elem.m_Doc = this;
			m_Elements[node] = elem;
		}

		/// <summary>
		/// The page as plain text: table cells side by side, blocks on lines of their own, inputs and
		/// selects in brackets, and the text of each frame's page where the frame stands.
		/// </summary>
		public string Render()
		{
			StringBuilder sb = new StringBuilder();
			Render(m_Xml.DocumentElement, sb);
			return Regex.Replace(sb.ToString(), @" *\n\s*", "\n").Trim();
		}

		private void Render(XmlNode node, StringBuilder sb)
		{
			foreach(XmlNode child in node.ChildNodes)
			{
				XmlElement e = child as XmlElement;
				if(e == null)
				{
					if(child is XmlText)
					{
						sb.Append(Regex.Replace(child.Value, @"\s+", " "));
					}
					continue;
				}
				HTMLElement elem = Wrap(e);
				switch(e.LocalName)
				{
					case "head":
					case "script":
					case "style":
						break;
					case "input":
						HTMLInputElement input = (HTMLInputElement)elem;
						sb.Append((e.GetAttribute("type") == "checkbox") ? (input.@checked ? "[x] " : "[ ] ") : "[" + input.value + "] ");
						break;
					case "select":
						HTMLSelectElement select = (HTMLSelectElement)elem;
						HTMLOptionElement option = (HTMLOptionElement)select.item(select.selectedIndex, null);
						sb.Append("[" + ((option != null) ? option.text : "") + "] ");
						break;
					case "frame":
					case "iframe":
						HTMLWindow frame = FindFrame(e.GetAttribute("name"));
						if(frame != null)
						{
							sb.Append("\n" + frame.Document.Render() + "\n");
						}
						break;
					default:
						if(elem.m_Html != null)
						{
							sb.Append(elem.innerText);
						}
						else
						{
							Render(e, sb);
						}
						sb.Append(Regex.IsMatch(e.LocalName, "^(td|th)$") ? "  " : Regex.IsMatch(e.LocalName, "^(tr|p|div|br|h[1-6]|li|table|form)$") ? "\n" : "");
						break;
				}
			}
		}
	}

	public class HTMLWindow : IHTMLWindow2
	{
		private string m_Name;
		private HTMLDocument m_Document;

		public HTMLWindow(string name, HTMLDocument doc)
		{
			m_Name = name;
			m_Document = doc;
		}

		public string Name
		{
			get{return m_Name;}
		}

		public HTMLDocument Document
		{
			get{return m_Document;} set{m_Document = value;}
		}

		public IHTMLDocument2 document
		{
			get{return m_Document;}
		}
	}

	public class HTMLFramesCollection : IHTMLFramesCollection2
	{
		private ArrayList m_Frames;

		public HTMLFramesCollection(ArrayList frames)
		{
			m_Frames = frames;
		}

		/// <summary>
		/// A frame by name, or by position when given a number; null when there is none.
		/// </summary>
		public object item(ref object pvarIndex)
		{
			for(int i = 0; i < m_Frames.Count; i++)
			{
				HTMLWindow frame = (HTMLWindow)m_Frames[i];
				if((pvarIndex is string) ? frame.Name == (string)pvarIndex : i == Convert.ToInt32(pvarIndex))
				{
					return frame;
				}
			}
			return null;
		}
	}

	public class HTMLElementCollection : IHTMLElementCollection
	{
		private ArrayList m_Items;

		public HTMLElementCollection(ArrayList items)
		{
			m_Items = items;
		}

		/// <summary>
		/// The index-th element whose name or id is name, or the element at position name when name
		/// is a number; null when there is none.
		/// </summary>
		public object item(object name, object index)
		{
			string s = name as string;
			int i = (s != null) ? Convert.ToInt32(index ?? 0) : Convert.ToInt32(name);
			foreach(HTMLElement elem in m_Items)
			{
				if(s == null || elem.m_Node.GetAttribute("name") == s || elem.m_Node.GetAttribute("id") == s)
				{
					if(i-- == 0)
					{
						return elem;
					}
				}
			}
			return null;
		}
	}

	public class HTMLElement : IHTMLElement
	{
		internal XmlElement m_Node;
		internal HTMLDocument m_Doc;

		/// <summary>
		/// Markup set through innerHTML, kept as given; null while the node's own children stand.
		/// </summary>
		internal string m_Html;

		/// <summary>
		/// The text without tags; markup kept from innerHTML has its tags stripped and entities decoded.
		/// </summary>
		public string innerText
		{
			get
			{
				if(m_Html != null)
				{
					return WebUtility.HtmlDecode(Regex.Replace(m_Html, "<[^>]*>", ""));
				}
				StringBuilder sb = new StringBuilder();
				foreach(XmlNode child in m_Node.ChildNodes)
				{
					sb.Append((child is XmlElement) ? m_Doc.Wrap((XmlElement)child).innerText : (child is XmlText) ? child.Value : "");
				}
				return sb.ToString();
			}
			set
			{
				m_Html = null;
				m_Node.InnerText = value;
			}
		}

		public string innerHTML
		{
			get{return m_Html ?? m_Node.InnerXml;}
			set
			{
				m_Node.IsEmpty = true;
				m_Html = value;
			}
		}

		internal bool Flag(string attr)
		{
			return m_Node.HasAttribute(attr);
		}

		internal void Flag(string attr, bool on)
		{
			if(on)
			{
				m_Node.SetAttribute(attr, attr);
			}
			else
			{
				m_Node.RemoveAttribute(attr);
			}
		}
	}

	public class HTMLInputElement : HTMLElement, IHTMLInputElement
	{
		public bool @checked
		{
			get{return Flag("checked");} set{Flag("checked", value);}
		}

		public string value
		{
			get{return m_Node.GetAttribute("value");} set{m_Node.SetAttribute("value", value);}
		}

		public bool disabled
		{
			get{return Flag("disabled");} set{Flag("disabled", value);}
		}
	}

	public class HTMLSelectElement : HTMLElement, IHTMLSelectElement
	{
		private ArrayList Options
		{
			get
			{
				ArrayList options = new ArrayList();
				foreach(XmlNode child in m_Node.ChildNodes)
				{
					if(child is XmlElement && child.LocalName == "option")
					{
						options.Add(child);
					}
				}
				return options;
			}
		}

		public int length
		{
			get{return Options.Count;}
		}

		/// <summary>
		/// The option marked selected, else the first one; -1 when there are no options.
		/// </summary>
		public int selectedIndex
		{
			get
			{
				ArrayList options = Options;
				for(int i = 0; i < options.Count; i++)
				{
					if(((XmlElement)options[i]).HasAttribute("selected"))
					{
						return i;
					}
				}
				return (options.Count > 0) ? 0 : -1;
			}
			set
			{
				ArrayList options = Options;
				for(int i = 0; i < options.Count; i++)
				{
					m_Doc.Wrap((XmlElement)options[i]).Flag("selected", i == value);
				}
			}
		}

		/// <summary>
		/// The selected option's value attribute, else its text.
		/// </summary>
		public string value
		{
			get
			{
				HTMLOptionElement option = (HTMLOptionElement)item(selectedIndex, null);
				if(option == null)
				{
					return "";
				}
				return option.m_Node.HasAttribute("value") ? option.m_Node.GetAttribute("value") : option.text;
			}
		}

		public bool disabled
		{
			get{return Flag("disabled");} set{Flag("disabled", value);}
		}

		/// <summary>
		/// Appends the option; one made by another page's createElement is brought into this page.
		/// </summary>
		public void add(IHTMLElement element, object before)
		{
			HTMLElement option = (HTMLElement)element;
			XmlElement node = option.m_Node;
			if(node.OwnerDocument != m_Node.OwnerDocument)
			{
				node = (XmlElement)m_Node.OwnerDocument.ImportNode(node, true);
				m_Doc.Adopt(option, node);
			}
			m_Node.AppendChild(node);
		}

		public void remove(int index)
		{
			ArrayList options = Options;
			if(index >= 0 && index < options.Count)
			{
				m_Node.RemoveChild((XmlNode)options[index]);
			}
		}

		/// <summary>
		/// The option at position name; null when there is none.
		/// </summary>
		public object item(object name, object index)
		{
			ArrayList options = Options;
			int i = Convert.ToInt32(name);
			return (i >= 0 && i < options.Count) ? m_Doc.Wrap((XmlElement)options[i]) : null;
		}
	}

	public class HTMLOptionElement : HTMLElement, IHTMLOptionElement
	{
		public string text
		{
			get{return innerText;} set{innerText = value;}
		}
	}
}
