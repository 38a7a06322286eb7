using System;
using System.Collections.Generic;
using NXOpen.UF;
using LibufunWrapper;

namespace NX2Bly3dLib2
{
    /// <summary>
    /// The B-rep half of ModelloBlyNX: the prototype body PM read face by face into Bly faces,
    /// each with its surface and its loops of edges, in the units of the owning part.
    /// </summary>
    public partial class ModelloBlyNX
    {
        /// <summary>
        /// Reads layer, attributes, sheet flag and faces of PM. A face takes its own colour and
        /// the body's translucency; a face whose surface kind is not supported is left out. Every
        /// edge of the body is read once: EBly holds them by tag, from min on, while the faces
        /// are built.
        /// </summary>
        internal unsafe void LeggiDatiModello(Form1 F1)
        {
            NXOpen.Tag owningPart;
            nxus.Obj.AskOwningPart(PM, out owningPart);
            int units;
            nxus.Part.AskUnits(owningPart, out units);
            // Units 2 are inches, as in ComponenteBlyNX.
            bool inInches = units == 2;

            UFObj.DispProps displayAttributes;
            nxus.Obj.AskDisplayProperties(PM, out displayAttributes);
            layer = (ushort)displayAttributes.layer;
            int body_type;
            nxus.Modl.AskBodyType(PM, out body_type);
            isSheet = body_type == UFConstants.UF_MODL_SHEET_BODY;
            int translucency;
            nxus.Obj.AskTranslucency(PM, out translucency);
            string[] attributi = NX2Bly3d.LeggiAttributi(PM, false);
            if (attributi != null)
                stringhe = new List<string>(attributi);

            Brep.UF_BREP_topology_t* corpo = null;
            int num_states;
            Brep.UF_BREP_ask_topology((uint)PM, IntPtr.Zero, &corpo, out num_states, IntPtr.Zero);
            if (corpo == null)
                return;
            List<uint> facce = new List<uint>();
            uint max = 0;
            min = uint.MaxValue;
            RaccogliTopologia(corpo, facce, ref max);
            Brep.UF_BREP_release_topology(ref *corpo, IntPtr.Zero);
            EBly = min <= max ? new MileLin.EdgeBly[max - min + 1] : null;

            F1.Invoke(F1.ProgressDelegate, F1.FacceModelloProg, facce.Count);
            double[] Color = new double[3];
            foreach (uint face in facce)
            {
                if (NX2BlySSta.abort)
                    break;
                SuperficiNX.faceee = (NXOpen.Tag)face;
                MileLin.Surf s = SuperficiNX.ReadFromBrep((NXOpen.Tag)face);
                if (s != null)
                {
                    MileLin.FacciaBly FBly = new MileLin.FacciaBly();
                    FBly.surfData = s;
                    nxus.Obj.AskDisplayProperties((NXOpen.Tag)face, out displayAttributes);
                    string name;
                    nxus.Disp.AskColor(displayAttributes.color, UFConstants.UF_DISP_rgb_model, out name, Color);
                    FBly.r = (float)Color[0];
                    FBly.g = (float)Color[1];
                    FBly.b = (float)Color[2];
                    FBly.a = 1 - translucency / 100f;
                    BuildLoops(FBly, face, inInches, inInches);
                    AddFaceToColor(FBly);
                }
                F1.Invoke(F1.ProgressDelegate, F1.FacceModelloProg, -1);
            }
            EBly = null;
        }

        /// <summary>
        /// Collects the face tags under a topology node and widens min and max over its edge tags.
        /// Edges are met once per fin, faces once.
        /// </summary>
        unsafe void RaccogliTopologia(Brep.UF_BREP_topology_t* nodo, List<uint> facce, ref uint max)
        {
            if (nodo->type == Brep.UF_BREP_topo_type_t.UF_BREP_FACE_TOPO)
                facce.Add(nodo->tag);
            else if (nodo->type == Brep.UF_BREP_topo_type_t.UF_BREP_EDGE_TOPO)
            {
                if (nodo->tag < min)
                    min = nodo->tag;
                if (nodo->tag > max)
                    max = nodo->tag;
                return;
            }
            for (int i = 0; i < nodo->num_children; i++)
                RaccogliTopologia(nodo->children[i].child, facce, ref max);
        }

