/*
 * Debug logging helpers that append text to a single log file. By default the file is
 * MELNOTORLog.txt in the system temp folder, unless LOG_FILE is assigned first. Each writer builds
 * its whole text in memory and appends it in one call, catching exceptions so that a failure
 * writes nothing and does not reach the caller. g_f_l_f catches only I/O and access errors. test
 * and Log just forward to the matching g_f_f overload.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace MileLin 
{
    public static class Macro
    {
        public static string LOG_FILE_;
        public static string LOG_FILE
        {
            get 
            {
                // The default is built lazily on first read, so a path assigned earlier through
                // the setter is kept.
                if (LOG_FILE_ == null)
                {
                    LOG_FILE_ =  System.IO.Path.Combine(System.IO.Path.GetTempPath(), "MELNOTORLog.txt");
                }
                return LOG_FILE_; 
            }

            set
            {
                LOG_FILE_ = value;
            }
        }
      
        public static void del_log()
        {       
            // A delete that fails, for example on a locked file, is ignored.
            if (System.IO.File.Exists(LOG_FILE))
            {
                try
                {
                    System.IO.File.Delete(LOG_FILE);
                }
                catch (Exception)
                {}
            }
        }

        public static void g_f_l_f()
        {
            try
            {
            // The file name and line come from debug symbols; without them they are null and 0.
            string file_name = new System.Diagnostics.StackTrace(true).GetFrame(0).GetFileName();
            int line_number = new System.Diagnostics.StackTrace(true).GetFrame(0).GetFileLineNumber();

            System.IO.File.AppendAllText(LOG_FILE,file_name + "\t"+line_number+Environment.NewLine);
            }
            catch (UnauthorizedAccessException ) { }
            catch (IOException ) { }
        }

        /// <summary>
        /// Accepts a long and writes nothing.
        /// </summary>
        public static void g_f_f(long a)
        {
        }

        public static void g_f_f(string text, double []X)
        {
            try
            {
            string astr = text+"   ";

            for(int i=0;i<X.Length;i++)
            {
                astr+=X[i]+"   ";
            }

            System.IO.File.AppendAllText(LOG_FILE,  astr +  "\r\n");
            }
            catch (Exception ) { }
        }

        public static void g_f_f(double []X)
        {
            try
            {
            string astr ="";

            for(int i=0;i<X.Length;i++)
            {
                astr+=X[i]+"   ";
            }

            System.IO.File.AppendAllText(LOG_FILE,  astr +  "\r\n");
            }
            catch (Exception ) { }
        }

        public static void g_f_f(float []X)
        {
            try
            {
            string astr ="";

            for(int i=0;i<X.Length;i++)
            {
                astr+=X[i]+"   ";
            }

            System.IO.File.AppendAllText(LOG_FILE,  astr +  "\r\n");
            }
            catch (Exception ) { }
        }

        public static void g_f_mat(double []X)
        {
            try
            {
            string out_="";
            for(int ri = 0;ri < 4; ri++)
            {
                for(int ci = 0;ci < 4; ci++)
                {
                    // Reads X as a row-major 4×4 matrix, one row per line. An array with fewer
                    // than 16 entries throws inside the try, so nothing is written.
                    out_ += X[ri*4+ci] + "   ";
                }
                out_ += "\r\n";
            }

            System.IO.File.AppendAllText(LOG_FILE,  out_);
            }
            catch (Exception ) { }
        }

        public static void g_f_f(int []X)
        {
            try
            {
            // Only the first three entries are logged; a shorter array writes nothing.
            System.IO.File.AppendAllText(LOG_FILE,  X[0] +  "  " + X[1] + "  " + X[2] + "\r\n");
            }
            catch (Exception ) { }
        }

        public static void g_f_f(Object X)
        {
            try
            {
            Object c = X;
            // A null X makes GetType throw, which is caught, so null values never reach the log.
            Type type = c.GetType();

            System.IO.File.AppendAllText(LOG_FILE, type.Name + "=-" + System.Convert.ToString(X) + "-"+ Environment.NewLine);
            }
            catch (Exception ) { }
        }

        public static void test(Object X) { g_f_f(X); }
        public static void test(double[] X) { g_f_f(X); }
        public static void test(string text, double[] X) { g_f_f(text, X); }
        public static void Log(Object X) { g_f_f(X); }

        public static void g_f_eve_f(Object X)
        {
            try
            {
            Object c = X;
            Type type = c.GetType();

            // Same line as g_f_f(Object), with the current time of day added after the closing
            // dash.
            System.IO.File.AppendAllText(LOG_FILE, type.Name + "=-" + System.Convert.ToString(X) + "-"+DateTime.Now.TimeOfDay+Environment.NewLine);
            }
            catch (Exception ) { }
        }
    }
}
