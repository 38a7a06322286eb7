using System;
using System.Diagnostics;
using System.IO;

namespace MELNOTOR
{
    /// <summary>
    /// Logging helpers that swallow their own failures so callers are not interrupted.
    /// </summary>
    public static class Macro
    {
        public static string LOG_FILE_ = null;


        /// <summary>
        /// Resolves lazily to MELNOTORLog.txt in the temp path. Setting null restores that default
        /// on the next read.
        /// </summary>
        public static string LOG_FILE
        {
            get
            {

                if (LOG_FILE_ == null)
                {
                    LOG_FILE_ = System.IO.Path.Combine(
                        System.IO.Path.GetTempPath(), "MELNOTORLog.txt");
                }
                return LOG_FILE_;
            }
            set { LOG_FILE_ = value; }
        }


        //delete log file if possible
        public static void del_log()
        {
            try //no message if failed
            {
                if (File.Exists(LOG_FILE))
                {
                    File.Delete(LOG_FILE);
                }
            }
            catch (Exception Ex1)
            {
            }
        }

        //log file and line number
        public static void g_f_l_f()
        {
            // Only access and IO errors are caught here. Other exceptions propagate.
            try//no message if failed
            {
                var f = new StackTrace(true).GetFrame(0);
                string FN = f.GetFileName();
                int x = f.GetFileLineNumber();
                File.AppendAllText(LOG_FILE, FN + "\t" + x + Environment.NewLine);
            }
            catch (UnauthorizedAccessException UAE)
            {
            }
            catch (IOException IOE)
            {
            }
        }

        //log (append) variabile (with its type name)
        public static void g_f_f(Object X)
        {
            try//no message if failed
            {
                Type t = X.GetType();
                File.AppendAllText(LOG_FILE, t.Name + "=-" +
                    Convert.ToString(X) + "-" + Environment.NewLine);
            }
            catch (Exception Ex1)
            {
            }
        }

        /// <summary>
        /// Same as g_f_f, with the time of day added.
        /// </summary>
        public static void g_f_eve_f(Object X)
        {
            try//no message if failed
            {
                Type t = X.GetType();
                File.AppendAllText(LOG_FILE, t.Name + "=-" +
                    Convert.ToString(X) + "-" +
                   DateTime.Now.TimeOfDay + Environment.NewLine);
            }
            catch (Exception Ex1)
            {
            }
        }
    }
}