        /// <summary>
        /// One loop per loop node, its edges in fin order; a loop made of a vertex becomes a point
        /// loop. Each edge use is a clone of the body's edge, so the faces that share an edge share
        /// its curve. An edge runs forward when the face lies on its left about the face normal:
        /// GetVerso2 finds that side, and when it cannot tell, the fin and edge orientations
        /// decide. As in StepBly2, loops and edges of a face whose surface is a hole (foro) are
        /// stored the other way round. Each edge used is added to lebly; the topology is released at the
        /// end.
        /// </summary>
        internal unsafe void BuildLoops2(MileLin.FacciaBly FBly, uint face, List<MileLin.EdgeBly> lebly, Brep.UF_BREP_topology_t* topology, bool inInches, bool inInches2)
        {
            bool ininv = !FBly.surfData.foro;
            for (int i = 0; i < topology->num_children; i++)
            {
                Brep.UF_BREP_topology_t* loop = topology->children[i].child;
                if (loop->type != Brep.UF_BREP_topo_type_t.UF_BREP_LOOP_TOPO)
                    continue;
                MileLin.LoopBly L = new MileLin.LoopBly(ininv);
                for (int j = 0; j < loop->num_children; j++)
                {
                    Brep.UF_BREP_topology_t* edge = loop->children[j].child;
                    bool avanti = loop->children[j].orientation != (int)Brep.UF_BREP_orientation_t.UF_BREP_ORIENTATION_REVERSE;
                    if (edge->type == Brep.UF_BREP_topo_type_t.UF_BREP_FIN_TOPO && edge->num_children > 0)
                    {
                        if (edge->children[0].orientation == (int)Brep.UF_BREP_orientation_t.UF_BREP_ORIENTATION_REVERSE)
                            avanti = !avanti;
                        edge = edge->children[0].child;
                    }
                    if (edge->type == Brep.UF_BREP_topo_type_t.UF_BREP_VERTEX_TOPO)
                    {
                        FBly.AddLoop(new MileLin.LoopBly(SuperficiNX.Punto(edge)));
                        break;
                    }
                    if (edge->type != Brep.UF_BREP_topo_type_t.UF_BREP_EDGE_TOPO)
                        continue;
                    MileLin.EdgeBly E = Bordo(edge->tag);
                    if (E == null)
                        continue;
                    E = E.Clone();
                    E.verso = true;
                    bool esito;
                    bool sinistra = GetVerso2(E, FBly.surfData, (NXOpen.Tag)face, (E.MinMaxT[0] + E.MinMaxT[1]) / 2, out esito, inInches, inInches2);
                    if (!esito)
                        sinistra = avanti;
                    E.verso = sinistra == ininv;
                    L.AddEdge(E, false);
                    lebly.Add(E);
                }
                if (L.EL.Count > 0)
                    FBly.AddLoop(L);
            }
            Brep.UF_BREP_release_topology(ref *topology, IntPtr.Zero);
        }

        /// <summary>
        /// The body's edge with this tag, read on first use. Outside the range of EBly it is read
        /// each time.
        /// </summary>
        MileLin.EdgeBly Bordo(uint tag)
        {
            if (EBly == null || tag < min || tag - min >= EBly.Length)
                return SuperficiNX.ScanEdge((NXOpen.Tag)tag);
            if (EBly[tag - min] == null)
                EBly[tag - min] = SuperficiNX.ScanEdge((NXOpen.Tag)tag);
            return EBly[tag - min];
        }
    }
}
