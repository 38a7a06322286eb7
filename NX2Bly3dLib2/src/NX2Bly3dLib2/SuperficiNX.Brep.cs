using System;
using NXOpen;
using MileLin;
using LibufunWrapper;

namespace NX2Bly3dLib2
{
    /// <summary>
    /// The B-rep half of SuperficiNX: NX face and edge geometry, read through libufun's UF_BREP
    /// calls, as Bly surfaces and edges, in the units of the part.
    /// </summary>
    public static partial class SuperficiNX
    {
        /// <summary>
        /// Asks the topology of a face or edge and the geometry of its root node. The topology tree
        /// is released here, so topology comes back null; the geometry belongs to the caller until
        /// UF_BREP_free_geometry_data. orientation is the sense of the geometry against the node.
        /// </summary>
        internal static unsafe void ReadBrep(Tag c, out Brep.UF_BREP_topology_t* topology, out Brep.UF_BREP_geometry_t geometry, out Brep.UF_BREP_orientation_t orientation)
        {
            Brep.UF_BREP_topology_t* t = null;
            int num_states = 0;
            topology = null;
            geometry = new Brep.UF_BREP_geometry_t();
            orientation = Brep.UF_BREP_orientation_t.UF_BREP_ORIENTATION_NONE;
            Brep.UF_BREP_ask_topology((uint)c, IntPtr.Zero, &t, out num_states, IntPtr.Zero);
            if (t == null)
                return;
            num_states = 0;
            Brep.UF_BREP_ask_geometry(ref *t, null, IntPtr.Zero, ref geometry, ref orientation, ref num_states, IntPtr.Zero);
            Brep.UF_BREP_release_topology(ref *t, IntPtr.Zero);
        }

