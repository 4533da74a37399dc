/*
 * Holds a headline read from an XML node: its id attribute and, only when that id is non-empty,
 * the text of its first Title child. It renders as a headlinepanel element carrying the title.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFHeadline
    {
        public WFHeadline(XmlNode xmlNode)
        {
            XmlNode n = xmlNode.Attributes.GetNamedItem("id");
            if (n != null)
            {
                this.Id = n.Value;
            }
            if (!String.IsNullOrEmpty(Id))
            {
                for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                {
                    XmlNode child = xmlNode.ChildNodes[i];
                    if (child.Name == "Title")
                    {
                        this.Title = child.InnerText;
                        break;
                    }
                }
            }
        }

        #region Properties

        public string Id
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }
        #endregion 
        #region Data for browser
        /// <summary>
        /// Only the title is written into the element; the id is not part of it.
        /// </summary>
        public XmlNode GetXml(XmlDocument xmlDocument)
        {
            XmlNode panelNode = xmlDocument.CreateNode(XmlNodeType.Element, "headlinepanel", string.Empty);
            XmlAttribute a = xmlDocument.CreateAttribute("title");
            a.Value = this.Title;
            panelNode.Attributes.Append(a);

            return panelNode;
        }
        #endregion
    }
}
