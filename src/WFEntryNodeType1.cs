/*
 * Represents one workflow entry of node type 1. Its template part (status choices, fixed links,
 * help text, whether notes are shown) comes from a template node. Its user part (checked states,
 * date, signature, notes, linked files) is written by SaveUserDataToXml and read back by
 * FillEntryWithUserData. BrowserClick applies an edit sent back from the rendered page. GetXml
 * emits the input elements for that page, whose href strings such as "projectId nodeId STATUS
 * statusId" tell which node and item a click targets. All element ids in one GetXml call come from
 * a single counter, so their numbers follow output order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFEntryNodeType1 : IWFEntryNode
    {
        /// <summary>
        /// Scans only direct children. Repeated StatusList or AssignedLinks elements add to the
        /// same lists, and a later grouptype replaces an earlier one. A Note element, even an empty
        /// one, turns on the notes editor. HelpText keeps its inner markup, not just its text.
        /// </summary>
        public WFEntryNodeType1(XmlNode node)
        {
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].Name == "StatusList")
                {
                    XmlNode statusListNode = node.ChildNodes[i];

                    // GetNamedItem returns null when the attribute is absent, leaving groupType at
                    // "0".
                    XmlNode grouptypeNode = statusListNode.Attributes.GetNamedItem("grouptype");
                    if (grouptypeNode != null)
                        groupType = grouptypeNode.Value;

                    for (int j = 0; j < statusListNode.ChildNodes.Count; j++)
                    {
                        if (statusListNode.ChildNodes[j].Name == "Status")
                        {
                            WFStatus nns = new WFStatus(statusListNode.ChildNodes[j]);
                            statusList.Add(nns);
                        }
                    }
                }

                if (node.ChildNodes[i].Name == "AssignedLinks")
                {
                    XmlNode alNode = node.ChildNodes[i];

                    for (int j = 0; j < alNode.ChildNodes.Count; j++)
                    {
                        if (alNode.ChildNodes[j].Name == "Link")
                        {
                            WFLink nll = new WFLink(alNode.ChildNodes[j]);
                            linklist.Add(nll);
                        }
                    }
                }

                if (node.ChildNodes[i].Name == "Note")
                {
                    notesVisible = true;
                }

                if (node.ChildNodes[i].Name == "HelpText")
                {
                    helpText = node.ChildNodes[i].InnerXml;
                }
            }

            // User fields start as empty strings, so GetXml and SaveUserDataToXml write empty text
            // rather than null.
            Date = string.Empty;
            Notes = string.Empty;
            Signature = string.Empty;
        }

        //--------------------------------------

        // reset all data
        public void ResetUserData()
        {
            // Linked files are kept; only statuses, date, signature and notes are cleared.
            for (int i = 0; i < statusList.Count; i++)
            {
                statusList[i].Checked = false;
            }

            Date = string.Empty;
            Signature = string.Empty;
            Notes = string.Empty;
        }

        public void SaveUserDataToXml(XmlNode parentNode, XmlDocument xmlUserData)
        {
            // Writes StatusList, LinkedFilesList, Date, Signature and Note in that order. Empty
            // lists still produce empty elements.
            XmlNode ssNode = xmlUserData.CreateNode(XmlNodeType.Element, "StatusList", string.Empty);
            for (int i = 0; i < statusList.Count; i++)
            {
                statusList[i].SaveUserDataToXml(ssNode, xmlUserData);
            }
            parentNode.AppendChild(ssNode);

            XmlNode lfNode = xmlUserData.CreateNode(XmlNodeType.Element, "LinkedFilesList", string.Empty);
            for (int i = 0; i < linkedFiles.Count; i++)
            {
                linkedFiles[i].SaveUserDataToXml(lfNode, xmlUserData);
            }
            parentNode.AppendChild(lfNode);

            XmlNode daNode = xmlUserData.CreateNode(XmlNodeType.Element, "Date", string.Empty);
            XmlNode daTextNode = xmlUserData.CreateTextNode(Date);
            daNode.AppendChild(daTextNode);
            parentNode.AppendChild(daNode);

            XmlNode siNode = xmlUserData.CreateNode(XmlNodeType.Element, "Signature", string.Empty);
            XmlNode siTextNode = xmlUserData.CreateTextNode(Signature);
            siNode.AppendChild(siTextNode);
            parentNode.AppendChild(siNode);

            XmlNode noNode = xmlUserData.CreateNode(XmlNodeType.Element, "Note", string.Empty);
            XmlNode noTextNode = xmlUserData.CreateTextNode(Notes);
            noNode.AppendChild(noTextNode);
            parentNode.AppendChild(noNode);
        }

        /// <summary>
        /// Reverses SaveUserDataToXml. Saved statuses are matched to template statuses by their id
        /// attribute. Saved ids with no match are ignored, and template statuses missing from the
        /// saved data keep their current state. Linked files are appended to the current list
        /// rather than replacing it.
        /// </summary>
        public void FillEntryWithUserData(XmlNode nodeNode)
        {
            for (int i = 0; i < nodeNode.ChildNodes.Count; i++)
            {
                if (nodeNode.ChildNodes[i].Name == "StatusList")
                {
                    for (int j = 0; j < nodeNode.ChildNodes[i].ChildNodes.Count; j++)
                    {
                        if (nodeNode.ChildNodes[i].ChildNodes[j].Name == "Status")
                        {
                            XmlNode statusNode = nodeNode.ChildNodes[i].ChildNodes[j];

                            XmlNode idAttr = statusNode.Attributes.GetNamedItem("id");
                            if (idAttr != null)
                            {
                                for (int z = 0; z < statusList.Count; z++)
                                {
                                    if (idAttr.Value.Equals(statusList[z].Id))
                                    {
                                        // Only text exactly equal to "True" checks the status. Any
                                        // other text, including "true", leaves it unchecked.
                                        statusList[z].Checked = statusNode.InnerText == "True";
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (nodeNode.ChildNodes[i].Name == "LinkedFilesList")
                {
                    for (int j = 0; j < nodeNode.ChildNodes[i].ChildNodes.Count; j++)
                    {
                        if (nodeNode.ChildNodes[i].ChildNodes[j].Name == "File")
                        {                            
                            WFLinkedFile nlf = new WFLinkedFile(nodeNode.ChildNodes[i].ChildNodes[j]);
                            linkedFiles.Add(nlf);
                        }
                    }
                }

                if (nodeNode.ChildNodes[i].Name == "Date")
                {
                    Date = nodeNode.ChildNodes[i].InnerText;
                }

                if (nodeNode.ChildNodes[i].Name == "Signature")
                {
                    Signature = nodeNode.ChildNodes[i].InnerText;
                }

                if (nodeNode.ChildNodes[i].Name == "Note")
                {
                    Notes = nodeNode.ChildNodes[i].InnerText;
                }
            }
        }

        /// <summary>
        /// Returns 0 for STATUS, DATE, SIGN or NOTES and -1 for any other kind. A STATUS click with
        /// an unknown id still returns 0.
        /// </summary>
        public int BrowserClick(string whatClicked, string idClicked, string data, string userSignature)
        {
            int retValue = 0;

            switch (whatClicked)
            {
                case "STATUS":
                    // a status was clicked
                    for (int i = 0; i < statusList.Count; i++)
                    {
                        // The clicked status is checked only when data is "1". Checking stamps the
                        // signature and today's short date in the current culture. Unchecking
                        // clears both, even if other statuses stay checked. Other SingleChoice
                        // statuses are cleared whether the click checked or unchecked. Example: A
                        // and B single-choice, C not, with A and C checked; clicking B with "1"
                        // checks B, unchecks A and leaves C checked.
                        if (statusList[i].Id.Equals(idClicked))
                        {
                            statusList[i].Checked = data == "1";
                            if (statusList[i].Checked)
                            {
                                Signature = userSignature;
                                Date = DateTime.Today.ToShortDateString();
                            }
                            else
                            {
                                // clear signature and date
                                Signature = string.Empty;
                                Date = string.Empty;
                            }
                        }
                        else
                        {
                            // uncheck the other single-choice statuses
                            if (statusList[i].Type == StatusType.SingleChoice)
                            {
                                statusList[i].Checked = false;
                            }
                        }
                    }
                    break;
                // DATE, SIGN and NOTES store data exactly as sent, with no format check.
                case "DATE":
                    // date
                    Date = data;
                    break;
                case "SIGN":
                    // signature
                    Signature = data;
                    break;
                case "NOTES":
                    // note
                    Notes = data;
                    break;
                default:
                    retValue = -1;
                    break;
            }
            return retValue;
        }

        // check whether the node is filled in
        public bool IsReady()
        {
            // Ready as soon as any status is checked. A node with no statuses is never ready.
            bool isReady = false;
            for (int i = 0; i < statusList.Count; i++)
            {
                if (statusList[i].Checked)
                {
                    isReady = true;
                    break;
                }
            }
            return isReady;
        }

        public int NodeType()
        {
            // Fixed value identifying this node implementation.
            return 1;
        }

        /// <summary>
        /// Adds sign, date and type attributes to entryNode, then child inputs in this order:
        /// statuses (only for group types other than "1" and "2"), help text, links, the
        /// linked-file button, linked files, and the notes editor. Ids are "panelindex_n" with n
        /// counting up from 1. Example: panelindex 2, three statuses and one link give ids 2_1 to
        /// 2_3, 2_4 for the link and 2_5 for the button.
        /// </summary>
        public void GetXml(XmlDocument xmlDoc, XmlNode entryNode, string projectId, string browserId, string nodeId, int panelindex)
        {
            XmlNode textNode = null;
            XmlAttribute entryAttr = null;
            XmlNode inputNode = null;

            int elemCount = 1;

            entryAttr = xmlDoc.CreateAttribute("sign");
            entryAttr.Value = Signature;
            entryNode.Attributes.Append(entryAttr);

            entryAttr = xmlDoc.CreateAttribute("date");
            entryAttr.Value = Date;
            entryNode.Attributes.Append(entryAttr);

            entryAttr = xmlDoc.CreateAttribute("type");
            entryAttr.Value = groupType;
            entryNode.Attributes.Append(entryAttr);

            // Group types "1" and "2" get no per-status inputs, only a status attribute holding
            // the 1-based position of the first checked status, or 0 when none is checked.
            // Example: only the second status checked gives "2".
            if (groupType == "1" || groupType == "2")
            {
                int choiceOrder = 0;
                for (int j = 0; j < statusList.Count; j++)
                {
                    if (statusList[j].Checked)
                    {
                        choiceOrder = j + 1;
                        break;
                    }
                }

                entryAttr = xmlDoc.CreateAttribute("status");
                entryAttr.Value = choiceOrder.ToString();
                entryNode.Attributes.Append(entryAttr);
            }
            else
            {
                for (int j = 0; j < statusList.Count; j++)
                {
                    inputNode = xmlDoc.CreateNode(XmlNodeType.Element, "input", string.Empty);

                    entryAttr = xmlDoc.CreateAttribute("type");
                    entryAttr.Value = "status";
                    inputNode.Attributes.Append(entryAttr);

                    entryAttr = xmlDoc.CreateAttribute("id");
                    entryAttr.Value = panelindex.ToString() + "_" + elemCount++.ToString();
                    inputNode.Attributes.Append(entryAttr);

                    entryAttr = xmlDoc.CreateAttribute("href");
                    // Space-separated href: project id, node id, the word STATUS, then the status
                    // id, which BrowserClick's STATUS case matches against.
                    entryAttr.Value = projectId + " " + nodeId + " STATUS " + statusList[j].Id;
                    inputNode.Attributes.Append(entryAttr);

                    entryAttr = xmlDoc.CreateAttribute("state");
                    entryAttr.Value = statusList[j].Checked ? "1" : "0";
                    inputNode.Attributes.Append(entryAttr);

                    entryAttr = xmlDoc.CreateAttribute("choice");
                    // Written as the StatusType enum member name.
                    entryAttr.Value = statusList[j].Type.ToString();
                    inputNode.Attributes.Append(entryAttr);

                    textNode = xmlDoc.CreateTextNode(statusList[j].Text);
                    inputNode.AppendChild(textNode);

                    entryNode.AppendChild(inputNode);
                }
            }

            // help text
            if (helpText.Length > 0)
            {
                // helptext
                inputNode = xmlDoc.CreateNode(XmlNodeType.Element, "input", string.Empty);

                entryAttr = xmlDoc.CreateAttribute("type");
                entryAttr.Value = "helptext";
                inputNode.Attributes.Append(entryAttr);

                // Newlines become literal "<br/>" text inside the CDATA section, so this document
                // does not parse them as elements.
                XmlCDataSection nodeCDataSection = xmlDoc.CreateCDataSection(helpText.Replace("\n", "<br/>"));
                inputNode.AppendChild(nodeCDataSection);
                entryNode.AppendChild(inputNode);
            }

            for (int i = 0; i < linklist.Count; i++)
            {
                inputNode = xmlDoc.CreateNode(XmlNodeType.Element, "input", string.Empty);

                entryAttr = xmlDoc.CreateAttribute("type");
                entryAttr.Value = "link";
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("id");
                entryAttr.Value = panelindex.ToString() + "_" + elemCount++.ToString();
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("href");
                entryAttr.Value = projectId + " " + nodeId + " LINK " + linklist[i].Url;
                inputNode.Attributes.Append(entryAttr);

                textNode = xmlDoc.CreateTextNode(linklist[i].Text);
                inputNode.AppendChild(textNode);

                entryNode.AppendChild(inputNode);
            }

            // button
            inputNode = xmlDoc.CreateNode(XmlNodeType.Element, "input", string.Empty);
            entryNode.AppendChild(inputNode);
            entryAttr = xmlDoc.CreateAttribute("type");
            entryAttr.Value = "linkedfilebutton";
            inputNode.Attributes.Append(entryAttr);
            entryAttr = xmlDoc.CreateAttribute("id");
            entryAttr.Value = panelindex.ToString() + "_" + elemCount++.ToString();
            inputNode.Attributes.Append(entryAttr);
            entryAttr = xmlDoc.CreateAttribute("href");
            entryAttr.Value = "BId=" + browserId + "|PId=" + projectId + "|NId=" + nodeId;
            inputNode.Attributes.Append(entryAttr);

            for (int i = 0; i < linkedFiles.Count; i++)
            {
                inputNode = xmlDoc.CreateNode(XmlNodeType.Element, "input", string.Empty);
                entryNode.AppendChild(inputNode);

                entryAttr = xmlDoc.CreateAttribute("type");
                entryAttr.Value = "linkedfile";
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("id");
                entryAttr.Value = panelindex.ToString() + "_" + elemCount++.ToString();
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("embedded");
                entryAttr.Value = linkedFiles[i].Embedded ? "1" : "0";
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("href");
                entryAttr.Value = "BId=" + browserId + "|PId=" + projectId + "|NId=" + nodeId + "|FId=" + linkedFiles[i].Id;
                inputNode.Attributes.Append(entryAttr);

                // Only non-embedded files get a hint, holding their stored path.
                if (!linkedFiles[i].Embedded)
                {
                    entryAttr = xmlDoc.CreateAttribute("hint");
                    entryAttr.Value = linkedFiles[i].FileNameAndPath;
                    inputNode.Attributes.Append(entryAttr);
                }

                textNode = xmlDoc.CreateTextNode(linkedFiles[i].Description);
                inputNode.AppendChild(textNode);
            }

            // Shown only when the template had a Note element. The href ends in "NOTES 1", which
            // reaches BrowserClick's NOTES case.
            if (notesVisible)
            {
                inputNode = xmlDoc.CreateNode(XmlNodeType.Element, "input", string.Empty);

                entryAttr = xmlDoc.CreateAttribute("type");
                entryAttr.Value = "edit";
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("id");
                entryAttr.Value = panelindex.ToString() + "_" + elemCount++.ToString();
                inputNode.Attributes.Append(entryAttr);

                entryAttr = xmlDoc.CreateAttribute("href");
                entryAttr.Value = projectId + " " + nodeId + " NOTES 1";
                inputNode.Attributes.Append(entryAttr);

                textNode = xmlDoc.CreateTextNode(Notes);
                inputNode.AppendChild(textNode);

                entryNode.AppendChild(inputNode);
            }
        }

        public string SetNodeLinkedFile(string filenNameAndPath, string description, bool embedded)
        {
            // Returns the id assigned by WFLinkedFile, the value DeleteNodeLinkedFile matches
            // later.
            WFLinkedFile nlf = new WFLinkedFile(filenNameAndPath, description, embedded);
            linkedFiles.Add(nlf);
            return nlf.Id;
        }

        public void DeleteNodeLinkedFile(string fileId)
        {
            // Removes only the first file with that id and does nothing if none matches.
            for (int i = 0; i < linkedFiles.Count; i++)
            {
                if (linkedFiles[i].Id == fileId)
                {
                    linkedFiles.RemoveAt(i);
                    break;
                }
            }
        }

        //---------------------------------------

        public string Date { get; set; }

        public string Signature { get; set; }

        public string Notes { get; set; }

        //---------------------------------------

        public string HelpText { get { return helpText; } }

        /// <summary>
        /// Returns the list itself, not a copy, so callers that change it change this node.
        /// </summary>
        public List<WFLink> LinkList { get { return linklist; } }

        public List<WFLinkedFile> LinkedFilesList { get { return linkedFiles; } }

        public List<WFStatus> StatusList { get { return statusList; } }

        //---------------------------------------

        private bool notesVisible = false;

        //---------------------------------------

        private List<WFStatus> statusList = new List<WFStatus>();

        // type of groupItems: 0 - draw checkboxes
        //                     1 - draw choices
        //                     2 - draw images
        private string groupType = "0";

        /// <summary>
        /// Links from the template's AssignedLinks, fixed after construction and not written with
        /// user data.
        /// </summary>
        private List<WFLink> linklist = new List<WFLink>();

        /// <summary>
        /// Files attached by the user, saved and restored through the LinkedFilesList element.
        /// </summary>
        private List<WFLinkedFile> linkedFiles = new List<WFLinkedFile>();

        /// <summary>
        /// Inner XML of the template's HelpText. When it is empty, GetXml emits no help-text input.
        /// </summary>
        private string helpText = string.Empty;
    }
}
