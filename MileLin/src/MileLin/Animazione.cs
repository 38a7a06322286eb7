using System;
using System.Collections.Generic;

namespace MileLin
{
    /// <summary>
    /// Kinds of recorded action; the value is the code stored in the .bly animation block, where
    /// 2, 4 and 5 carry a zoom and a view matrix and 6 moved components.
    /// </summary>
    public enum TipoAnimazione
    {
        Start = 0, FitAll = 1, CameraMove = 2, ShowHide = 3, ZoomWeelIn = 4, ZoomWeelOut = 5, Move = 6, ZoomIn = 7, ZoomOut = 8
    }

    /// <summary>
    /// A recorded animation: its actions in order, the first being the start position.
    /// </summary>
    public class Animazione
    {
        public List<Azione> azioni = new List<Azione>();
        public StartAction StartPosition;

        public Azione LastAction
        {
            get { return azioni.Count == 0 ? null : azioni[azioni.Count - 1]; }
        }

        /// <summary>Time at which the last action ends.</summary>
        public double EndTime
        {
            get
            {
                double t = 0;
                foreach (Azione a in azioni)
                    t = Math.Max(t, a.startTime + a.duration);
                return t;
            }
        }

        public void Dispose()
        {
            azioni.Clear();
            StartPosition = null;
        }
    }

    /// <summary>
    /// One recorded action, played by execute on the viewer.
    /// </summary>
    public class Azione
    {
        public TipoAnimazione TA;
        public double startTime, duration;

        public Azione(TipoAnimazione TA_, double startTime_, double duration_)
        {
            TA = TA_;
            startTime = startTime_;
            duration = duration_;
        }

        public virtual void execute(RenderC R)
        {
        }
    }

    /// <summary>
    /// A camera position: zoom and view matrix.
    /// </summary>
    public class CameraMove : Azione
    {
        public double zoom;
        public double[] proj;

        public CameraMove(TipoAnimazione TA_, double zoom_, double[] proj_, double startTime_, double duration_)
            : base(TA_, startTime_, duration_)
        {
            zoom = zoom_;
            proj = proj_ == null ? null : (double[])proj_.Clone();
        }

        public override void execute(RenderC R)
        {
            if (proj == null)
                return;
            R.zoom = zoom;
            R.proj = (double[])proj.Clone();
        }
    }

    /// <summary>
    /// Components moved to recorded placements (absolute, one matrix per component); without
    /// matrices their current placements are recorded.
    /// </summary>
    public class MovimentoPezzi : Azione
    {
        public List<ComponenteBlyR> Componenti = new List<ComponenteBlyR>();
        public List<double[]> Mat = new List<double[]>();

        public MovimentoPezzi(TipoAnimazione TA_, List<ComponenteBlyR> Componenti_, List<double[]> Mat_, double startTime_, double duration_)
            : base(TA_, startTime_, duration_)
        {
            if (Componenti_ == null)
                return;
            Componenti.AddRange(Componenti_);
            for (int i = 0; i < Componenti.Count; i++)
                Mat.Add(Mat_ != null && i < Mat_.Count ? (double[])Mat_[i].Clone() : MELNOTORMath.MultMat(Componenti[i].C.Mat, ParentMat(Componenti[i])));
        }

        private static double[] ParentMat(ComponenteBlyR CR)
        {
            return CR.ParentComponent != null ? CR.ParentComponent.Mat : MELNOTORMath.IdentiMat();
        }

        public override void execute(RenderC R)
        {
            double[] inv = new double[16];
            for (int i = 0; i < Componenti.Count; i++)
            {
                ComponenteBlyR CR = Componenti[i];
                if (CR == null)
                    continue;
                MELNOTORMath.invertMatrix(ParentMat(CR), inv);
                CR.C.Mat = MELNOTORMath.MultMat(Mat[i], inv);
                foreach (ComponenteBlyR child in CR.ChildrenBly2)
                    child.UpdateMatR();
            }
        }
    }

    /// <summary>
    /// Components shown or hidden.
    /// </summary>
    public class BlankUnblank : Azione
    {
        public ComponenteBlyR[] Componenti;
        public bool visible;

        public BlankUnblank(TipoAnimazione TA_, ComponenteBlyR[] Componenti_, bool visible_, double startTime_, double duration_)
            : base(TA_, startTime_, duration_)
        {
            Componenti = Componenti_;
            visible = visible_;
        }

        public override void execute(RenderC R)
        {
            foreach (ComponenteBlyR CR in Componenti)
                if (CR != null)
                    CR.isVisible = visible;
        }
    }

    /// <summary>
    /// The start of an animation: camera, visibility of all components and the start placements
    /// of the components moved later (MP).
    /// </summary>
    public class StartAction : Azione
    {
        public CameraMove CM;
        public MovimentoPezzi MP;
        private List<ComponenteBlyR> Componenti = new List<ComponenteBlyR>();
        private List<bool> visibili = new List<bool>();

        public StartAction(TipoAnimazione TA_, double zoom, double[] proj, List<ComponenteBlyR> Componenti_, List<double[]> Mats)
            : base(TA_, 0, 0)
        {
            CM = new CameraMove(TipoAnimazione.CameraMove, zoom, proj, 0, 0);
            if (Componenti_ != null)
                foreach (ComponenteBlyR CR in Componenti_)
                {
                    Componenti.Add(CR);
                    visibili.Add(CR.isVisible_);
                }
            if (Mats != null)
                MP = new MovimentoPezzi(TipoAnimazione.Move, Componenti_, Mats, 0, 0);
        }

        public override void execute(RenderC R)
        {
            CM.execute(R);
            for (int i = 0; i < Componenti.Count; i++)
                Componenti[i].isVisible = visibili[i];
            if (MP != null)
                MP.execute(R);
        }
    }
}
