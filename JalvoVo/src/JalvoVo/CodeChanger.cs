/*
 * Looks up an alias for a code: the lowercased code, optionally stripped of leading 'c's, is
 * matched against the starts of non-'#' lines of an alias file, and the text after '=' is
 * returned; the file is read once and cached.
 */
using System;
using System.IO;

namespace JalvoVo
{
    public static class CodeChanger
    {
        #region Variables
        static string DefaultPath = Path.Combine(OpenGLForm.DirDRARIRA, "Misc\\Alias.txt");
        static string[] Lines = null;
        #endregion
        public static string ChangeCode(string Code)
        {
            return ChangeCode(Code, true);
        }
        public static string ChangeCode(string Code, bool trim)
        {
            if (!File.Exists(DefaultPath))
            {
                return null;
            }
            Code = Code.ToLower();
            if (trim)
            {
                // TrimStart drops every leading 'c', so "cc12" becomes "12", and "c" becomes
                // empty, which matches the first non-'#' line.
                Code = Code.TrimStart(new char[] { 'c' });
            }
            if (Lines == null)
            {
                Lines = File.ReadAllLines(DefaultPath);
            }
            foreach (var line in Lines)
            {
                if (!line.StartsWith("#") && line.ToLower().StartsWith(Code))
                {
                    var NewCode = line;
                    var index = line.IndexOf('=');
                    // A line without '=' is returned whole, minus any ';' at either end.
                    if (index >= 0)
                    {
                        NewCode = NewCode.Substring(index + 1);
                    }
                    return NewCode.Trim(new char[] { ';' });
                }
            }
            return null;
        }
    }
}
