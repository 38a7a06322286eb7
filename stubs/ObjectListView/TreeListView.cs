// Stand-in for the ObjectListView library (BrightIdeasSoftware.TreeListView), which is not served
// on NuGet: only the members the Bly viewer's BOM tree (BrigthTreeC) calls. It is a plain WinForms
// ListView in details view that shows the expanded rows of a tree of model objects, indented by
// depth, with check boxes driven by the CheckStateGetter/Putter delegates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate bool CanExpandGetterDelegate(object model);
    public delegate IEnumerable ChildrenGetterDelegate(object model);
    public delegate CheckState CheckStateGetterDelegate(object rowObject);
    public delegate CheckState CheckStatePutterDelegate(object rowObject, CheckState newValue);
    public delegate string CellToolTipGetterDelegate(OLVColumn column, object modelObject);
    public delegate object ImageGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        /// <summary>Gives the image key (or index) of a row.</summary>
        public ImageGetterDelegate ImageGetter;
    }

    public class OLVListItem : ListViewItem
    {
        public object RowObject;
        internal int Depth;
        public OLVListItem(object rowObject) { RowObject = rowObject; }
    }

    /// <summary>
    /// Only the clicked row is carried here, unlike ObjectListView's CellClickEventArgs, which also
    /// gives the column, subitem and location of the click.
    /// </summary>
    public class CellClickEventArgs : EventArgs
    {
        public OLVListItem Item;
        public CellClickEventArgs(OLVListItem item) { Item = item; }
    }

    public class TreeListView : ListView
    {
        public CanExpandGetterDelegate CanExpandGetter;
        public ChildrenGetterDelegate ChildrenGetter;
        public CheckStateGetterDelegate CheckStateGetter;
        public CheckStatePutterDelegate CheckStatePutter;
        public CellToolTipGetterDelegate CellToolTipGetter;
        public event EventHandler<CellClickEventArgs> CellClick;

        IEnumerable roots;
        readonly HashSet<object> expanded = new HashSet<object>();
        bool filling;

        public TreeListView()
        {
            View = View.Details;
            FullRowSelect = true;
            CheckBoxes = true;
        }

        /// <summary>Top-level rows; setting them rebuilds the list.</summary>
        public IEnumerable Roots
        {
            get { return roots; }
            set { roots = value; RebuildAll(true); }
        }

        public IList SelectedObjects
        {
            get
            {
                List<object> l = new List<object>();
                foreach (ListViewItem it in SelectedItems) l.Add(((OLVListItem)it).RowObject);
                return l;
            }
        }

        public void Expand(object model) { if (expanded.Add(model)) RebuildAll(true); }

        public void Collapse(object model) { if (expanded.Remove(model)) RebuildAll(true); }

        /// <summary>Fills the list again from the roots, keeping what is expanded.</summary>
        public void RebuildAll(bool preserveState)
        {
            if (!preserveState) expanded.Clear();
            filling = true;
            BeginUpdate();
            Items.Clear();
            if (roots != null)
                foreach (object o in roots) AddRow(o, 0);
            EndUpdate();
            filling = false;
        }

        void AddRow(object o, int depth)
        {
            OLVListItem it = new OLVListItem(o);
            it.Depth = depth;
            bool canExpand = CanExpandGetter != null && CanExpandGetter(o);
            // In this stub the row text is the model's ToString, indented with spaces and marked
            // "+ " or "- ", unlike ObjectListView, which takes cell text from the columns and
            // draws its own expand glyphs.
            it.Text = new string(' ', depth * 3) + (canExpand ? (expanded.Contains(o) ? "- " : "+ ") : "  ") + o;
            it.IndentCount = depth;
            if (Columns.Count > 0 && Columns[0] is OLVColumn && ((OLVColumn)Columns[0]).ImageGetter != null)
            {
                object img = ((OLVColumn)Columns[0]).ImageGetter(o);
                if (img is string) it.ImageKey = (string)img; else if (img is int) it.ImageIndex = (int)img;
            }
            if (CheckStateGetter != null) it.Checked = CheckStateGetter(o) == CheckState.Checked;
            // In this stub the tooltip is set once per row from the first column, while
            // ObjectListView asks the getter for the cell under the mouse.
            if (CellToolTipGetter != null && Columns.Count > 0) it.ToolTipText = CellToolTipGetter(Columns[0] as OLVColumn, o);
            Items.Add(it);
            if (canExpand && expanded.Contains(o) && ChildrenGetter != null)
                foreach (object c in ChildrenGetter(o)) AddRow(c, depth + 1);
        }

        protected override void OnItemCheck(ItemCheckEventArgs e)
        {
            base.OnItemCheck(e);
            if (filling || CheckStatePutter == null) return;
            CheckState s = CheckStatePutter(((OLVListItem)Items[e.Index]).RowObject, e.NewValue);
            e.NewValue = s == CheckState.Indeterminate ? e.CurrentValue : s;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            OLVListItem it = GetItemAt(e.X, e.Y) as OLVListItem;
            if (it == null) return;
            // A click on the +/- sign of an expandable row opens or closes it.
            if (CanExpandGetter != null && CanExpandGetter(it.RowObject) && e.X < it.Bounds.Left + 24 + it.Depth * 12)
            {
                if (expanded.Contains(it.RowObject)) Collapse(it.RowObject); else Expand(it.RowObject);
                return;
            }
            if (CellClick != null) CellClick(this, new CellClickEventArgs(it));
        }
    }
}
