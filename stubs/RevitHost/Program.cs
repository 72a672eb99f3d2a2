/*
 * Stand-in for the Revit host program, the host's part and no more:
 *     RevitHost <model file> <add-in assembly> <command class> [<model file out>]
 * It reads the model file (format: stubs/RevitAPI/ModelFile.cs), selects the model's walls, creates
 * the command and calls Execute with the active document, as Revit does when the command's ribbon
 * button is clicked, prints the result and the message, and writes the model back. The add-in's
 * IExternalApplication.OnStartup (the ribbon) is not called: it needs WPF, which Mono lacks.
 */
using System;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: RevitHost <model file> <add-in assembly> <command class> [<model file out>]");
                return 2;
            }
            Document document = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(args[0]);
            var uiDocument = new UIDocument(document);
            uiDocument.Selection.SetElementIds(new FilteredElementCollector(document).OfClass(typeof(Wall)).Select(w => w.Id).ToList());

            var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(args[1]).GetType(args[2], true));
            string message = "";
            Result result = command.Execute(new ExternalCommandData(new UIApplication(uiDocument)), ref message, new ElementSet());
            Console.WriteLine($"{args[2]}: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}");

            if (args.Length > 3)
            {
                document.SaveAs(args[3]);
                Console.WriteLine($"Model written to {args[3]}");
            }
            return result == Result.Succeeded ? 0 : 1;
        }
    }
}
