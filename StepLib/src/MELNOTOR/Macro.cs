/*
 * Writes diagnostic text to one fixed log file. del_log removes the file, and each writer adds one
 * line with File.AppendAllText, which creates the file if it is missing, so the writers need no
 * setup and can be called in any order. Errors that the writers catch are swallowed, so logging
 * does not interrupt the caller.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace MELNOTOR
{
    public static class Macro
    {
        /// <summary>
        /// Every method here uses this one path. Its folder must already exist, otherwise
        /// AppendAllText throws and the writer drops the line.
        /// </summary>
        public const string LOG_FILE = "c:/temp/log.txt";
        public static void del_log()
        { if (File.Exists(LOG_FILE)) File.Delete(LOG_FILE); }

        //Stampa filename e linenumber sul file di log
        public static void g_f_l_f()
        {
            // Frame 0 of a new StackTrace is the frame of g_f_l_f itself. Without debug symbols,
            // GetFileName gives null and the line number is 0, so the logged line becomes a tab
            // followed by 0.
            try
            {
                //Grab the file name if possible
                string fileName = new StackTrace(true).
                                         GetFrame(0).
                                         GetFileName();

                //Grab the line number if possible
                int lineNumber = new StackTrace(true).
                                        GetFrame(0).
                                        GetFileLineNumber();

                File.AppendAllText(LOG_FILE, 
                    fileName +
                    "\t" +
                    lineNumber +
                    System.Environment.NewLine);
            }
            catch (UnauthorizedAccessException)
            {

            }
            catch (IOException)
            {
                
            }
        }
        
        //Stampa Tipo di variabile X - Contenuto di X
        public static void g_f_f(object X)
        {
            try
            {
                // A null X throws here and the catch drops the call. Example: g_f_f(5) appends
                // "Int32=-5-".
                Type ty = X.GetType();
                File.AppendAllText(LOG_FILE,
                    ty.Name +
                    "=-" +
                    Convert.ToString(X) +
                    "-" +
                    System.Environment.NewLine);
            }
            catch (Exception)
            {
                
            }
        }

        //Stampa Tipo di variabile - Contenuto di variabile - ORA:MINUTI:SECONDI
        public static void g_f_eve_f(object X)
        {
            try
            {
                // Writes the same text as g_f_f followed by DateTime.Now.TimeOfDay, e.g.
                // "Int32=-5-14:03:07.1234567".
                Type ty = X.GetType();
                File.AppendAllText(LOG_FILE,
                    ty.Name +
                    "=-" +
                    Convert.ToString(X) +
                    "-" +
                    DateTime.Now.TimeOfDay +
                    System.Environment.NewLine);
            }
            catch (Exception)
            {

            }
        }
    }
}
