// Example host of the NX2Bly add-in (NX2Bly3dLib2 + Any2BlyC) on the NX stand-in (stubs/NXOpen): NX displays parts/assy.prt (a block
// and a cylinder placed on it), runs the add-in as NX does, and the user presses OK on its settings window; the .bly
// it writes is read back. Then the viewer's way: RenderC.OpenFile on the same .prt, with UGII_ROOT_DIR at nx/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MileLin;
using NX2Bly3dLib2;
using NXOpen;

namespace NX2BlyHost
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, prt = Path.Combine(dir, "parts", "assy.prt");
            // The user's load options: components from the assembly's folder.
            Session.GetSession().Parts.LoadOptions.ComponentLoadMethod = LoadOptions.LoadMethod.FromDirectory;
            Session.GetSession().Parts.OpenDisplay(prt, out PartLoadStatus status);

            // The user presses OK on the settings window when it shows.
            Application.Idle += (o, e) =>
            {
                foreach (Settaggi s in Application.OpenForms.OfType<Settaggi>().Where(s => s.Visible).ToList())
                    s.AcceptButton.PerformClick();
            };
            NX2Bly3d.Main(new string[0]);
            // NX's event loop, until the add-in closes its window.
            Application.OpenForms.OfType<Settaggi>().Single().FormClosed += (o, e) => Application.ExitThread();
            Application.Run();
            string bly = Path.ChangeExtension(prt, ".bly");
            AssemblyBly read = new AssemblyBly(bly);
            read.ReadFile();
            Print("Add-in wrote " + bly, read);

            Environment.SetEnvironmentVariable("UGII_ROOT_DIR", Path.Combine(dir, "nx"));
            Print("Viewer opened " + prt, new RenderC().OpenFile(prt, false));
        }

        static void Print(string title, AssemblyBly a)
        {
            Console.WriteLine(title);
            foreach (ParteBly p in a.PLL[0])
            {
                Console.WriteLine("  part " + p.partName + " [" + string.Join(", ", p.stringhe ?? new List<string>()) + "], " + (p.Tavole?.Count ?? 0) + " drawing sheets");
                foreach (ModelloBly m in p.MB)
                    Console.WriteLine("    model [" + string.Join(", ", m.stringhe ?? new List<string>()) + "]: " + m.AllFaces.Length + " faces, " + m.AllFaces.Sum(f => f.num_tri) + " triangles");
                // where each component puts its part's models: their box in the assembly
                foreach (ComponenteBly c in p.ChildrenBly)
                {
                    var corners = c.Part.MB.SelectMany(m => Enumerable.Range(0, 8).Select(i => MELNOTORMath.TransformPoint(
                        new[] { m.modelBox[(i & 1) * 3], m.modelBox[1 + (i & 2) / 2 * 3], m.modelBox[2 + (i & 4) / 4 * 3] }, c.Mat))).ToList();
                    Console.WriteLine("    component " + c.instanceName + " (" + c.Part.partName + ") [" + string.Join(", ", c.attributes ?? new string[0]) + "] from " + string.Join(" ", Enumerable.Range(0, 3).Select(k => Math.Round(corners.Min(q => q[k]), 3)))
                        + " to " + string.Join(" ", Enumerable.Range(0, 3).Select(k => Math.Round(corners.Max(q => q[k]), 3))));
                }
            }
        }
    }
}
