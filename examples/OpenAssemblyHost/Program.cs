// Example host of the OpenAssembly journal: does NX's part with the NX stand-in (stubs/NXOpen). It opens the
// displayed assembly (parts/fixture.prt) with its components unloaded, runs the journal as NX does, and prints
// which components the journal opened and whether the session's load options came back as they were.
using System;
using System.IO;
using NXOpen;
using NXOpen.Assemblies;

namespace OpenAssemblyHost
{
    static class Program
    {
        static void Main()
        {
            Session nxs = Session.GetSession();
            LoadOptions options = nxs.Parts.LoadOptions;
            // The user's own options: components from where they were saved, none loaded with the assembly.
            options.ComponentLoadMethod = LoadOptions.LoadMethod.AsSaved;
            options.ComponentsToLoad = LoadOptions.LoadComponents.None;
            options.SetSearchDirectories(new[] { "/opt/nx/parts" }, new[] { false });
            nxs.Parts.OpenDisplay(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "parts", "fixture.prt"), out PartLoadStatus status);
            string before = Path.GetTempFileName(), after = Path.GetTempFileName();
            options.Save(before);
            Console.WriteLine("Displayed assembly: " + nxs.Parts.Display.FullPath);
            Console.WriteLine("Before the journal:");
            Print(nxs.Parts.Display.ComponentAssembly.RootComponent, "  ");

            OpenAssembly.AssemblyOpener.Main(new string[0]);

            options.Save(after);
            Console.WriteLine("After the journal:");
            Print(nxs.Parts.Display.ComponentAssembly.RootComponent, "  ");
            Console.WriteLine("Load options restored: " + (File.ReadAllText(before) == File.ReadAllText(after) ? "yes" : "no"));
            Console.WriteLine("Unload option: " + (Session.LibraryUnloadOption)OpenAssembly.AssemblyOpener.GetUnloadOption(""));
            File.Delete(before);
            File.Delete(after);
        }

        static void Print(Component parent, string indent)
        {
            foreach (Component c in parent.GetChildren())
            {
                Console.WriteLine(indent + c.DisplayName + ": " + (c.Prototype is BasePart p ? "opened " + p.FullPath : "not opened"));
                Print(c, indent + "  ");
            }
        }
    }
}
