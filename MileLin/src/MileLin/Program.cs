using System;
using System.IO;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Start of the Bly viewer: MileLin.exe [file [-delInput]]. The window is a BlyFormL2, drawn
    /// on by a RenderC; the file, when given, is opened once the window shows. -delInput (as
    /// RenderC.Export starts a new viewer on a temporary .bly) deletes the file after reading it.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            BlyFormL2 W = new BlyFormL2();
            RenderC R = new RenderC(W.RenderPanel.Handle);
            W.R = R;
            R.F = W;
            R.RenderPanel2 = W.RenderPanel;
            R.treeView1 = W.treeView1;
            W.Shown += delegate
            {
                if (args.Length == 0) return;
                W.OpenFile(args[0]);
                if (args.Length > 1 && args[1] == "-delInput") File.Delete(args[0]);
            };
            Application.Run(W);
        }
    }
}
