using System;
using System.Windows.Forms;

namespace StepLicCSharp
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Each run starts with a fresh log, then reads one assembly and writes it back out.
            MELNOTOR.Macro.del_log();
            StepLib.StepAssembly SA = new StepLib.StepAssembly();
            SA.LeggiStepFile(@"c:\temp\assy3.stp");
            SA.ScriviStep(@"c:\temp\test_out3.stp");
        }
    }
}
