// A caller of ARGuidelineC, with the stand-in for the ARToolKit calls: a panel on ARGuideline's Form1 and a
// callback, the frame layout, the 3D projection, and the video shut down on Dispose.
using System;
using System.Windows.Forms;
using ARGuideline;

static unsafe class Program
{
    static void Main()
    {
        Form1 form = new Form1();
        Panel panel = new Panel { Dock = DockStyle.Fill };
        form.Controls.Add(panel);
        using (ARGuidelineC ar = new ARGuidelineC(() => Console.WriteLine("callback"), panel))
        {
            Console.WriteLine("frame " + ar.W + "x" + ar.H + ", stride " + ar.Stride + ", " + ar.PixelFormat
                + ", marker centre (" + ar.patt_center[0] + ", " + ar.patt_center[1] + ")");
            ar.SettaProj();
            Console.WriteLine("3D mode " + Module1.Modo3D + ", camera window " + string.Join(",", Module1.FinestraCamera));
            ar.BackFunc();
        }
        Console.WriteLine("after Dispose: 3D mode " + Module1.Modo3D);
        form.Dispose();
    }
}
