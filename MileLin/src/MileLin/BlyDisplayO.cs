namespace MileLin
{
    /// <summary>
    /// State shared by everything the viewer draws and picks (components, models, faces, edges):
    /// selection, highlight, visibility, translucency and an override colour. Translucency -1
    /// means "from the colour"; CR is the owning component.
    /// </summary>
    public class BlyDisplayO
    {
        /// <summary>
        /// When set, showing a component shows all its descendants too; the viewer clears it while
        /// it isolates or inverts visibility.
        /// </summary>
        public static bool accendituttifigli = true;

        public bool Selected_;
        public bool HighLight_;
        public bool isVisible_ = true;
        public float Translucency_ = -1;
        public float[] color;
        public ComponenteBlyR CR;
        public bool hiddenByParent;
        public bool hiddenByRefSet;

        public virtual bool Selected { get { return Selected_; } set { Selected_ = value; } }
        public virtual bool HighLight { get { return HighLight_; } set { HighLight_ = value; } }
        public virtual bool isVisible { get { return isVisible_; } set { isVisible_ = value; } }

        /// <summary>
        /// Run after a component is shown or hidden: its subtree is hidden by it, or shown again;
        /// a shown component also shows its parents (only them, not their other children).
        /// </summary>
        protected void SetParentsShown()
        {
            ComponenteBlyR C = this as ComponenteBlyR;
            if (C == null)
                return;
            foreach (ComponenteBlyR cr in C.ChildrenBly2)
                SetHiddenByParent(cr, !C.isVisible_);
            if (C.isVisible_)
                for (ComponenteBlyR p = C.ParentComponent; p != null; p = p.ParentComponent)
                {
                    p.isVisible_ = true;
                    p.hiddenByParent = false;
                }
        }

        private static void SetHiddenByParent(ComponenteBlyR cr, bool hidden)
        {
            cr.hiddenByParent = hidden;
            if (!hidden && accendituttifigli)
                cr.isVisible_ = true;
            // A child hidden on its own keeps its subtree hidden.
            if (hidden || cr.isVisible_)
                foreach (ComponenteBlyR c in cr.ChildrenBly2)
                    SetHiddenByParent(c, hidden);
        }
    }
}
