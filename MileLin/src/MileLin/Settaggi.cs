/*
 * Saves and restores a fixed list of public RenderC fields by name through reflection.
 * SaveSettings writes every listed field as a line; GetSettings sets only the lines whose name is
 * in that list, and Leggi parses each value back to the field's type in the form Scrivi wrote it.
 * Both use the invariant culture, so a file reads back the same whatever the system locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace MileLin.Settaggi
{
    /// <summary>
    /// Viewer settings (mouse buttons, sensitivity, colours, what is shown) kept between sessions in
    /// Settaggi.txt, one "name=value" per line, in the user's application data folder (Bly3D).
    /// </summary>
    public static class Settaggi
    {
        /// <summary>
        /// Each name must match a public field of RenderC, because GetField looks it up by exactly
        /// this text.
        /// </summary>
        static readonly string[] Campi = {
            "MousePanCombination", "MouseZoomCombination", "MouseRotateCombination",
            "MousePanCombinationModifier", "MouseZoomCombinationModifier", "MouseRotateCombinationModifier",
            "MousePanCombinationValue", "MouseZoomCombinationValue", "MouseRotateCombinationValue",
            "sensivity", "zoomFactor", "invertCTRL", "showEdges", "usewallpaper", "RenderSysRif",
            "showSelectionBehind", "ShowMenuToolBar", "showHandle", "backgroundcolor", "diffuseLight" };

        public static string FileSettaggi
        {
            // The path is built again on every use, from the current user's application data
            // folder.
            get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bly3D"), "Settaggi.txt"); }
        }

        /// <summary>
        /// Reads the saved settings into R; missing or unreadable values keep R's defaults.
        /// </summary>
        public static void GetSettings(RenderC R)
        {
            // With no file yet, R keeps all its defaults.
            if (!File.Exists(FileSettaggi)) return;
            // The whole file is read before any field is set, so an IOException here leaves R as
            // it was.
            try
            {
                foreach (string riga in File.ReadAllLines(FileSettaggi))
                {
                    int i = riga.IndexOf('=');
                    // Lines with no '=' or starting with it, and unknown names, are skipped; for
                    // example "zoomFactor=1.5" gives i = 10, the name "zoomFactor" and the value
                    // "1.5".
                    if (i <= 0 || Array.IndexOf(Campi, riga.Substring(0, i)) < 0) continue;
                    FieldInfo FI = typeof(RenderC).GetField(riga.Substring(0, i));
                    // A value that fails to parse or convert is ignored, and that field keeps the
                    // value it already had in R.
                    try { FI.SetValue(R, Leggi(FI.FieldType, riga.Substring(i + 1))); }
                    catch (Exception) { }
                }
            }
            catch (IOException) { }
        }

        public static void SaveSettings(RenderC R)
        {
            List<string> righe = new List<string>();
            foreach (string campo in Campi)
                righe.Add(campo + "=" + Scrivi(typeof(RenderC).GetField(campo).GetValue(R)));
            try
            {
                // The Bly3D folder is created first, since WriteAllLines does not create it; any
                // failure here leaves the settings unsaved without notice.
                Directory.CreateDirectory(Path.GetDirectoryName(FileSettaggi));
                File.WriteAllLines(FileSettaggi, righe.ToArray());
            }
            catch (Exception) { }
        }

        static object Leggi(Type T, string s)
        {
            // Enums are stored by name, which Convert.ToString writes and Enum.Parse reads back.
            if (T.IsEnum) return Enum.Parse(T, s);
            if (T == typeof(float[]))
                return Array.ConvertAll(s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), x => float.Parse(x, CultureInfo.InvariantCulture));
            return Convert.ChangeType(s, T, CultureInfo.InvariantCulture);
        }

        static string Scrivi(object v)
        {
            // The "R" format makes floats read back exactly; a colour {0.2, 0.5, 1} becomes "0.2
            // 0.5 1", which Leggi splits on spaces.
            if (v is float[]) return string.Join(" ", Array.ConvertAll((float[])v, x => x.ToString("R", CultureInfo.InvariantCulture)));
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
