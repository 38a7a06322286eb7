using System;
using System.Drawing;

namespace JalvoVo
{
    /// <summary>
    /// Saved place of one tool strip (ToolBarManager, TB.loc): ParentName is the index of the
    /// panel it sits in.
    /// </summary>
    [Serializable]
    public class ToolStripSettings
    {
        public string Name;
        public int ParentName;
        public Point Location;
        public bool Visible;
    }
}
