/*
 * Maps a predefined colour name in field 0 to an RGB triple whose components are each 0 or 1.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class DRAUGHTING_PRE_DEFINED_COLOUR
    {
        public double[] rgb;

        public DRAUGHTING_PRE_DEFINED_COLOUR(string S)
        {
            string[] funz = GM.CampiFunzione(S);
            // Quotes are trimmed and the name is lower-cased, so 'RED' and 'red' both give {1, 0,
            // 0}.
            funz[0] = funz[0].Trim('\'').ToLower();
            if (funz[0] == "red")
                this.rgb = new double[] { 1.0, 0, 0 };
            else if (funz[0] == "cyan")
                this.rgb = new double[] { 0, 1.0, 1.0 };
            else if (funz[0] == "white")
                this.rgb = new double[] { 1.0, 1.0, 1.0 };
            else if (funz[0] == "black")
                this.rgb = new double[] { 0, 0, 0 };
            else if (funz[0] == "yellow")
                this.rgb = new double[] { 1.0, 1.0, 0 };
            else if (funz[0] == "green")
                this.rgb = new double[] { 0, 1.0, 0 };
            else if (funz[0] == "blue")
                this.rgb = new double[] { 0, 0, 1.0 };
            else if (funz[0] == "magenta")
                this.rgb = new double[] { 1.0, 0, 1.0 };
            else
            {
                // Any unlisted name is passed to Macro.g_f_f after a line of asterisks, and the
                // colour then falls back to white.
                Macro.g_f_f("****************************************************************\r\n" + funz[0]);
                this.rgb = new double[] { 1.0, 1.0, 1.0 };
            }
        }
    }
}
