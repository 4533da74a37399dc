/*
 * Holds one entry of a workflow template as read from its XML node, together with the user's data
 * for it and the panel XML it sends to the browser. The constructor reads the id, type, title and
 * commands. When the content node has type 1, it also builds a WFEntryNodeType1, and later calls
 * pass through to that object whenever it exists. SaveUserDataToXml writes an EntryData element,
 * and FillEntryWithUserData reads the same shape back, matching parameters to commands by id.
 * BrowserClick records which panels are expanded, and GetXml reports them, so a click only shows
 * up in renders made after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows.Forms;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFEntry
    {
        private string id = null;
        private string type = null;
        /// <summary>
        /// Raw type attribute of the Node child, kept as text. ConvertType turns it into a number,
        /// and only 1 yields a content object.
        /// </summary>
        private string nodetype = null;
        private string title = null;
        private List<WFEntryCommand> commands = new List<WFEntryCommand>();
        private string headlineId = null; // id of headline
        /// <summary>
        /// Holds panel ids such as "panel_3" sent by EXPANDED clicks. An id already in the list is
        /// not added twice.
        /// </summary>
        private List<string> expanded = new List<string>(); // for expanding cells for textfiles, image and attachment types 1

        // Type1 data
        private IWFEntryNode content = null;

        // C O N S T R U C T O R
        public WFEntry(XmlNode entryNode, string headlineId)
        {
            // The headline id is stored even when the entry has no id of its own.
            this.headlineId = headlineId;
            // Get the id and type values from attributes in the xmlnode
            XmlNode n = entryNode.Attributes.GetNamedItem("id");
            if (n != null)
            {
                this.id = n.Value;
            }
            n = entryNode.Attributes.GetNamedItem("type");
            if (n != null)
            {
                this.type = n.Value;
            }
            // Without an id nothing else is read: no title, commands or content. Every later call
            // that uses content then sees null.
            if (!String.IsNullOrEmpty(id))
            {
                for (int i = 0; i < entryNode.ChildNodes.Count; i++)
                {
                    XmlNode child = entryNode.ChildNodes[i];
                    // If there are several Title children, the last one wins.
                    if (child.Name == "Title")
                    {
                        this.title = child.InnerText;
                    }
                    if (child.Name == "Commands")
                    {
                        for (int j = 0; j < child.ChildNodes.Count; j++)
                        {
                            // Only Command elements become commands, kept in XML order. GetXml and
                            // SetCommandParam use only the first one.
                            if (child.ChildNodes[j].Name == "Command")
                            {
                                WFEntryCommand entryCommand = new WFEntryCommand(child.ChildNodes[j]);
                                commands.Add(entryCommand);
                            }
                        }
                    }
                    if (child.Name == "Node")
                    {
                        n = child.Attributes.GetNamedItem("type");
                        this.nodetype = n.Value;
                        // Example: "1" gives 1 and builds the type 1 content. "2" or "abc" (which
                        // ConvertType maps to 0) leave content null. With several Node children,
                        // nodetype ends up as the last one's type.
                        int nodeType = ConvertType(this.nodetype);
                        if (nodeType == 1)
                        {
                            this.content = new WFEntryNodeType1(child);
                        }
                    }
                }
            }
        }

        #region Properties
        public string Id
        {
            get { return id; }
        }
        public string Type
        {
            get { return type; }
        }
        public string NodeType
        {
            get { return nodetype; }
        }
        public string Title
        {
            get { return title; }
        }
        public string HeadlineId
        {
            get { return headlineId; }
        }
        #endregion

        #region Static functions
        /// <summary>
        /// Parses a decimal integer. Any failure, including null, empty or out of int range,
        /// returns 0, so 0 also means unrecognised.
        /// </summary>
        public static int ConvertType(string type)
        {
            int t = 0;
            try
            {
                t = int.Parse(type);

            }
            catch
            {
            }
            return t;
        }
        #endregion

        #region Reset Functions
        /// <summary>
        /// Only the content's user data is cleared. Command parameters and the expanded list stay
        /// as they are.
        /// </summary>
        public void ResetUserData()
        {
            if (content != null)
                content.ResetUserData();
        }
        #endregion

        #region Load Save
        /// <summary>
        /// Writes &lt;EntryData id type&gt; with a CommandParameters child filled by each command
        /// and a Node child filled by the content. Both children are written even when empty, so
        /// the reader finds the same shape.
        /// </summary>
        public void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData)
        {
            XmlNode entryNode = xmlUserData.CreateNode(XmlNodeType.Element, "EntryData", string.Empty);
            XmlAttribute a = xmlUserData.CreateAttribute("id");
            a.Value = this.Id;
            entryNode.Attributes.Append(a);
            a = xmlUserData.CreateAttribute("type");
            a.Value = this.Type;
            entryNode.Attributes.Append(a);

            XmlNode paramsNode = xmlUserData.CreateNode(XmlNodeType.Element, "CommandParameters", string.Empty);
            for (int i = 0; i < this.commands.Count; i++)
            {
                this.commands[i].SaveUserDataToXml(paramsNode, xmlUserData);
            }
            entryNode.AppendChild(paramsNode);

            XmlNode contentNode = xmlUserData.CreateNode(XmlNodeType.Element, "Node", string.Empty);
            if (content != null)
                content.SaveUserDataToXml(contentNode, xmlUserData);
            entryNode.AppendChild(contentNode);

            parentNode.AppendChild(entryNode);
        }

 
        /// <summary>
        /// Reads the shape written by SaveUserDataToXml. Each CommandParameter with an id sets
        /// Parameters on every command with that id, and ids with no match are ignored. The scan
        /// stops at the first Node child, so a CommandParameters element placed after it is not
        /// read. With no Node child, content receives null.
        /// </summary>
        public void FillEntryWithUserData(XmlNode entryNode)
        {
            XmlNode contentNode = null;

            for (int i = 0; i < entryNode.ChildNodes.Count; i++)
            {
                // Command Parameters (commands and node add file)
                if (entryNode.ChildNodes[i].Name == "CommandParameters")
                {
                    XmlNode paramsNode = entryNode.ChildNodes[i];
                    for (int j = 0; j < paramsNode.ChildNodes.Count; j++)
                    {
                        XmlNode paramNode = paramsNode.ChildNodes[j];
                        if (paramNode.Name == "CommandParameter")
                        {
                            XmlNode n = paramNode.Attributes.GetNamedItem("id");
                            if (n != null)
                            {
                                for (int k = 0; k < commands.Count; k++)
                                {
                                    if (n.Value.Equals(commands[k].Id))
                                    {
                                        commands[k].Parameters = paramNode.InnerText;
                                    }
                                }
                            }
                        }
                    }
                }

                if (entryNode.ChildNodes[i].Name == "Node")
                {
                    contentNode = entryNode.ChildNodes[i];
                    break;
                }
            }
            if (content != null)
                content.FillEntryWithUserData(contentNode);
        }
        #endregion

        #region Action functions
        /// <summary>
        /// Splits the address at its first blank into node part and parameter. Example: "N12 3"
        /// gives add "N12" and prm "3". With no blank, prm is "0". A leading blank (index 0) also
        /// takes the else branch, so the whole address becomes add.
        /// </summary>
        public int BrowserClick(string address, string data, string userSignature)
       {
            string add = string.Empty;// node id
            string prm = string.Empty;// command id or content sequence number
            if (address.IndexOf(" ") > 0)
            {
                add = address.Substring(0, (address.IndexOf(" "))).Trim();
                prm = address.Remove(0, (address.IndexOf(" "))).Trim();
            }
            else
            {
                add = address;
                prm = "0";
            }
            // S P E C I A L  C A S E  ** E X P A N D **
            // expand needs to be tested in this module as data is needed from browser process
            // expand is special case shared between several modules (control and content modules type 1)
            if (add == "EXPANDED")
            {
                // For EXPANDED, data is "<panel id> <flag>". Example: "panel_2 1" adds panel_2 and
                // "panel_2 0" removes it. Both return 0 without reaching the content.
                string id = data.Substring(0, (data.IndexOf(" "))).Trim();
                data = data.Remove(0, (data.IndexOf(" "))).Trim();
                if (data == "1")// expanded
                {
                    if (expanded.IndexOf(id) < 0)
                    {
                        expanded.Add(id);//save the id of the browser panel opened
                    }
                }
                else    // not expanded
                {
                    expanded.Remove(id);
                }
                return 0;
            }

            // -1 tells the caller there is no content to handle the click. Otherwise the content's
            // own result is returned.
            if (content == null)
                return -1;
            return content.BrowserClick(add, prm, data, userSignature);
        }
        #endregion

        #region Data for browser
        /// <summary>
        /// The panel id is "panel_" plus panelindex, so the index used here must match the ids
        /// stored by EXPANDED clicks. mandatory is "1" only for the type "Must".
        /// </summary>
        public XmlNode GetXml(XmlDocument xmlDoc, string projectId, int panelindex, string browserId)
        {
            XmlAttribute a = null;
            XmlNode panelNode = xmlDoc.CreateNode(XmlNodeType.Element, "panel", string.Empty);
            a = xmlDoc.CreateAttribute("title");
            a.Value = this.Title; 
            panelNode.Attributes.Append(a);
            a = xmlDoc.CreateAttribute("id");
            a.Value = "panel_" + panelindex.ToString();
            panelNode.Attributes.Append(a);
            a = xmlDoc.CreateAttribute("mandatory");
            a.Value = (this.Type == "Must" ? "1" : "0");
            panelNode.Attributes.Append(a);

            XmlNode pnlAttrNode = xmlDoc.CreateNode(XmlNodeType.Element, "panel-attributes", string.Empty);

            XmlNode attrNode = null;
            XmlNode textNode = null;
            // Only type 1 content gets the href, linked-files and expanded attributes. The cast
            // further down relies on the NodeType() check here.
            if (content != null && content.NodeType() == 1)
            {
                // control needs that this block has "STATUS"
                attrNode = xmlDoc.CreateNode(XmlNodeType.Element, "attr", string.Empty);
                a = xmlDoc.CreateAttribute("name");
                a.Value = "href";
                attrNode.Attributes.Append(a);

                // Example: project "P1" and entry "7" give "P1 7 STATUS ", including the trailing
                // blank.
                textNode = xmlDoc.CreateTextNode(String.Format("{0} {1} STATUS ", projectId, this.Id));
                attrNode.AppendChild(textNode);
                pnlAttrNode.AppendChild(attrNode);

                attrNode = xmlDoc.CreateNode(XmlNodeType.Element, "attr", string.Empty);
                a = xmlDoc.CreateAttribute("name");
                a.Value = "notes";
                attrNode.Attributes.Append(a);

                // For icon indicating linked files
                attrNode = xmlDoc.CreateNode(XmlNodeType.Element, "attr", string.Empty);
                a = xmlDoc.CreateAttribute("name");
                a.Value = "likedfiles";
                attrNode.Attributes.Append(a);
                // "1" when at least one linked file exists, otherwise "0".
                textNode = xmlDoc.CreateTextNode(((WFEntryNodeType1)(content)).LinkedFilesList.Count > 0 ? "1" : "0");
                attrNode.AppendChild(textNode);
                pnlAttrNode.AppendChild(attrNode);

                // For indicating expanded browser panel
                attrNode = xmlDoc.CreateNode(XmlNodeType.Element, "attr", string.Empty);
                a = xmlDoc.CreateAttribute("name");
                a.Value = "expanded";
                attrNode.Attributes.Append(a);
                // Checks this panel's id against the ids stored by the EXPANDED click.
                textNode = xmlDoc.CreateTextNode(expanded.IndexOf("panel_" + panelindex.ToString()) > -1 ? "1" : "0");
                attrNode.AppendChild(textNode);
                pnlAttrNode.AppendChild(attrNode);
            }

            // Only the first command is sent, as a pipe-separated string of browser, project,
            // node, program, directive and parameters.
            if (commands.Count > 0)
            {
                // for sending only
                attrNode = xmlDoc.CreateNode(XmlNodeType.Element, "attr", string.Empty);
                a = xmlDoc.CreateAttribute("name");
                a.Value = "commandlink";
                attrNode.Attributes.Append(a);
                a = xmlDoc.CreateAttribute("description");
                a.Value = commands[0].Description;
                attrNode.Attributes.Append(a);
                // Backslashes are doubled, so C:\a\b becomes C:\\a\\b in the text.
                var param = commands[0].Parameters.Replace("\\", "\\\\");
                textNode = xmlDoc.CreateTextNode("BId=" + browserId + "|PId=" + projectId + "|NId=" + this.Id + "|Prog=" + commands[0].Program + "|Cmd=" + commands[0].Directive + "|Param=" + param);
                attrNode.AppendChild(textNode);
                pnlAttrNode.AppendChild(attrNode);
            }
            
            panelNode.AppendChild(pnlAttrNode);

            // The content appends its own children after panel-attributes, so the attributes come
            // first in the panel.
            if (content != null)
                content.GetXml(xmlDoc, panelNode, projectId, browserId, this.Id, panelindex);

            return panelNode;
        }

        #endregion

        #region Content type changes

        /// <summary>
        /// Sets the parameters of the first command only. With no commands the call does nothing.
        /// </summary>
        public void SetCommandParam(string parameter)
        {
            if (commands.Count > 0)
            {
                commands[0].Parameters = parameter;
            }
        }

        /// <summary>
        /// Returns the type 1 content's result, or an empty string when there is no type 1 content.
        /// </summary>
        public string SetNodeLinkedFile(string filenNameAndPath, string description, bool embedded)
        {
            if (content != null && content.NodeType() == 1)
            {
                WFEntryNodeType1 contentType1 = (WFEntryNodeType1)content;
                return (contentType1.SetNodeLinkedFile(filenNameAndPath, description, embedded));
            }
            return (string.Empty);
        }
        /// <summary>
        /// Does nothing unless the content is type 1.
        /// </summary>
        public void DeleteNodeLinkedFile(string fileId)
        {
            if (content != null && content.NodeType() == 1)
            {
                WFEntryNodeType1 contentType1 = (WFEntryNodeType1)content;
                contentType1.DeleteNodeLinkedFile(fileId);
            }
        }
        #endregion

    }
}
