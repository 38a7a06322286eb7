/*
 * Colours the visible models of the root's transparent and solid lists by the angle between each
 * vertex normal and a given world axis. The axis is brought into each model's local frame through
 * the inverse of its matrix. Each vertex then gets texture coordinates u = (dot + 1) / 2 and v =
 * 0.5 into a rainbow bitmap, so a normal along the axis samples u = 1, a perpendicular one 0.5 and
 * an opposite one 0. One texture is shared by all recoloured faces, and the view is redrawn once
 * every face is updated.
 */
using System.Linq;
using OpenTK.Graphics.OpenGL;

namespace MileLin.Extras
{
    public class AngleRainbow
    {
        public unsafe static void SetAngleRainbow(RenderC R, ComponenteBlyR RootCompo, float[] axis)
        {
            // Working copy rewritten for each model; axis itself stays in world space.
            float[] axislocal = new float[3] { axis[0], axis[1], axis[2] };
            ModelloBlyR[][] mrg;
            mrg = new ModelloBlyR[2][];
            mrg[0] = RootCompo.RenderModelsTrans.ToArray();
            mrg[1] = RootCompo.RenderModelsPieni.ToArray();
            BmpBly bb = new BmpBly(Properties.Resources.rainbow);
            bb.LoadTexture(true);
            TextureMapProps TMP = new TextureMapProps();
            TMP.TM = TextureMapProps.TextureMapType.EXPLICIT;
            TextureBly TB = new TextureBly(null, TMP, 0, 1, 1, new double[3], null);
            TB.bmp = bb;
            TB.Clip = false;

            RootCompo.Ftrans = null;
            R.working = true;  
            double[] inv = new double[16];
            // axis_ pins axislocal, and since the array is updated in place for each model, the
            // pointer sees the current local axis.
            for (int j, k, l, i = 0; i < 2; i++)
                fixed (float* axis_ = axislocal)
                {
                    for (l = mrg[i].Length - 1; l >= 0; l--)
                    {
                        ModelloBlyR mr = mrg[i][l];
                        if (mr.isVisible)
                        {                           
                            MELNOTORMath.invertMatrix(mr.CR.Mat, inv);
                            for (j = 0; j < 3; j++)
                                axislocal[j] = (float)(axis[0] * inv[j] + axis[1] * inv[j+4] + axis[2] * inv[j+8]);
                            for (k = 0; k < 2; k++)
                            {
                                foreach (FacciaBlyR ff in mr.FRLTot[k])
                                {
                                    // Two floats per vertex, u then v, computed from the face's
                                    // slice of the normal array that begins at start_vertexx3.
                                    ff.texturefloatAna = new float[ff.F.num_vertex * 2];
                                    ff.DeleteList();
                                    fixed (float* no = &ff.F.C.normali[ff.F.start_vertexx3], tf = ff.texturefloatAna)
                                    {
                                        float* f1 = no, f2 = tf;
                                        for (j = 0; j < ff.F.num_vertex; j++)
                                        {
                                            *f2 = (MELNOTORMath.Vec3Dot(axis_, f1) + 1) / 2; f2++;
                                            *f2 = 0.5f; f2++;
                                            // Normals are packed three floats per vertex.
                                            f1 += 3;
                                        }
                                    }
                                    ff.faceAna = TB;
                                }
                            }
                        }
                    }
                }
            R.working = false;
            R.Render();
        }

    }
}
