/*
 * Checks the engine through its public calls on projects built from TestProject's template. The
 * tests cover creation, the save, close and reopen round trip, two opens of one file, per-year
 * data, and status clicks sent as href strings. They also cover the XML view, customer data,
 * linked files and command parameters. Failing calls return -1 or an empty string and leave a
 * message for GetAndResetExceptionMessage. Views are read back by parsing GetXml and finding
 * panels by title and inputs by type and position through TestProject's helpers.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace WFEngine.Tests
{
    public class EngineTests : IDisposable
    {
        private readonly TestProject t = new TestProject();
        /// <summary>
        /// Every test uses this fixture engine, except that SavedProjectOpensWithItsData reopens
        /// the file through a second engine object.
        /// </summary>
        private WFEngineObject Engine { get { return t.Engine; } }

        public void Dispose()
        {
            t.Dispose();
        }

        /// <summary>
        /// Gives the href of the index-th status input, counted from zero, in the panel with this
        /// title; that string is what BrowserClick takes to set the status.
        /// </summary>
        private string StatusHref(string id, string title, int index)
        {
            return TestProject.Input(TestProject.Panel(t.Xml(id), title), "status", index).GetAttribute("href");
        }

        /// <summary>
        /// Reads each status input's state in document order, e.g. {"1","0","0"} when only the
        /// first status of Check papers is set.
        /// </summary>
        private string[] States(string id)
        {
            XmlElement panel = TestProject.Panel(t.Xml(id), "Check papers");
            return panel.SelectNodes("input[@type='status']").Cast<XmlElement>().Select(e => e.GetAttribute("state")).ToArray();
        }

        [Fact]
        public void GetAssemblyVersionGivesTheAssemblyVersion()
        {
            Assert.Equal(typeof(WFEngineObject).Assembly.GetName().Version.ToString(), Engine.GetAssemblyVersion());
        }

        [Fact]
        public void NewProjectStartsWithTheGivenYearSignatureAndSsn()
        {
            string id = t.New("2024", "AB", "556677-8899");

            Assert.NotEqual(string.Empty, id);
            Assert.Equal("2024", Engine.GetCurrentYear(id));
            // Each year in the list ends with Environment.NewLine, so a single year gives one
            // terminated line.
            Assert.Equal("2024" + Environment.NewLine, Engine.GetListOfYears(id));
            Assert.Equal("556677-8899", Engine.GetCustomerSSN(id));
            Assert.Equal("AB", Engine.GetUserSignature(id));
            Assert.Equal(t.Template, Engine.GetTemplateName(id));
        }

        [Fact]
        public void SavedProjectOpensWithItsData()
        {
            string id = t.New();
            string file = Path.Combine(t.Dir, "project.xml");
            Engine.SetCustomerName(id, "Acme");
            Engine.SetCustomerClientId(id, "K-9");
            // BrowserClick returns 0 on success, and the value "1" sets the status.
            Assert.Equal(0, Engine.BrowserClick(StatusHref(id, "Check papers", 0), "1"));
            // A NOTES href sets the entry's note text to the second argument.
            Engine.BrowserClick(id + " E1 NOTES 1", "Ask the bank");
            string fileId = Engine.SetNodeLinkedFile(id, "E1", "/data/invoice.pdf", "Invoice", false);
            // A backslash path; after reopening, the commandlink shows it with each backslash
            // doubled.
            Engine.SetNodeCommandParam(id, "E1", @"D:\work\b.xls");
            // After reopening, the test still expects E3's commandlink to end with Param=report
            // despite this call.
            Engine.SetNodeCommandParam(id, "E3", "changed");
            Engine.SetUsedFile(id, "/data/grid.xml", "file_grid");

            Assert.True(Engine.SaveDataToFile(id, file));
            Assert.Equal(file, Engine.GetUserDataFileName(id));
            // CloseProject returns how many opens of the project remain: 0 here, 1 when the same
            // file is still open under another id.
            Assert.Equal(0, Engine.CloseProject(id));

            // A second engine object reopens the file, so the asserted data comes through the
            // saved file.
            WFEngineObject client = new WFEngineObject();
            string reopened = client.OpenProject(file, t.Template, "2024", "CD");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(client.GetXml(reopened, string.Empty, "B1"));
            XmlElement panel = TestProject.Panel(doc, "Check papers");

            Assert.Equal("Acme", client.GetCustomerName(reopened));
            Assert.Equal("556677-8899", client.GetCustomerSSN(reopened));
            Assert.Equal("K-9", client.GetCustomerClientId(reopened));
            Assert.Equal("1", TestProject.Input(panel, "status").GetAttribute("state"));
            // The panel keeps the signature recorded at creation, not the one passed when
            // reopening.
            Assert.Equal("AB", panel.GetAttribute("sign"));
            Assert.Equal(DateTime.Today.ToShortDateString(), panel.GetAttribute("date"));
            Assert.Equal("Ask the bank", TestProject.Input(panel, "edit").InnerText);
            // The linkedfile href joins the browser id, the reopened project id, the node id and
            // the id that SetNodeLinkedFile returned.
            Assert.Equal("BId=B1|PId=" + reopened + "|NId=E1|FId=" + fileId, TestProject.Input(panel, "linkedfile").GetAttribute("href"));
            Assert.Equal("/data/invoice.pdf", TestProject.Input(panel, "linkedfile").GetAttribute("hint"));
            Assert.EndsWith(@"|Param=D:\\work\\b.xls", TestProject.Attr(panel, "commandlink"));
            Assert.EndsWith("|Param=report", TestProject.Attr(TestProject.Panel(doc, "Sign off"), "commandlink"));
            Assert.Equal("/data/grid.xml", client.GetUsedFile(reopened, "file_grid"));
            Assert.Equal(file, client.GetUserDataFileName(reopened));
        }

        [Fact]
        public void AnEntryWithoutType1ContentIsShownSavedAndReopened()
        {
            // Only E3's Node has its StatusList on the same line with no attributes, so only E3 is
            // rewritten to type 2.
            File.WriteAllText(t.Template, TestProject.TemplateXml.Replace(@"<Node type=""1""><StatusList>", @"<Node type=""2""><StatusList>"));
            string id = t.New();
            string file = Path.Combine(t.Dir, "project.xml");
            Engine.BrowserClick(StatusHref(id, "Check papers", 0), "1");

            XmlElement e3 = TestProject.Panel(t.Xml(id), "Sign off");
            Assert.EndsWith("|Param=report", TestProject.Attr(e3, "commandlink"));
            // A type-2 entry renders no panel href; a status click on it returns -1 and linking a
            // file returns an empty id.
            Assert.Null(e3.SelectSingleNode("panel-attributes/attr[@name='href']"));
            Assert.Equal(-1, Engine.BrowserClick(id + " E3 STATUS S1", "1"));
            Assert.Equal(string.Empty, Engine.SetNodeLinkedFile(id, "E3", "/data/a.pdf", "A", false));
            Engine.DeleteNodeLinkedFile(id, "E3", "x");
            Assert.True(Engine.SaveDataToFile(id, file));
            Engine.CloseProject(id);

            string reopened = Engine.OpenProject(file, t.Template, "2024", "AB");
            // The reopened states match what was saved: the first status of Check papers is set
            // and the others are clear.
            Assert.Equal(new[] { "1", "0", "0" }, States(reopened));
            Assert.Equal(string.Empty, Engine.GetAndResetExceptionMessage());
        }

        [Fact]
        public void OneFileOpenedTwiceSharesOneProject()
        {
            string file = Path.Combine(t.Dir, "project.xml");
            string saved = t.New();
            Engine.SaveDataToFile(saved, file);
            Engine.CloseProject(saved);

            // Opening one file twice gives two distinct ids over one shared project: customer data
            // set through one id shows through the other, while the current year is kept per id.
            string first = Engine.OpenProject(file, t.Template, "2024", "AB");
            string second = Engine.OpenProject(file, t.Template, "2024", "CD");
            Engine.SetCustomerName(first, "Shared");
            Engine.SetCurrentYear(second, "2025");

            Assert.NotEqual(first, second);
            Assert.Equal("Shared", Engine.GetCustomerName(second));
            Assert.Equal("2024", Engine.GetCurrentYear(first));
            // IsProjectOpen stays true until the last id for the file is closed.
            Assert.True(Engine.IsProjectOpen(file, "2024"));
            Assert.Equal(1, Engine.CloseProject(first));
            Assert.Equal(0, Engine.CloseProject(second));
            Assert.False(Engine.IsProjectOpen(file, "2024"));
        }

        [Fact]
        public void YearsAreAddedRenamedAndDeleted()
        {
            string id = t.New("2023");
            Engine.BrowserClick(StatusHref(id, "Check papers", 0), "1");

            // A new year starts with every status clear, and an empty year is ignored, leaving the
            // current year unchanged.
            Engine.SetCurrentYear(id, "2024");
            Engine.SetCurrentYear(id, string.Empty);
            Assert.Equal("2024", Engine.GetCurrentYear(id));
            Assert.Equal(new[] { "0", "0", "0" }, States(id));

            // ReplaceCurrentYear renames the current year in place, so the list holds the first
            // year and the renamed one, not three.
            Engine.ReplaceCurrentYear(id, "2025");
            Assert.Equal("2025", Engine.GetCurrentYear(id));
            Assert.Equal("2023" + Environment.NewLine + "2025" + Environment.NewLine, Engine.GetListOfYears(id));

            // Switching back to the first year restores its own statuses.
            Engine.SetCurrentYear(id, "2023");
            Assert.Equal(new[] { "1", "0", "0" }, States(id));
            // DeleteYear returns true for a listed year and false for one that is not in the list.
            Assert.True(Engine.DeleteYear(id, "2025"));
            Assert.False(Engine.DeleteYear(id, "1999"));
            Assert.Equal("2023" + Environment.NewLine, Engine.GetListOfYears(id));
        }

        [Fact]
        public void UsedFilesAreKeptPerYearAndType()
        {
            string id = t.New("2023");
            // Used files are keyed by type within the current year: setting a type again replaces
            // its path, and a newly added year starts with none.
            Engine.SetUsedFile(id, "/a/grid.xml", "file_grid");
            Engine.SetUsedFile(id, "/a/work.xml", "file_work_template");
            Engine.SetUsedFile(id, "/b/grid.xml", "file_grid");

            Assert.Equal("/b/grid.xml", Engine.GetUsedFile(id, "file_grid"));
            Assert.Equal("/a/work.xml", Engine.GetUsedFile(id, "file_work_template"));

            Engine.SetCurrentYear(id, "2024");
            Assert.Equal(string.Empty, Engine.GetUsedFile(id, "file_grid"));
        }

        [Fact]
        public void BrowserClickSetsStatusesDateSignatureNotesAndExpanded()
        {
            string id = t.New("2024", "AB");
            string today = DateTime.Today.ToShortDateString();

            // S3 is multi-choice and S1 single-choice, so both stay set: states 1,0,1. Setting S2
            // then clears single-choice S1 but not S3: 0,1,1.
            Engine.BrowserClick(StatusHref(id, "Check papers", 2), "1");
            Engine.BrowserClick(StatusHref(id, "Check papers", 0), "1");
            Assert.Equal(new[] { "1", "0", "1" }, States(id));
            XmlElement panel = TestProject.Panel(t.Xml(id), "Check papers");
            // Setting a status stamps the panel with the project's signature and today's date.
            Assert.Equal("AB", panel.GetAttribute("sign"));
            Assert.Equal(today, panel.GetAttribute("date"));

            Engine.BrowserClick(StatusHref(id, "Check papers", 1), "1");
            Assert.Equal(new[] { "0", "1", "1" }, States(id));

            // Clearing S2 with "0" empties sign and date even though the multi-choice S3 is still
            // set.
            Engine.BrowserClick(StatusHref(id, "Check papers", 1), "0");
            panel = TestProject.Panel(t.Xml(id), "Check papers");
            Assert.Equal(string.Empty, panel.GetAttribute("sign"));
            Assert.Equal(string.Empty, panel.GetAttribute("date"));

            // DATE and SIGN hrefs set the stamp directly from the second argument.
            Assert.Equal(0, Engine.BrowserClick(id + " E1 DATE", "2024-12-31"));
            Assert.Equal(0, Engine.BrowserClick(id + " E1 SIGN", "XY"));
            Assert.Equal(0, Engine.BrowserClick(TestProject.Input(panel, "edit").GetAttribute("href"), "Call back"));
            // The EXPANDED argument is the panel's id followed by 1 or 0; only that panel changes,
            // and the others stay at 0.
            Assert.Equal(0, Engine.BrowserClick(id + " E1 EXPANDED", panel.GetAttribute("id") + " 1"));
            XmlDocument doc = t.Xml(id);
            panel = TestProject.Panel(doc, "Check papers");
            Assert.Equal("2024-12-31", panel.GetAttribute("date"));
            Assert.Equal("XY", panel.GetAttribute("sign"));
            Assert.Equal("Call back", TestProject.Input(panel, "edit").InnerText);
            Assert.Equal("1", TestProject.Attr(panel, "expanded"));
            Assert.Equal("0", TestProject.Attr(TestProject.Panel(doc, "Choose form"), "expanded"));

            Engine.BrowserClick(id + " E1 EXPANDED", panel.GetAttribute("id") + " 0");
            Assert.Equal("0", TestProject.Attr(TestProject.Panel(t.Xml(id), "Check papers"), "expanded"));

            // An unknown command word or an unknown project id makes BrowserClick return -1.
            Assert.Equal(-1, Engine.BrowserClick(id + " E1 RENAME", "x"));
            Assert.Equal(-1, Engine.BrowserClick("unknown E1 STATUS S1", "1"));
        }

        [Fact]
        public void GetXmlRendersHeadlinesPanelsAndInputs()
        {
            string id = t.New();
            // E2 has grouptype 1; after choosing B, its panel carries status 2 and renders no
            // status inputs.
            Engine.BrowserClick(id + " E2 STATUS B", "1");
            string temp = Path.Combine(t.Dir, "view.xml");
            // A non-empty path makes GetXml also write the view to that file, which is compared
            // with the returned string at the end.
            string xml = Engine.GetXml(id, temp, "B1");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);

            XmlNodeList headlines = doc.SelectNodes("/Controls/headlinepanel");
            Assert.Equal(new[] { "Start|headlinepanel_1", "End|headlinepanel_2" },
                headlines.Cast<XmlElement>().Select(h => h.GetAttribute("title") + "|" + h.GetAttribute("id")));
            // Headlines and panels are numbered in document order across the whole view; mandatory
            // is 1 for the Must entry and 0 for the May entry.
            Assert.Equal(new[] { "panel_1|1", "panel_2|0" },
                headlines[0].SelectNodes("panel").Cast<XmlElement>().Select(p => p.GetAttribute("id") + "|" + p.GetAttribute("mandatory")));
            Assert.Equal("panel_3", ((XmlElement)headlines[1].SelectSingleNode("panel")).GetAttribute("id"));

            XmlElement e1 = TestProject.Panel(doc, "Check papers");
            Assert.Equal(id + " E1 STATUS ", TestProject.Attr(e1, "href"));
            Assert.Equal("0", TestProject.Attr(e1, "likedfiles"));
            // Input ids are the panel number, an underscore and a running count; the helptext
            // input gets no id.
            Assert.Equal(new[] { "status|1_1", "status|1_2", "status|1_3", "helptext|", "link|1_4", "linkedfilebutton|1_5", "edit|1_6" },
                e1.SelectNodes("input").Cast<XmlElement>().Select(i => i.GetAttribute("type") + "|" + i.GetAttribute("id")));
            XmlElement s3 = TestProject.Input(e1, "status", 2);
            Assert.Equal(id + " E1 STATUS S3", s3.GetAttribute("href"));
            Assert.Equal("MultiChoice", s3.GetAttribute("choice"));
            Assert.Equal("Reviewed", s3.InnerText);
            // The line break in the help text becomes <br/> inside a CDATA section.
            Assert.Equal("First line<br/>Second line", ((XmlCDataSection)TestProject.Input(e1, "helptext").FirstChild).Value);
            Assert.Equal(id + " E1 LINK help/e1.html", TestProject.Input(e1, "link").GetAttribute("href"));
            Assert.Equal("Guide", TestProject.Input(e1, "link").InnerText);
            Assert.Equal("BId=B1|PId=" + id + "|NId=E1", TestProject.Input(e1, "linkedfilebutton").GetAttribute("href"));
            Assert.Equal(id + " E1 NOTES 1", TestProject.Input(e1, "edit").GetAttribute("href"));
            // Each backslash of the template's command parameter appears doubled in the
            // commandlink.
            Assert.Equal("BId=B1|PId=" + id + "|NId=E1|Prog=sheet.exe|Cmd=AssociatedToFile|Param=C:\\\\in\\\\a.xls", TestProject.Attr(e1, "commandlink"));

            XmlElement e2 = TestProject.Panel(doc, "Choose form");
            Assert.Equal("1", e2.GetAttribute("type"));
            Assert.Equal("2", e2.GetAttribute("status"));
            Assert.Null(TestProject.Input(e2, "status"));

            XmlDocument written = new XmlDocument();
            written.Load(temp);
            Assert.Equal(doc.DocumentElement.OuterXml, written.DocumentElement.OuterXml);
        }

        [Fact]
        public void CustomerDataIsSetAndRead()
        {
            string id = t.New();
            Engine.SetCustomerName(id, "Acme");
            Engine.SetCustomerSSN(id, "112233-4455");
            Engine.SetCustomerClientId(id, "K-9");

            Assert.Equal("Acme", Engine.GetCustomerName(id));
            Assert.Equal("112233-4455", Engine.GetCustomerSSN(id));
            Assert.Equal("K-9", Engine.GetCustomerClientId(id));
        }

        [Fact]
        public void SetTemplateNameIgnoresAnEmptyName()
        {
            string id = t.New();
            Engine.SetTemplateName(id, "other.xml");
            Engine.SetTemplateName(id, string.Empty);

            Assert.Equal("other.xml", Engine.GetTemplateName(id));
        }

        [Fact]
        public void SetNodeCommandParamShowsInTheCommandLink()
        {
            string id = t.New();
            Engine.SetNodeCommandParam(id, "E1", @"\\server\share\c.xls");

            // Every backslash is doubled, so the leading pair becomes four.
            Assert.EndsWith(@"|Param=\\\\server\\share\\c.xls", TestProject.Attr(TestProject.Panel(t.Xml(id), "Check papers"), "commandlink"));
        }

        [Fact]
        public void LinkedFilesAreAddedAndDeleted()
        {
            string id = t.New();
            // The last argument sets embedded: an embedded link renders embedded="1" and no hint,
            // while a non-embedded one carries its path as hint.
            string first = Engine.SetNodeLinkedFile(id, "E1", "/data/a.pdf", "A", true);
            string second = Engine.SetNodeLinkedFile(id, "E1", "/data/b.pdf", "B", false);
            XmlElement panel = TestProject.Panel(t.Xml(id), "Check papers");
            // likedfiles is 1 once the entry has a linked file and 0 without one.
            Assert.Equal("1", TestProject.Attr(panel, "likedfiles"));
            Assert.Equal("1", TestProject.Input(panel, "linkedfile").GetAttribute("embedded"));
            Assert.False(TestProject.Input(panel, "linkedfile").HasAttribute("hint"));

            // Deleting by the id that SetNodeLinkedFile returned leaves only B; an unknown node
            // makes linking return an empty id.
            Engine.DeleteNodeLinkedFile(id, "E1", first);
            panel = TestProject.Panel(t.Xml(id), "Check papers");
            Assert.Equal("B", TestProject.Input(panel, "linkedfile").InnerText);
            Assert.Null(TestProject.Input(panel, "linkedfile", 1));
            Assert.NotEqual(first, second);
            Assert.Equal(string.Empty, Engine.SetNodeLinkedFile(id, "E9", "/data/c.pdf", "C", false));
        }

        [Fact]
        public void GetNodeNameGivesTheEntryTitle()
        {
            string id = t.New();

            Assert.Equal("Choose form", Engine.GetNodeName(id, "E2"));
            // An unknown node id gives an empty name.
            Assert.Equal(string.Empty, Engine.GetNodeName(id, "E9"));
        }

        [Fact]
        public void AFailedCallLeavesItsMessageOnce()
        {
            // A href without a space fails with -1 and leaves a message, which the first read
            // returns and clears.
            Assert.Equal(-1, Engine.BrowserClick("noblank", string.Empty));

            Assert.NotEqual(string.Empty, Engine.GetAndResetExceptionMessage());
            Assert.Equal(string.Empty, Engine.GetAndResetExceptionMessage());
        }

        [Fact]
        public void HookOntoProjectAndLoadFileThrow()
        {
            // Assert.Throws requires exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => Engine.HookOntoProject("project.xml"));
            Assert.Throws<Exception>(() => Engine.LoadFile(t.New(), "project.xml", "2024"));
        }
    }
}
