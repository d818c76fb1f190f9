using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Reflection;
using System.Xml;
using ElveRo.PG5.LanguageManagement;

namespace ElveRo.PG5.XmlPropertyGrid
{
	/// <summary>
	/// A row of the property grid: an item of a full property list, in its category's group. Both
	/// are named by their "Desc" in the current language, else by their name. The row is read-only
	/// where the item or its category has "ro" (other than "false") or the whole list is. The
	/// item's type gives the value and its editor: "bool" ("1" or "0"), "int", "uint", "stringlist"
	/// (one of its StringItems, shown by text and kept by value), "font" (FontPropConverter),
	/// "color" (ColorPropConverter), "callback" (text, edited by a property dialog), else text.
	/// </summary>
	internal class XmlItemDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// The rows of a property list. Items of type "symbols" (the media mapping tables, which
		/// the device view edits) are not shown.
		/// </summary>
		internal class Rows : CustomTypeDescriptor
		{
			private readonly PropertyDescriptorCollection rows = new PropertyDescriptorCollection(null);

			internal Rows(XmlPropertyGrid owner, XmlNode xProperties, bool bReadOnly)
			{
				foreach (XmlElement xItem in xProperties.SelectNodes("Category/Item[not(@type='symbols')]"))
				{
					rows.Add(new XmlItemDescriptor(owner, xItem, bReadOnly || HasReadOnlyMark((XmlElement)xItem.ParentNode) || HasReadOnlyMark(xItem)));
				}
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return rows;
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return rows;
			}

			public override object GetPropertyOwner(PropertyDescriptor pd)
			{
				return this;
			}
		}

		/// <summary>
		/// The choices of a "stringlist" item.
		/// </summary>
		private class StringListConverter : StringConverter
		{
			private readonly List<string> texts = new List<string>();

			internal StringListConverter(XmlElement xItem)
			{
				foreach (XmlNode xString in xItem.SelectNodes(".//StringItem"))
				{
					texts.Add(xString.InnerText);
				}
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return true;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(texts);
			}
		}

		/// <summary>
		/// The "..." of a "callback" item: the property dialog PropertyEditor.{Settings/@method}Dialog
		/// (SPropEditors52 in the program folder), which returns the new value (of a read-only
		/// row, only shown). A dialog that
		/// changed items of the list itself tells it through the update indicator.
		/// </summary>
		private class CallbackEditor : UITypeEditor
		{
			private readonly XmlItemDescriptor row;

