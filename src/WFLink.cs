/*
 * Holds a link read from an XML node. The id and url come from attributes, and the text is the
 * node's inner XML, so markup inside the link is kept as it is.
 */
using System.Runtime.InteropServices;
using System.Xml;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFLink
    {
        private string id = null;
        private string url = null;
        private string text = null;

        public WFLink(XmlNode linkNode)
        {
            XmlNode n = linkNode.Attributes.GetNamedItem("id");
            this.id = n.Value;
            n = linkNode.Attributes.GetNamedItem("url");
            this.url = n.Value;
            this.text = linkNode.InnerXml;
        }

        #region Properties
        public string Id
        {
            get { return this.id; }
        }

        public string Url
        {
            get { return this.url; }
        }

        public string Text
        {
            get { return this.text; }
        }
        #endregion
    }
}
