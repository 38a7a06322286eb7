// Example host of the NX2GL add-in: does NX's part with the NX stand-in (stubs/NXOpen). It opens the displayed
// assembly parts/item.prt (a piece, its stock and clamp CL1 of two rests from the clamp library ../JALVOVO), runs the
// add-in as NX does, and prints the clamp components and seat features in the session afterwards, and the clamps
// that LeggiMELNOTOR reads from the file GuideLine gave back.
using System;
using System.IO;
using Any2GL;
using NXOpen;
using NXOpen.Assemblies;
using NXOpen.Features;

namespace NX2GLHost
{
    static class Program
    {
        static void Main()
        {
            Session nxs = Session.GetSession();
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // The user's load options: components from the assembly's folder and the clamp library.
            nxs.Parts.LoadOptions.ComponentLoadMethod = LoadOptions.LoadMethod.SearchDirectories;
            nxs.Parts.LoadOptions.SetSearchDirectories(new[] { Path.Combine(dir, "parts"), Path.Combine(dir, "..", "JALVOVO") }, new[] { false, true });
            nxs.Parts.OpenDisplay(Path.Combine(dir, "parts", "item.prt"), out PartLoadStatus status);

            NX2GL.NX2GL_.Main(new string[0]);

            Part display = nxs.Parts.Display;
            foreach (Component c in display.ComponentAssembly.RootComponent.GetChildren())
            {
                Console.WriteLine("Component " + c.Name + " (" + c.DisplayName + ")");
                foreach (Component clampCompo in c.GetChildren())
                {
                    clampCompo.GetPosition(out Point3d p, out Matrix3x3 m);
                    Console.WriteLine("  clamp component " + clampCompo.DisplayName + " at " + p.X + " " + p.Y + " " + p.Z);
                }
                foreach (Feature f in ((Part)c.Prototype).Features)
                    Console.WriteLine("  feature " + f.Name + " (" + f.GetType().Name + ")");
            }
            string melnotor = Path.ChangeExtension(display.FullPath, ".melnotor");
            Any2GL_ A = new Any2GL_();
            Console.WriteLine("LeggiMELNOTOR " + melnotor + ": " + A.LeggiMELNOTOR(melnotor));
            foreach (Clamp c in A.NewClamps)
            {
                Console.WriteLine("  clamp " + c.clampName + " mode " + c.ClampMode + ", matrix " + c.matrixString);
                foreach (Componente k in c.Componenti)
                    Console.WriteLine("    " + k.Name + " from " + k.fileName + " at " + k.compoMat[12] + " " + k.compoMat[13] + " " + k.compoMat[14]);
            }
        }
    }
}