			internal CallbackEditor(XmlItemDescriptor row)
			{
				this.row = row;
			}

			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				XmlPropertiesUpdateIndicator indicator = new XmlPropertiesUpdateIndicator();
				XmlNode xDefault = row.xItem["Default"];
				string sValue = (string)row.Callback("Dialog").Invoke(null, new object[] { row.owner, row.owner.HelpManager, value, xDefault == null ? string.Empty : xDefault.InnerText,
					row.DisplayName, row.xItem.ParentNode.ParentNode, row.owner.sDeviceFilePath, row.bReadOnly, indicator });
				// the value the grid writes back would raise nothing when the dialog left it as it is
				if (indicator.PropertyUpdated && sValue == ValueNode(row.xItem).InnerText)
				{
					row.owner.Write(row.xItem, sValue);
				}
				return row.bReadOnly ? value : sValue;
			}
		}

		private static readonly LanguageManager language = new LanguageManager(null);

		private readonly XmlPropertyGrid owner;
		private readonly XmlElement xItem;
		private readonly string sType;
		private readonly bool bReadOnly;

		private XmlItemDescriptor(XmlPropertyGrid owner, XmlElement xItem, bool bReadOnly)
			: base(xItem.GetAttribute("name"), null)
		{
			this.owner = owner;
			this.xItem = xItem;
			this.bReadOnly = bReadOnly;
			sType = xItem.GetAttribute("type");
		}

		private static bool HasReadOnlyMark(XmlElement x)
		{
			return x.HasAttribute("ro") && x.GetAttribute("ro") != "false";
		}

		private static string Text(XmlElement x)
		{
			XmlNode xDesc = language.GetXmlNode(x, "Desc");
			return xDesc == null ? x.GetAttribute("name") : xDesc.InnerText;
		}

		/// <summary>
		/// The node holding an item's value: its "Value", or the item itself in a list of values.
		/// </summary>
		internal static XmlNode ValueNode(XmlElement xItem)
		{
			return xItem["Value"] ?? (XmlNode)xItem;
		}

		/// <summary>
		/// The StringItem of a "stringlist" item whose attribute or text is the given one.
		/// </summary>
		private XmlElement StringItem(string sAttribute, string s)
		{
			foreach (XmlElement xString in xItem.SelectNodes(".//StringItem"))
			{
				if ((sAttribute == null ? xString.InnerText : xString.GetAttribute(sAttribute)) == s)
				{
					return xString;
				}
			}
			return null;
		}

		/// <summary>
		/// The category's text; where a row of the list has that text too, a space follows it:
		/// Mono's PropertyGrid looks a category up by its label among the rows first, puts the
		/// category's rows under a row of that label and shows no category.
		/// </summary>
		public override string Category
		{
			get
			{
				string sCategory = Text((XmlElement)xItem.ParentNode);
				foreach (XmlElement xRow in xItem.SelectNodes("../../Category/Item[not(@type='symbols')]"))
				{
					if (Text(xRow) == sCategory)
					{
						return sCategory + " ";
					}
				}
				return sCategory;
			}
		}

		public override string DisplayName
		{
			get { return Text(xItem); }
		}

		public override Type ComponentType
		{
			get { return typeof(Rows); }
		}

		private MethodInfo Callback(string sKind)
		{
			return Type.GetType("ElveRo.PG5.PropertyEditor.PropertyEditor, SPropEditors52", true).GetMethod(xItem.SelectSingleNode("Settings/@method").Value + sKind);
		}

		public override object GetEditor(Type editorBaseType)
		{
			return sType == "callback" && editorBaseType == typeof(UITypeEditor) ? new CallbackEditor(this) : base.GetEditor(editorBaseType);
		}

		public override bool IsReadOnly
		{
			get { return bReadOnly; }
		}

		public override Type PropertyType
		{
			get
			{
				switch (sType)
				{
					case "bool": return typeof(bool);
					case "int": return typeof(int);
					case "uint": return typeof(uint);
					case "font": return typeof(Font);
					case "color": return typeof(Color);
					default: return typeof(string);
				}
			}
		}

		public override TypeConverter Converter
		{
			get { return sType == "stringlist" ? new StringListConverter(xItem) : base.Converter; }
		}

		public override object GetValue(object component)
		{
			string sValue = ValueNode(xItem).InnerText;
			int i;
			uint u;
			switch (sType)
			{
				case "bool": return sValue == "1";
				case "int": return int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : 0;
				case "uint": return uint.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out u) ? u : 0u;
				case "font": return sValue.Length == 0 ? null : FontPropConverter.FontObjectFromString(sValue);
				case "color": return ColorPropConverter.ColorFromXmlText(sValue, Color.Empty);
				case "stringlist":
					XmlElement xString = StringItem("value", sValue);
					return xString == null ? sValue : xString.InnerText;
				default: return sValue;
			}
		}

		public override void SetValue(object component, object value)
		{
			string sValue;
			switch (sType)
			{
				case "bool": sValue = (bool)value ? "1" : "0"; break;
				case "font": sValue = FontPropConverter.FontToString((Font)value); break;
				case "color": sValue = ColorPropConverter.ColorToXmlText((Color)value); break;
				case "stringlist":
					XmlElement xString = StringItem(null, (string)value);
					sValue = xString == null ? (string)value : xString.GetAttribute("value");
					break;
				default: sValue = Convert.ToString(value, CultureInfo.InvariantCulture); break;
			}
			if (sType == "callback" && !(bool)Callback("Check").Invoke(null, new object[] { sValue }))
			{
				language.Show(owner, "@PropertyGrid_InvalidValue", sValue, DisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				return;
			}
			owner.ChangeValue(xItem, sValue);
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
