using System.Xml;

namespace ElveRo.PG5.PropertyScript
{
    /// <summary>
    /// The entries of a "stringlist" property: StringItem elements, each a stored value (attribute
    /// value) and the text shown for it.
    /// </summary>
    public static class CStringItem
    {
        /// <returns>the text of the entry whose value is sValue, sValue itself when the list has no
        /// such entry (or no list is given)</returns>
        public static string Find(string sValue, XmlNode xStringList)
        {
            XmlNode xItem = xStringList == null ? null : xStringList.SelectSingleNode(string.Format("StringItem[@value='{0}']", sValue));
            return xItem == null ? sValue : xItem.InnerText;
        }
    }
}