        /// <summary>
        /// The surface of a face. reversed (the face runs against its surface) becomes the surface's
        /// foro flag, except for planes, whose normal is negated instead, and revolved surfaces,
        /// whose foro has the opposite sense (as StepBly2 builds them). Offset surfaces are kept
        /// only over splines; other kinds give null and are logged.
        /// </summary>
        internal static unsafe Surf ReadFromBrep2(Brep.UF_BREP_geometry_t* g, bool reversed)
        {
            Brep.UF_BREP_geom_t* s = &g->geom;
            switch (g->type)
            {
                case Brep.UF_BREP_geom_type_t.UF_BREP_PLANE_GEOM:
                    double[] normal = Vettore(s->plane.normal);
                    if (reversed)
                        MELNOTORMath.Vec3Negate(normal, normal);
                    return new PlaneSurface(Vettore(s->plane.pt_on_plane), normal);
                case Brep.UF_BREP_geom_type_t.UF_BREP_CYLINDER_GEOM:
                    return new CylinderSurface(s->cylinder.radius, Vettore(s->cylinder.pt_on_axis), Vettore(s->cylinder.axis), reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_CONE_GEOM:
                    return new ConeSurface(s->cone.half_apex_angle, Vettore(s->cone.pt_at_apex), Vettore(s->cone.axis), reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_SPHERE_GEOM:
                    return new SphereSurface(s->sphere.radius, Vettore(s->sphere.center), Vettore(s->sphere.axis), Vettore(s->sphere.u0_ref_direc), reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_TORUS_GEOM:
                    // The torus axis is three doubles starting at the field axis.
                    return new TorusSurface(s->torus.major_radius, s->torus.minor_radius, Vettore(s->torus.center), MELNOTORMath.DoubleToMELNOTORReal(&s->torus.axis, 3), reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_EXTRUDE_GEOM:
                    EdgeBly generatrice = ScanEdge(s->extrude.generator);
                    if (generatrice == null)
                        return null;
                    return new ExtrudeSurface(Vettore(s->extrude.direction), generatrice.CBly, reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_REVOLVE_GEOM:
                    EdgeBly profilo = ScanEdge(s->revolve.generator);
                    if (profilo == null)
                        return null;
                    return new RevolvedSurface(Vettore(s->revolve.pt_on_axis), Vettore(s->revolve.rot_axis), profilo.CBly, !reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_BSURFACE_GEOM:
                    return Nurbs(&s->bsurface, 0, reversed);
                case Brep.UF_BREP_geom_type_t.UF_BREP_OFFSET_GEOM:
                    if (s->offset.basea->type == Brep.UF_BREP_geom_type_t.UF_BREP_BSURFACE_GEOM)
                        return Nurbs(&s->offset.basea->geom.bsurface, s->offset.distance, reversed);
                    break;
            }
            Macro.g_f_f("Face Not Supported: type=" + g->type + "  face=" + faceee);
            return null;
        }

        /// <summary>
        /// Poles come as (x, y, z, w) rows with u varying fastest, which is NurbsSurf's layout. As
        /// in StepBly2, the offset changes sign with the face sense.
        /// </summary>
        static unsafe Surf Nurbs(Brep.UF_BREP_bsurface_t* b, double offset, bool reversed)
        {
            int n = b->num_poles_u * b->num_poles_v;
            double[,] poli = new double[n, 4];
            for (int i = 0; i < n; i++)
                for (int h = 0; h < 4; h++)
                    poli[i, h] = b->polesx[i * 4 + h];
            return new NurbsSurf(b->is_rational ? 1 : 0, reversed ? -offset : offset,
                MELNOTORMath.DoubleToMELNOTORReal(b->knots_u, b->num_poles_u + b->order_u), b->order_u, b->num_poles_u,
                MELNOTORMath.DoubleToMELNOTORReal(b->knots_v, b->num_poles_v + b->order_v), b->order_v, b->num_poles_v,
                MELNOTORMath.DoubleToMELNOTORReal(poli), reversed);
        }

        /// <summary>
        /// An edge from B-rep curve geometry, with the edge's own parameter range: 0 to 1 for
        /// lines, the angles for arcs and ellipses, and the spline range mapped onto the normalised
        /// knots. Other curve kinds give null and are logged.
        /// </summary>
        internal static unsafe EdgeBly ScanEdge(Brep.UF_BREP_geometry_t* g)
        {
            Brep.UF_BREP_geom_t* s = &g->geom;
            switch (g->type)
            {
                case Brep.UF_BREP_geom_type_t.UF_BREP_LINE_GEOM:
                    return new EdgeBly(new LineCurve(Vettore(s->line.start_point), Vettore(s->line.end_point)), new double[] { 0, 1 });
                case Brep.UF_BREP_geom_type_t.UF_BREP_ARC_GEOM:
                    return new EdgeBly(Conica((Tag)s->arc.matrix_tag, Vettore(s->arc.arc_center), 0, s->arc.radius, s->arc.radius), new double[] { s->arc.start_angle, s->arc.end_angle });
                case Brep.UF_BREP_geom_type_t.UF_BREP_ELLIPSE_GEOM:
                    return new EdgeBly(Conica((Tag)s->conic.matrix_tag, Vettore(s->conic.center), s->conic.rotation_angle, s->conic.k1, s->conic.k2), new double[] { s->conic.start_param, s->conic.end_param });
                case Brep.UF_BREP_geom_type_t.UF_BREP_SPLINE_GEOM:
                    Brep.UF_BREP_spline_t* sp = &s->spline;
                    double[,] poli = new double[sp->num_poles, 4];
                    for (int i = 0; i < sp->num_poles; i++)
                        for (int h = 0; h < 4; h++)
                            poli[i, h] = sp->poles[i * 4 + h];
                    NurbsCurve nurbs = new NurbsCurve(sp->is_rational ? 1 : 0, 0, MELNOTORMath.DoubleToMELNOTORReal(sp->knots, sp->num_poles + sp->order), sp->order, sp->num_poles, MELNOTORMath.DoubleToMELNOTORReal(poli));
                    return new EdgeBly(nurbs, new double[] { (sp->start_param - nurbs.startk) / nurbs.diffk, (sp->end_param - nurbs.startk) / nurbs.diffk });
            }
            Macro.g_f_f("Edge Not Supported: type=" + g->type + "  face=" + faceee);
            return null;
        }

        /// <summary>
        /// A circle or ellipse whose centre and axes are given in the coordinate system of
        /// matrix_tag, turned by rotazione within its plane, as scanCurve places arcs.
        /// </summary>
        static ConicCurve Conica(Tag matrix_tag, double[] centroLocale, double rotazione, double r1, double r2)
        {
            double[] matrix = new double[9];
            nxus.Csys.AskMatrixValues(matrix_tag, matrix);
            double[] mat = new double[16];
            MELNOTORMath.IdentiMat(mat);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    mat[i * 4 + j] = matrix[i * 3 + j];
            double[] center = MELNOTORMath.TransformPoint(centroLocale, mat);
            double co = Math.Cos(rotazione), si = Math.Sin(rotazione);
            double[] xAxis = new double[3], yAxis = new double[3];
            for (int i = 0; i < 3; i++)
            {
                xAxis[i] = co * mat[i] + si * mat[4 + i];
                yAxis[i] = -si * mat[i] + co * mat[4 + i];
            }
            return new ConicCurve(center, xAxis, yAxis, r1, r2);
        }

        /// <summary>
        /// The point of a vertex node, whose three coordinates start at pointx.
        /// </summary>
        internal static unsafe double[] Punto(Brep.UF_BREP_topology_t* vertice)
        {
            Brep.UF_BREP_geometry_t geometry = new Brep.UF_BREP_geometry_t();
            Brep.UF_BREP_orientation_t orientation = Brep.UF_BREP_orientation_t.UF_BREP_ORIENTATION_NONE;
            int num_states = 0;
            Brep.UF_BREP_ask_geometry(ref *vertice, null, IntPtr.Zero, ref geometry, ref orientation, ref num_states, IntPtr.Zero);
            double[] p = MELNOTORMath.DoubleToMELNOTORReal(&geometry.geom.pointx, 3);
            Brep.UF_BREP_free_geometry_data(ref geometry, IntPtr.Zero);
            return p;
        }

        static unsafe double[] Vettore(double* v)
        {
            return MELNOTORMath.DoubleToMELNOTORReal(v, 3);
        }
    }
}
