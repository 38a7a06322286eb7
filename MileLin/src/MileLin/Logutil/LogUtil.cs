/*
 * Appends single debug values to a fixed text log file, one line each: a string shown quoted and
 * then dash-wrapped, an integer, or a double with six decimals.
 */
using System;
using System.IO;

namespace MileLin.Logutil
{
    public static class LogUtil
    {
        public static string LOG_FILE = "C:/temp/Bly_Log_CS.txt";

        public static void g_f_s_f(string S)
        {
            File.AppendAllText(LOG_FILE, "\t\"" + S + "\" = -" + S + "-\n");
        }
        public static void g_f_d_f(int D)
        {
            File.AppendAllText(LOG_FILE, "\t-" + D.ToString() + "-\n");
        }
        public static void g_f_f_f(double D)
        {
            File.AppendAllText(LOG_FILE, "\t-" + String.Format("{0:0.000000}", D) + "-\n");
        }
    }
}
