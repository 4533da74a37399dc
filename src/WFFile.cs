/*
 * Holds one project file: its path, a type string that serves as its key in WFFileList, and a
 * numeric id. It writes itself as a ProjectFile element with id and type attributes.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace WFEngine
{
    [ComVisible(false)]
    public class WFFile
    {
        public WFFile(string pathAndFileName, string typeOfFile, int id)
        {
            this.PathAndFileName = pathAndFileName;
            this.TypeOfFile = typeOfFile;
            this.Id = id;
        }

        #region Properties

        public string PathAndFileName
        {
            get;
            set;
        }

        public string TypeOfFile
        {
            get;
            set;
        }

        public int Id
        {
            get;
            set;
        }

        /// <summary>
        /// The path goes in as element text, which is where WFFileList.LoadData reads it back with
        /// InnerText.
        /// </summary>
        public void AddProjectFileToXmlDocument(XmlNode xmlFileList, XmlDocument xmlUserData)
        {
            XmlNode file = xmlUserData.CreateNode(XmlNodeType.Element, "ProjectFile", string.Empty);
            XmlAttribute a = xmlUserData.CreateAttribute("id");
            a.Value = this.Id.ToString();
            file.Attributes.Append(a);
            a = xmlUserData.CreateAttribute("type");
            a.Value = this.TypeOfFile;
            file.Attributes.Append(a);
            file.AppendChild(xmlUserData.CreateTextNode(this.PathAndFileName));
            xmlFileList.AppendChild(file);
        }
        #endregion



    }
}
