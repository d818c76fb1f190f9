using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace ElveRo.PG5.LanguageManagement
{
	/// <summary>
	/// A form or control whose texts follow the language.
	/// </summary>
	public interface ILanguage
	{
		void SetLanguage();
	}

	/// <summary>
	/// The texts of the current language, from lang/&lt;language&gt;.txt beside this library: an
	/// INI file with the "@..." message ids in [Messages] and one section per form or view.
	/// </summary>
	public class LanguageManager
	{
		/// <summary>
		/// The language of the program ("en", ...), set at the start.
		/// </summary>
		public static string Language = "en";

		private static Lanverex.IniFile texts;
		private static string textsLanguage;

		public LanguageManager(object owner)
		{
		}

		public string CurrentLanguage
		{
			get { return Language; }
		}

		private static Lanverex.IniFile Texts
		{
			get
			{
				if (texts == null || textsLanguage != Language)
				{
					texts = new Lanverex.IniFile();
					texts.Read(Path.Combine(Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location), "lang", Language + ".txt"));
					textsLanguage = Language;
				}
				return texts;
			}
		}

		/// <returns>the text of the key in the section, null when there is none</returns>
		public string GetString(string sSection, string sKey)
		{
			string s = Texts.GetEntryValue(Texts.GetSectionIndex(sSection), sKey);
			return s.Length == 0 ? null : s;
		}

		/// <returns>the text of the key in the section, the key itself when there is none</returns>
		public string GetMessage(string sSection, string sKey)
		{
			return GetString(sSection, sKey) ?? sKey;
		}

		/// <returns>the text of a message id ("@Device_XmlDocLoad"); a text without '@' is returned
		/// as it is</returns>
		public string GetMessage(string sId)
		{
			return sId != null && sId.StartsWith("@") ? GetMessage("Messages", sId.Substring(1)) : sId;
		}

		/// <returns>the child of the node in the current language, else its first such child</returns>
		public XmlNode GetXmlNode(XmlNode xNode, string sName)
		{
			return xNode.SelectSingleNode(string.Format("{0}[@lang='{1}']", sName, Language)) ?? xNode.SelectSingleNode(sName);
		}

		/// <summary>
		/// Sets the texts of the control and of the controls in it from the control's section: the
		/// control's own name keys its title, the name of each control in it that control's text.
		/// </summary>
		public void SetControlLanguage(Control control)
		{
			string s = GetString(control.Name, control.Name);
			if (s != null)
			{
				control.Text = s;
			}
			SetChildrenLanguage(control.Name, control);
		}

		/// <summary>
		/// Sets the texts of the control and of the controls in it; the toolbars and docked panes
		/// handed with it keep the captions their designer gave.
		/// </summary>
		public void SetControlLanguage(Control control, params System.ComponentModel.IComponent[] components)
		{
			SetControlLanguage(control);
		}

		private void SetChildrenLanguage(string sSection, Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				string s = string.IsNullOrEmpty(c.Name) ? null : GetString(sSection, c.Name);
				if (s != null)
				{
					c.Text = s;
				}
				SetChildrenLanguage(sSection, c);
			}
		}

		public DialogResult Show(IWin32Window owner, string sId, string sTitle, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, sId, sTitle, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public DialogResult Show(IWin32Window owner, string sId, string sTitle, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return MessageBox.Show(owner, GetMessage(sId), GetMessage(sTitle), buttons, icon, defaultButton);
		}

		/// <summary>
		/// Shows the message with sParameter in place of its "{0}".
		/// </summary>
		public DialogResult Show(IWin32Window owner, string sId, string sParameter, string sTitle, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show(owner, string.Format(GetMessage(sId), sParameter), GetMessage(sTitle), buttons, icon);
		}
	}
}
