using MileLin.Annotations;

namespace MileLin
{
    /// <summary>
    /// Name label of a selected component, anchored at the centre of its bounding box.
    /// </summary>
    public class LabelCompoR : BTLabels
    {
        public ComponenteBlyR Compo;
        static Testi TT = new Testi();

        public LabelCompoR(ComponenteBlyR CR) : base(new float[] { 0, 0, 0, 1 })
        {
            Compo = CR;
            string nome = CR.C.instanceName;
            if (nome == null || nome.Length == 0) nome = System.IO.Path.GetFileNameWithoutExtension(CR.Part.partName);
            CreaScritta(TT, nome, 12);
        }

        public new void RenderLabel(RenderC R)
        {
            if (Compo.boxIngombro == null) Compo.CalcolaIngombroParte();
            double[] B = Compo.boxIngombro;
            // boxIngombro is in the component's own frame, so its centre is moved to the scene.
            point = MELNOTORMath.TransformPoint(new double[] { (B[0] + B[3]) / 2, (B[1] + B[4]) / 2, (B[2] + B[5]) / 2 }, Compo.Mat);
            base.RenderLabel(R);
        }
    }
}
