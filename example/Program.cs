/*
 * Runs the engine once from the command line: it creates a project from a template for the current
 * year, clicks the first status input in the browser view, and links a file to that status's
 * entry. It then saves, closes, reopens the saved file against the same template, and prints the
 * view, the customer data and the year list. Every checked call reports failure through Succeeded,
 * but only failures of creating, saving or reopening end the run with exit code 1.
 */
using System;
using System.IO;
using System.Xml;
using WFEngine;

namespace WFEngineExample
{
    /// <summary>
    /// Plays the client application once: a new project from a template, a status checked in the
    /// browser view, a linked file, save, close, reopen and the rendered XML.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly two paths are needed; anything else prints the usage line and returns 1.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: WFEngineExample <template.xml> <project.xml>");
                return 1;
            }
            string template = Path.GetFullPath(args[0]);
            string projectFile = Path.GetFullPath(args[1]);
            string year = DateTime.Today.Year.ToString();
            WFEngineObject engine = new WFEngineObject();

            string id = engine.NewProject(template, year, "JD", "556677-8899");
            // An empty project id is treated as failure here, since NewProject returns an id
            // string rather than a status.
            if (!Succeeded(engine, "NewProject", id.Length > 0))
                return 1;
            engine.SetCustomerName(id, "Acme Ltd");

            // The browser view sends back the href of the status the user clicked.
            XmlDocument view = new XmlDocument();
            view.LoadXml(engine.GetXml(id, string.Empty, "browser1"));
            string href = ((XmlElement)view.SelectSingleNode("//input[@type='status']")).GetAttribute("href");
            Succeeded(engine, "BrowserClick", engine.BrowserClick(href, "1") == 0);
            // The status href is space separated with the node id as its second token, e.g. id + "
            // E1 STATUS S1" gives E1, which SetNodeLinkedFile needs.
            string nodeId = href.Split(' ')[1];
            Succeeded(engine, "SetNodeLinkedFile", engine.SetNodeLinkedFile(id, nodeId, "/tmp/invoice.pdf", "Invoice", false).Length > 0);
            if (!Succeeded(engine, "SaveDataToFile", engine.SaveDataToFile(id, projectFile)))
                return 1;
            engine.CloseProject(id);

            id = engine.OpenProject(projectFile, template, year, "JD");
            if (!Succeeded(engine, "OpenProject", id.Length > 0))
                return 1;
            Console.WriteLine(engine.GetXml(id, string.Empty, "browser1"));
            Console.WriteLine("Customer: " + engine.GetCustomerName(id) + ", " + engine.GetCustomerSSN(id));
            Console.WriteLine("Years:");
            Console.Write(engine.GetListOfYears(id));
            return 0;
        }

        /// <summary>
        /// Returns ok unchanged; on false it prints and clears the engine's last exception message,
        /// so a later failure shows only its own message.
        /// </summary>
        static bool Succeeded(WFEngineObject engine, string call, bool ok)
        {
            if (!ok)
            {
                Console.WriteLine(call + " failed: " + engine.GetAndResetExceptionMessage());
            }
            return ok;
        }
    }
}
