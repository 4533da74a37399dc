/*
 * Keeps project files as a list keyed by type, with at most one WFFile per type string, compared
 * by case-sensitive Equals. AddFile either replaces the path of the existing file of that type or
 * appends a new one with the next id. LoadData clears the list and rebuilds it from a
 * ProjectFilesList element as written by AddFileListToXmlDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFFileList : List<WFFile>
    {
        /// <summary>
        /// Next id to hand out. It starts at 1 and neither Clear nor ResetUserData resets it, so
        /// ids keep counting up after a reload.
        /// </summary>
        private int index = 1;

        public void AddFile(string pathAndFileName, string typeOfFile)
        {
            WFFile file = this.SearchFile(typeOfFile);
            if (file == null)
            {
                file = new WFFile(pathAndFileName, typeOfFile, this.index++);
                this.Add(file);
            }
            else
            {
                file.PathAndFileName = pathAndFileName;
            }
        }

        /// <summary>
        /// Returns an empty string when no file of that type exists.
        /// </summary>
        public string GetFile(string typeOfFile)
        {
            string pathAndFileName = string.Empty;
            WFFile file = this.SearchFile(typeOfFile);
            if (file != null)
            {
                pathAndFileName = file.PathAndFileName;
            }
            return (pathAndFileName);
        }

        public void AddFileListToXmlDocument(XmlNode parentNode, XmlDocument xmlUserData)
        {
            XmlNode fileList = xmlUserData.CreateNode(XmlNodeType.Element, "ProjectFilesList", string.Empty);
            for (int i = 0; i < this.Count; i++)
            {
                this[i].AddProjectFileToXmlDocument(fileList, xmlUserData);
            }
            parentNode.AppendChild(fileList);

        }

        /// <summary>
        /// Children without a type attribute are skipped. Returns true only if every child became
        /// its own entry. Example: two children of type "x" leave one entry holding the second
        /// path, and the result is false.
        /// </summary>
        public bool LoadData(XmlNode listNode)
        {
            this.Clear();
            for (int i = 0; i < listNode.ChildNodes.Count; i++)
            {
                XmlNode attrpath = listNode.ChildNodes[i].Attributes.GetNamedItem("type");
                if (attrpath != null)
                {
                    string typeOfFile = attrpath.Value;
                    string pathAndFileName = listNode.ChildNodes[i].InnerText;
                    AddFile(pathAndFileName, typeOfFile);
                }
            }
            return (this.Count == listNode.ChildNodes.Count);
        }

        public void ResetUserData()
        {
            this.Clear();
        }

        #region Private methods
        /// <summary>
        /// Returns the first match, or null when none matches.
        /// </summary>
        private WFFile SearchFile(string typeOfFile)
        {
            WFFile file = null;
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].TypeOfFile.Equals(typeOfFile))
                {
                    file = this[i];
                    break;
                }
            }
            return (file);
        }
        #endregion
    }
}
