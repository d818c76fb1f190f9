/*
 * Copies values between an IniStructure and a saiadev XML tree whose Item elements carry section
 * and attrib attributes. TranslateTo overwrites the text of the first matching Item for each
 * section/key pair; keys with no matching Item are dropped and ElineType is skipped. TranslateFrom
 * walks the tree recursively and adds one ini value for each element that has both attributes.
 */
using System;
using System.Xml;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.SourceCodeCreater
{
    internal class IniSaiadevTranslator : ITranslator<IniStructure, XmlElement>
    {
        #region ITranslator<ElveRo.PG5.IniHandler.IniStructure,XmlElement> Members

        public void TranslateTo(IniStructure translateFrom, XmlElement translateTo)
        {
            foreach (string section in translateFrom.GetCategories())
            {
                foreach (string key in translateFrom.GetKeys(section))
                {
                    //kommt nicht mehr vor in den ini files
                    if (key == "ElineType")
                        continue;
                    // The leading "//" makes the search start at the document root, not only under
                    // translateTo.
                    String selectString = String.Format(
                     "//Item[@section='{0}' and @attrib='{1}']",
                     section, key);
                    XmlNode foundNode = translateTo.SelectSingleNode(selectString);
                    // Only the first matching Item in document order receives the value.
                    if (foundNode != null) foundNode.InnerText = translateFrom.GetValue(section, key);
                }
            }
        }

        public void TranslateFrom(XmlElement translateFrom, IniStructure translateTo)
        {
            //traverse children
            foreach (XmlNode node in translateFrom.ChildNodes)
                TraverseChildren(node, translateTo);
        }

        private static void TraverseChildren(XmlNode node, IniStructure iniConfig)
        {
            // Nodes whose names start with "#", such as text, comment and whitespace nodes, are
            // skipped together with anything below them.
            if (node.Name.StartsWith("#"))
                return;
            if (node.Attributes == null)
                return;
            XmlNode sectionNode = node.Attributes.GetNamedItem("section");
            if (sectionNode != null)
            {
                XmlNode attribNode = node.Attributes.GetNamedItem("attrib");
                if (attribNode != null)
                {
                    if (!iniConfig.CategoryExist(sectionNode.Value))
                        iniConfig.AddCategory(sectionNode.Value);
                    // InnerXml keeps markup and escapes, so a text "&" is stored in the ini as
                    // "&amp;".
                    string value = node.InnerXml;
                    iniConfig.AddValue(sectionNode.Value, attribNode.Value, value);
                }
            }
            // The walk also descends into elements that were already matched, so nested Items are
            // added as well.
            foreach (XmlNode node1 in node.ChildNodes)
                TraverseChildren(node1, iniConfig);
        }
        #endregion
    }
}
