using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ElveRo.PG5.IniHandler;

namespace ElveRo.PG5.SourceCodeCreater
{
    /// <summary>
    /// We don't need the TranslateFrom because we only need to change the xml file from the cfg (ini) file.
    /// </summary>
    internal class IrmSaiadevTranslator
    {
        /// <summary>
        /// Translate the IRM.cfg binary (translateFrom) to the saiadev config (translateTo)
        /// </summary>
        public void TranslateTo(System.Collections.Generic.Dictionary<string, Dictionary<string, string>> translateFrom, XmlElement translateTo)
        {
            // Works the same way as IniSaiadevTranslator.TranslateTo but takes a nested
            // dictionary. The "//" query again searches the whole document.
            foreach (KeyValuePair<string, Dictionary<string, string>> section in translateFrom)
            {
                foreach (KeyValuePair<string, string> pair in section.Value)
                {
                    //kommt nicht mehr vor in den ini files
                    if (pair.Key == "IRMType")
                        continue;
                    String selectString = String.Format(
                     "//Item[@section='{0}' and @attrib='{1}']",
                     section.Key, pair.Key);
                    XmlNode foundNode = translateTo.SelectSingleNode(selectString);
                    if (foundNode != null) foundNode.InnerText = pair.Value;
                }
            }
        }
    }
}
