/*
 * Provides the fixture for the engine tests. Each instance creates a unique folder under the temp
 * path, writes TemplateXml there as template.xml and owns one engine; Dispose deletes the folder
 * along with any project files saved in it. New creates projects from that template with defaults
 * that tests override. The static helpers pick parts out of the view that GetXml renders: a panel
 * by title, an attr under panel-attributes by name, and the n-th input of a type.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace WFEngine.Tests
{
    /// <summary>
    /// A temp folder with a small template: headline H1 holds E1 (checkboxes, a file command, a
    /// link, a note and help text) and E2 (a grouptype 1 choice), headline H2 holds E3 (a command that is not a file directive).
    /// </summary>
    public class TestProject : IDisposable
    {
        /// <summary>
        /// The tests depend on this exact text: entry order sets panel and input numbering, and one
        /// test rewrites E3's single-line Node by plain string replacement.
        /// </summary>
        public const string TemplateXml = @"<Workflow>
  <Headline id=""H1"">
    <Title>Start</Title>
    <Entries>
      <Entry id=""E1"" type=""Must"">
        <Title>Check papers</Title>
        <Commands>
          <Command id=""C1"" program=""sheet.exe"" directive=""AssociatedToFile"" parameters=""C:\in\a.xls"" description=""Open sheet""/>
        </Commands>
        <Node type=""1"">
          <StatusList grouptype=""0"">
            <Status id=""S1"" type=""single-choice"">Done</Status>
            <Status id=""S2"" type=""single-choice"">Not needed</Status>
            <Status id=""S3"" type=""multi-choice"">Reviewed</Status>
          </StatusList>
          <AssignedLinks><Link id=""L1"" url=""help/e1.html"">Guide</Link></AssignedLinks>
          <Note/>
          <HelpText>First line
Second line</HelpText>
        </Node>
      </Entry>
      <Entry id=""E2"" type=""May"">
        <Title>Choose form</Title>
        <Node type=""1"">
          <StatusList grouptype=""1"">
            <Status id=""A"" type=""single-choice"">Form A</Status>
            <Status id=""B"" type=""single-choice"">Form B</Status>
          </StatusList>
        </Node>
      </Entry>
    </Entries>
  </Headline>
  <Headline id=""H2"">
    <Title>End</Title>
    <Entries>
      <Entry id=""E3"" type=""Must"">
        <Title>Sign off</Title>
        <Commands><Command id=""C3"" program=""viewer.exe"" directive=""Open"" parameters=""report""/></Commands>
        <Node type=""1""><StatusList><Status id=""S1"" type=""single-choice"">Signed</Status></StatusList></Node>
      </Entry>
    </Entries>
  </Headline>
</Workflow>";

        /// <summary>
        /// A dashless Guid gives each fixture its own folder, so parallel tests never share files.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "wfengine-" + Guid.NewGuid().ToString("N"));
        public readonly string Template;
        public readonly WFEngineObject Engine = new WFEngineObject();

        public TestProject()
        {
            Directory.CreateDirectory(Dir);
            Template = Path.Combine(Dir, "template.xml");
            File.WriteAllText(Template, TemplateXml);
        }

        /// <summary>
        /// The defaults fill all three values; an empty signature makes the engine ask for one in
        /// the signature dialog.
        /// </summary>
        public string New(string year = "2024", string signature = "AB", string ssn = "556677-8899")
        {
            return Engine.NewProject(Template, year, signature, ssn);
        }

        public XmlDocument Xml(string id, string browserId = "B1")
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Engine.GetXml(id, string.Empty, browserId));
            return doc;
        }

        public static XmlElement Panel(XmlDocument doc, string title)
        {
            // Single throws when no panel or more than one panel has this title, so titles must be
            // unique within the view.
            return doc.SelectNodes("//panel").Cast<XmlElement>().Single(p => p.GetAttribute("title") == title);
        }

        public static string Attr(XmlElement panel, string name)
        {
            // A missing attr throws NullReferenceException; tests that expect absence query the
            // node themselves.
            return panel.SelectSingleNode("panel-attributes/attr[@name='" + name + "']").InnerText;
        }

        public static XmlElement Input(XmlElement panel, string type, int index = 0)
        {
            // XmlNodeList returns null for an index past its end, so a missing input comes back as
            // null rather than throwing.
            return (XmlElement)panel.SelectNodes("input[@type='" + type + "']")[index];
        }

        public void Dispose()
        {
            // The recursive delete also removes project files the tests saved into the folder.
            Directory.Delete(Dir, true);
        }
    }
}
