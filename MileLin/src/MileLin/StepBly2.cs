/*
 * Turns a STEP file into an AssemblyBly made of parts, components and solid models. ReadStep fills
 * the StepAssembly2 held in SA and then calls ConvertToBly, which reads and edits SA's lists.
 * ConvertToBly first builds curves (ConvertiCurva) and edges (ConvertiEdge), then models
 * (ConvertiModello, which calls ConvertiFaccia for each face). It then builds parts from shape
 * representations, links them with components from mapped items and context-dependent
 * representations, and scales the parts listed in InchParts or MetreParts. A file referenced from
 * a product definition is read by a new StepBly2, so each instance's state belongs to one file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using DrataTec;
                              
namespace MileLin {
/// <summary>
/// One instance per file read; ReadStep must run before ConvertToBly because it creates SA, which
/// ConvertToBly uses throughout.
/// </summary>
internal class StepBly2
  {
  // CLASSI contenenti la struttura dati letta es. STEP_MODELL (SOLID) e STEP_MODELD (DISJOINT SHELL)
  private StepAssembly2 SA;

  /// <summary>
  /// Directory of the file being read, used by ResolveReferencedFile as the base for relative
  /// references.
  /// </summary>
  public String         StepFilePath;
  /// <summary>
  /// Lower-case file name, compared with the names in DOCUMENT_FILE_ so that a reference to this
  /// same file is not read again.
  /// </summary>
  public String         SimpleName;

  /// <summary>
  /// PR may be null, as it is for referenced files read recursively; every use of PR below is
  /// guarded by a null check.
  /// </summary>
  public AssemblyBly ReadStep (ProgressReport PR, string Filename)
    {
    StepFilePath = Path.GetDirectoryName(Filename);
    SimpleName = Path.GetFileName(Filename).ToLower();
    Stopwatch S1 = new Stopwatch();
    S1.Start();
    // Restarting the stopwatch here means the first logged time covers only LeggiStepFile.
    SA = new StepAssembly2();
    S1.Reset();
    S1.Start();
    SA.LeggiStepFile(PR,Filename);
    S1.Stop();
    Macro.g_f_f("Tempo di Lettura Step1 =" + S1.ElapsedMilliseconds);
    if (PR!=null)
      PR.Invoke(PR.SetMyBarD, new object[] { PR.progressBar5, PR.progressBar5.Value ,PR.progressBar5.Maximum});
    S1.Stop();
    Macro.g_f_f("Tempo di Lettura Step =" + S1.ElapsedMilliseconds);
    // Surf.IDC is set to 0 before any surface is built by the conversion below.
    Surf.IDC = 0;
    // The assembly and its root part take the upper-case file name without extension, so
    // "gear.stp" becomes "GEAR".
    AssemblyBly A = ConvertToBly(Path.GetFileNameWithoutExtension(Filename).ToUpper(),PR);
    return A;
    }


  /// <summary>
  /// Moves M and its nested shells out of SML and puts their ModelloBly into MB, skipping
  /// duplicates. Each removal from SML (the global model list) marks the model as claimed by a
  /// part, so it is not added again later as an orphan. The recursion follows oriented closed
  /// shells to their shell, breps with voids to their outer and inner shells, and shell-based
  /// surface models to their members.
  /// </summary>
  private void AddSubMods (STEP_MODEL M, List<STEP_MODEL> SML, List<ModelloBly> MB, string name)
    {
    if (M == null)
      return;
    if (SML.Contains(M))
      {
      SML.Remove(M);
       // A model that is no longer in SML has already been claimed, and its ModelloBly is not
       // added a second time.
       if (M.ModelloBly != null && !MB.Contains(M.ModelloBly))
        MB.Add(M.ModelloBly);
      }
    if (M is ORIENTED_CLOSED_SHELL)
      AddSubMods(((ORIENTED_CLOSED_SHELL)M).CLOSED_SHELL, SML, MB, name); 
    else if (M is BREP_WITH_VOIDS)
      {
      // The outer shell is removed and added directly, without recursion; only the void shells in
      // STEP_MODELs go through AddSubMods.
      STEP_MODEL MOut = ((BREP_WITH_VOIDS)M).CLOSED_SHELL;
      if (MOut != null)
        {
        SML.Remove(MOut);
        if (MOut.ModelloBly != null && !MB.Contains(MOut.ModelloBly))
          MB.Add(MOut.ModelloBly);
        }
      foreach (STEP_MODEL M1 in ((BREP_WITH_VOIDS)M).STEP_MODELs)
        AddSubMods(M1,SML,MB,name);
      }
    else if (M is SHELL_BASED_SURFACE_MODEL)
      {
      foreach (STEP_MODEL M1 in ((SHELL_BASED_SURFACE_MODEL)M).STEP_MODELs)
        AddSubMods(M1,SML,MB,name);
      }
    }

  /// <summary>
  /// Collects into PLC every distinct part reachable from P through its components. The Contains
  /// check stops a part from being visited twice, so shared sub-parts are counted once and a cycle
  /// ends the recursion.
  /// </summary>
  private void ContaParti (ParteBly P, List<ParteBly> PLC)
    {
    if (PLC.Contains(P))
      return;
    PLC.Add(P);

    for (int i = 0; i<P.ChildrenBly.Count; i++)
      ContaParti(P.ChildrenBly[i].Part, PLC);
    }

  /// <summary>
  /// Runs the conversion in a fixed order: geometry first, then parts, then component links, then
  /// scaling, then choosing the root part. All parts are gathered in A.PLL[0]. Its first entry ends
  /// up as the root, and that root also receives orphan models and loose curves.
  /// </summary>
  public AssemblyBly ConvertToBly (string name, ProgressReport PR)
    {
    AssemblyBly A = new AssemblyBly(name);
    A.PLL = new List<List<ParteBly>>();
    A.PLL.Add(new List<ParteBly>());

    Macro.g_f_f("RRRJJ="+SA.ADVANCED_FACEL.Count+"    "+SA.STEP_MODELL.Count);

    // Curves are converted before edges because ConvertiEdge reads SC.Curve, which ConvertiCurva
    // sets.
    foreach (STEP_CURVE SC in SA.STEP_CURVEL)
      ConvertiCurva(SC);

    for (int j = SA.EDGE_CURVEL.Count-1; j>=0; j--)
      ConvertiEdge(SA.EDGE_CURVEL[j]);

    #region Pulisco i Modelli conglobati nelle SHELL_BASED_SURFACE_MODEL
    // Models listed inside a shell-based surface model are removed from STEP_MODELL, so the loop
    // at 104 converts only the top-level models.
    List<SHELL_BASED_SURFACE_MODEL> SHBSML = new List<SHELL_BASED_SURFACE_MODEL>();
    foreach (STEP_MODEL SM in SA.STEP_MODELL)
      if (SM is SHELL_BASED_SURFACE_MODEL)
        SHBSML.Add((SHELL_BASED_SURFACE_MODEL)SM);
    foreach (SHELL_BASED_SURFACE_MODEL SHBSM in SHBSML)
      foreach (STEP_MODEL SM in SHBSM.STEP_MODELs)
        SA.STEP_MODELL.Remove(SM);
    #endregion
    foreach (STEP_MODEL SM in SA.STEP_MODELL)
      ConvertiModello(SM);

    bool multipleParts = false;
    // For each shape representation this loop merges it with a related representation, creates or
    // finds its part, names the part or replaces it with a referenced file's root, and then
    // attaches its models. Any mapped items found set multipleParts, which enables the component
    // pass further down.
    for (int sh = 0;sh <SA.SHAPE_REPRESENTATIONL.Count;sh++)
      {
      SHAPE_REPRESENTATION SR = SA.SHAPE_REPRESENTATIONL[sh];
      if (SR.MAPPED_ITEMs != null && SR.MAPPED_ITEMs.Count>0)
        multipleParts = true;
      // When SR is the brep side of a relationship, the two representations are merged. Their
      // models are concatenated onto the other representation, parent and child links are
      // recorded, and SR switches to the other one. Later code climbs ParentSR to reach this
      // merged representation.
      foreach (SHAPE_REPRESENTATION_RELATIONSHIP SRR in SA.SHAPE_REPRESENTATION_RELATIONSHIPL)
        if (SRR.ADVANCED_BREP_SHAPE_REPRESENTATION == SR)
          {
          List<STEP_MODEL> lsm = new List<STEP_MODEL>();
          lsm.AddRange(SR.STEP_MODELs);
          SR.ParentSR = SRR.SHAPE_REPRESENTATION;
          SRR.SHAPE_REPRESENTATION.ChildSR = SR;
          SR = SRR.SHAPE_REPRESENTATION;
          lsm.AddRange(SR.STEP_MODELs);
          SR.STEP_MODELs = lsm.ToArray();
          }
      // A part is created only once per representation, and it is listed in PLL[0] as soon as it
      // is created.
      if (SR.PBly == null)
        {
        SR.PBly = new ParteBly();
        A.PLL[0].Add(SR.PBly);
        }

      bool ok = false;
      // Only the first definition representation that points at SR or at its merged child is used,
      // because every path through the body ends with break.
      foreach (SHAPE_DEFINITION_REPRESENTATION SHAPE_DEF_REPR in SA.SHAPE_DEFINITION_REPRESENTATIONL)
        if (SHAPE_DEF_REPR.SHAPE_REPRESENTATION == SR || SHAPE_DEF_REPR.SHAPE_REPRESENTATION==SR.ChildSR)
          {
          if (!A.PLL[0].Contains(SR.PBly))
             A.PLL[0].Add(SR.PBly);
          ok = true;
          if (SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE==null || SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE.PRODUCT_DEFINITION==null)
            break;
          string refFile = null;
          // A reference is followed only when the referenced name differs from this file's name,
          // ignoring case, and ResolveReferencedFile accepts it.
          if (SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE.PRODUCT_DEFINITION.DOCUMENT_FILE_ != null && SimpleName != SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE.PRODUCT_DEFINITION.DOCUMENT_FILE_.filename.ToLower())
            refFile = ResolveReferencedFile(SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE.PRODUCT_DEFINITION.DOCUMENT_FILE_.filename);
          if (refFile != null)
            {
            // The referenced file is read by its own StepBly2 without progress reporting. Its root
            // part replaces this representation's part, and all of its parts are merged into
            // PLL[0].
            AssemblyBly A1 = new StepBly2().ReadStep(null,refFile);
            A.PLL[0].Remove(SR.PBly);
            SR.PBly = A1.PLL[0][0];
            foreach (ParteBly P in A1.PLL[0])
              if (!A.PLL[0].Contains(P))
                A.PLL[0].Add(P);
            break;
            }
          if (SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE.PRODUCT_DEFINITION.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE!=null)
            SR.PBly.partName = SHAPE_DEF_REPR.PRODUCT_DEFINITION_SHAPE.PRODUCT_DEFINITION.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE.PRODUCT.PartName;
          break;
          }
      // A representation with no matching definition representation loses its part and is skipped
      // for the rest of the loop.
      if (!ok)
        {
        Macro.g_f_f("RRRRRRRRRRRRRRRRRRRRRRRRRRR");
        if (!ok)
          {
          A.PLL[0].Remove(SR.PBly);
          continue;
          }
        }

      // Models from the first relationship whose shape side matches SR are attached, as long as
      // they have a converted ModelloBly that is not already in the part.
      foreach (SHAPE_REPRESENTATION_RELATIONSHIP SHAPE_REPR_REL in SA.SHAPE_REPRESENTATION_RELATIONSHIPL)
        if (SHAPE_REPR_REL.SHAPE_REPRESENTATION == SR || SHAPE_REPR_REL.SHAPE_REPRESENTATION == SR.ChildSR)
          {
          if (SHAPE_REPR_REL.ADVANCED_BREP_SHAPE_REPRESENTATION == null)
            break;
          foreach (STEP_MODEL SM in SHAPE_REPR_REL.ADVANCED_BREP_SHAPE_REPRESENTATION.STEP_MODELs)
            if (SM != null && SM.ModelloBly != null && !SR.PBly.MB.Contains(SM.ModelloBly))
              {
              if (!A.PLL[0].Contains(SR.PBly))
                 A.PLL[0].Add(SR.PBly);
              AddSubMods(SM,SA.STEP_MODELL,SR.PBly.MB,SR.PBly.partName); // Aggiungo il modello e i sottomodelli
              }
          break;
          }
      // Models owned directly by SR, including those merged at 122, are added after the related
      // brep models.
      foreach (STEP_MODEL SM in SR.STEP_MODELs)
        if (SM!=null)
          AddSubMods(SM,SA.STEP_MODELL,SR.PBly.MB,SR.PBly.partName); // Aggiungo il modello e i sottomodelli
      // The first unit of the representation's context decides the scaling: a code of 2 puts the
      // part in InchParts and a code of 5000 puts it in MetreParts. Each part is listed at most
      // once.
      if (SR.M2.U[0].unit == 2 && !InchParts.Contains(SR.PBly))
        InchParts.Add(SR.PBly);
      if (SR.M2.U[0].unit == 5000 && !MetreParts.Contains(SR.PBly))
        MetreParts.Add(SR.PBly);
      }

    SHAPE_REPRESENTATION SR1 = null, SR2 = null;
    Macro.g_f_f("CCCCCCCCCCCCC="+A.PLL[0].Count);

    // PRIMA Aggiungo Mapped Items , Che seguo il singolo Modello, non il CONTEXT_DEPENDENT_SHAPE_REPRESENTATION
    if (multipleParts)
    for (int sh = SA.SHAPE_REPRESENTATIONL.Count-1;sh>=0;sh--)
      {
      SHAPE_REPRESENTATION SR = SA.SHAPE_REPRESENTATIONL[sh];
      if (SR.MAPPED_ITEMs == null || SR.MAPPED_ITEMs.Count==0)
        continue;
      for (int i = SR.MAPPED_ITEMs.Count-1;i>=0;i--)
        {
        ComponenteBly C1 = new ComponenteBly();
        SR.PBly.ChildrenBly.Add(C1);              // Aggiungo Componente al padre
        C1.OwningPart = SR.PBly;   // Imposto il riferimento del componente al SR
        C1.Part = SR.MAPPED_ITEMs[i].REPRESENTATION_MAP_.SHAPE_REPRESENTATION_.PBly;                    // Imposto Il riferimento della delel parte al componente
        C1.instanceName = C1.Part.partName;
        AXIS2_PLACEMENT_3D A3 = SR.MAPPED_ITEMs[i].AXIS2_PLACEMENT_3D_;
        C1.Mat = MELNOTORMath.MatrixFromPointAndDir(A3.punto,A3.Direction1,A3.Direction2);

        // Removing every copy and then appending moves the child part to the end of PLL[0] and
        // keeps exactly one entry for it.
        while (A.PLL[0].Contains(C1.Part))
          A.PLL[0].Remove(C1.Part);
        A.PLL[0].Add(C1.Part);
      }
    } // Fine For 

    Macro.g_f_f("SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL="+SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL.Count);

    // Each context-dependent representation becomes a component linking an owning part (SR1) to a
    // child part (SR2). Which of SHAPE_REPRESENTATION1 and SHAPE_REPRESENTATION2 is the child is
    // decided by which one a matching definition representation names. The transformation side
    // used (AXIS2_PLACEMENT_3D1 or 2) follows that same choice.
    foreach (CONTEXT_DEPENDENT_SHAPE_REPRESENTATION CDSR in SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL)
      {
      ComponenteBly C = new ComponenteBly();
      AXIS2_PLACEMENT_3D A3 = null;
      if (CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1 != null && CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION2 != null)
        {
        bool ok = false;
        // Only the first definition representation with the same product definition shape is
        // checked; if it names neither representation, the inner else breaks and the fallback
        // below decides.
        foreach (SHAPE_DEFINITION_REPRESENTATION SDR in SA.SHAPE_DEFINITION_REPRESENTATIONL)
          if (SDR.PRODUCT_DEFINITION_SHAPE == CDSR.PRODUCT_DEFINITION_SHAPE)
            if (SDR.SHAPE_REPRESENTATION == CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION2)
              {
              SR1 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1;
              SR2 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION2;
              if (CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION != null)
                A3 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION.ITEM_DEFINED_TRANSFORMATION.AXIS2_PLACEMENT_3D1;
              ok = true;
              break;
              }
            else if (SDR.SHAPE_REPRESENTATION == CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1)
              {
              SR1 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION2;
              SR2 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1;
              if (CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION != null)
                A3 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION.ITEM_DEFINED_TRANSFORMATION.AXIS2_PLACEMENT_3D2;
              ok = true;
              break;
              }
            else
              break;
        // As a fallback, representation 1 is taken as the owner when its field0 equals the part
        // name of the parent product in the assembly usage occurrence. Otherwise representation 2
        // is the owner.
        if (ok)
          ;
        else if (CDSR.PRODUCT_DEFINITION_SHAPE.NEXT_ASSEMBLY_USAGE_OCCURRENCE.PARENT_PRODUCT_DEFINITION.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE.PRODUCT.PartName == CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1.field0) // PRENDO DALLO STESSO RIFERIMENTO
          {
          SR1 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1;
          SR2 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION2;
          if (CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION != null)
            A3 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION.ITEM_DEFINED_TRANSFORMATION.AXIS2_PLACEMENT_3D1;
          }
        else
          {
          SR1 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION2;
          SR2 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP.SHAPE_REPRESENTATION1;
          if (CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION != null)
            A3 = CDSR.Macro1.REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION.ITEM_DEFINED_TRANSFORMATION.AXIS2_PLACEMENT_3D2;
          }


        // Climbing ParentSR reaches the representation merged at 113, which is the one that holds
        // the PBly.
        while (SR1.ParentSR != null)
          SR1 = SR1.ParentSR;
        while (SR2.ParentSR != null)
          SR2 = SR2.ParentSR;


        C.OwningPart = SR1.PBly;
        C.Part = SR2.PBly;
        if (A3!=null)
          C.Mat = MELNOTORMath.MatrixFromPointAndDir(A3.punto,A3.Direction1,A3.Direction2);
        C.OwningPart.ChildrenBly.Add(C);
        C.instanceName = C.Part.partName;

        while (A.PLL[0].Contains(C.Part))
          A.PLL[0].Remove(C.Part);
        A.PLL[0].Add(C.Part);
        }
      }

    // When no mapped items or context-dependent links exist and PLL[0] does not hold exactly one
    // part, a new part named after the file is inserted at index 0. Each other part becomes a
    // component of it.
    if (!multipleParts && SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL.Count==0 && A.PLL[0].Count != 1)
      {
      A.PLL[0].Insert(0,new ParteBly(name));    // Aggiungo un padre fittizio se c'e' piu' di una Parte
      for (int i = 1;i<A.PLL[0].Count;i++)
        {
        ComponenteBly C = new ComponenteBly(A.PLL[0][i]);
        C.OwningPart = A.PLL[0][0];
        C.OwningPart.ChildrenBly.Add(C);
        }
      }
    Macro.g_f_f("SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL="+SA.CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL.Count);
    Macro.g_f_f("ADV F="+SA.ADVANCED_FACEL.Count +"    Orphan Models="+SA.STEP_MODELL.Count+"   Parts="+A.PLL[0].Count);
    // Models never claimed by AddSubMods are added to the first part's model list.
    if (SA.STEP_MODELL.Count != 0)
      {
      Macro.g_f_f("Assy.PLL[0][0].MB="+A.PLL[0][0].MB.Count);
      foreach (STEP_MODEL SM in SA.STEP_MODELL)
        A.PLL[0][0].MB.Add(SM.ModelloBly);
      }

    // Loose curves from geometric curve sets go onto the first part. A conic uses its start and
    // end angles as its parameter range; every other curve uses 0 to 1. The one par1 array is
    // overwritten for each conic curve.
    float[] defaultrgb = new float[] { 0f,0f,0f };
    double[] par0 = new double[] { 0.0,1.0 };
    double[] par1 = new double[] { 0.0,6.283185307179586 };
    foreach (GEOMETRIC_CURVE_SET GS in (SA.GEOMETRIC_CURVE_SETL))
      {
      for (int i = 0;i<GS.STEP_CURVEA.Length;i++)
        {
        if (GS.STEP_CURVEA[i]!=null)
          {
          if (GS.STEP_CURVEA[i].Curve == null)
            ConvertiCurva(GS.STEP_CURVEA[i]);
          if (GS.STEP_CURVEA[i].Curve is ConicCurve)
            {
            par1[0] = ((ConicCurve)GS.STEP_CURVEA[i].Curve).startA;
            par1[1] = ((ConicCurve)GS.STEP_CURVEA[i].Curve).endA;
            }
          A.PLL[0][0].AddPartCurve(null,new EdgeBly(GS.STEP_CURVEA[i].Curve, (GS.STEP_CURVEA[i].Curve is ConicCurve ? par1 : par0)),(GS.STEP_CURVEA[i].rgb == null ? defaultrgb : GS.STEP_CURVEA[i].rgb),false,1);
          }
        }
      }
    // Scaling happens after all components are linked; inch parts are multiplied by 25.4 and metre
    // parts by 1000.
    Stopwatch sw = new Stopwatch();
    sw.Start();
    foreach (ParteBly P in InchParts)
      P.Scale(25.4);
    foreach (ParteBly P in MetreParts)
      P.Scale(1000.0);
    sw.Stop();
    Macro.g_f_f("Num To Scale="+InchParts.Count+"  Time to SCALE=    "+sw.ElapsedMilliseconds);
    // The part that reaches the most distinct parts through its components is moved to the front
    // and renamed after the file. For example, if PLL[0] is {A, B} and B has children A and C,
    // then A counts 1 and B counts 3, so B becomes the root.
    if (A.PLL.Count>0 && A.PLL[0].Count>0)
      {
      List<ParteBly> L = new List<ParteBly>();
      ContaParti(A.PLL[0][0],L);
      int max = L.Count;
      if (max<A.PLL[0].Count)
        {
        ParteBly PB = A.PLL[0][0];
        for (int i = 1;i<A.PLL[0].Count;i++)
          {
          L.Clear();
          ContaParti(A.PLL[0][i],L);
          if (max<L.Count)
            {
            max = L.Count;
            PB = A.PLL[0][i];
            }
          }
      A.PLL[0].Remove(PB);
      A.PLL[0].Insert(0,PB);
      }
      A.PLL[0][0].partName = name;
      }
    A.ProcessNewEntity(PR);

    return A;
    }

  /// <summary>
  /// Combines the file's directory with the referenced name and returns the full path only if it is
  /// inside that directory. With base /models, "sub/p.stp" gives /models/sub/p.stp, while
  /// "../x.stp" gives null. The prefix check ignores case, and the trailing separator stops
  /// /models2 from matching /models.
  /// </summary>
  private string ResolveReferencedFile (string filename)
    {
    string basePath = Path.GetFullPath(string.IsNullOrEmpty(StepFilePath) ? "." : StepFilePath);
    string full = Path.GetFullPath(Path.Combine(basePath,filename));
    string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
    if (!full.StartsWith(prefix,StringComparison.OrdinalIgnoreCase))
      return null;
    return full;
    }

  /// <summary>
  /// Adds P's model count to the counts of all component parts, recursing without a visited set, so
  /// a part reached twice is counted twice.
  /// </summary>
  private int ContaModelli (ParteBly P)
    {
    int ret = 0;
    ret += P.MB.Count;
    foreach (ComponenteBly C in P.ChildrenBly)
      ret += ContaModelli(C.Part);
    return ret;
    }

  /// <summary>
  /// Takes the edge's curve from its STEP curve and fits it to the edge. A line gets its endpoints
  /// from the two vertices. For a reversed edge, a conic has its first axis negated, and a NURBS
  /// curve is reversed and then marked as forward.
  /// </summary>
  private void ConvertiEdge (EDGE_CURVE E)
    {
    if (E.SC == null)
      return;
    E.Curve = E.SC.Curve;
    if (E.Curve is LineCurve && E.VERTEX_POINT1 != null)
      {
      LineCurve LC = (LineCurve)E.Curve;
      // Both branches copy VERTEX_POINT1 to start and VERTEX_POINT2 to end, so the sense flag does
      // not change a line's endpoints.
      if (!E.versoE)
        {
        LC.start = (double[])E.VERTEX_POINT1.punto.Clone();
        LC.end = (double[])E.VERTEX_POINT2.punto.Clone();
        }
      else
        {
        LC.start = (double[])E.VERTEX_POINT1.punto.Clone();
        LC.end = (double[])E.VERTEX_POINT2.punto.Clone();
        }
      }
    else if (!E.versoE)
      {
      if (E.Curve is ConicCurve)
        {
        ConicCurve CC = (ConicCurve)E.Curve;
        MELNOTORMath.Negate(CC.Axis[0],CC.Axis[0]);
        }
      else if (E.Curve is NurbsCurve)
        {
        NurbsCurve NC = (NurbsCurve)E.Curve;
        // The knots are reversed and then mapped to 1-k. For example, {0,0,0,0.4,1,1,1} becomes
        // {1,1,1,0.4,0,0,0} and then {0,0,0,0.6,1,1,1}.
        System.Array.Reverse(NC.knots);
        double d;
        // Swapping pole rows i and num_poles-1-i for i below num_poles/2 reverses the control
        // polygon. With 5 poles, 0 swaps with 4 and 1 with 3, while 2 stays in place. All four
        // homogeneous columns are swapped.
        int cont2 = NC.num_poles/2;
        for (int i = 0;i<NC.knots.Length;i++)
          NC.knots[i] = 1.0-NC.knots[i];
        for (int i = 0;i<cont2;i++)
          for (int j = 0;j<4;j++)
            {
            d = NC.P[i,j];
            NC.P[i,j] = NC.P[NC.num_poles-1-i,j];
            NC.P[NC.num_poles-1-i,j] = d;
            }
        E.versoE = true;
        }
      }
    if (E.Curve == null && RenderC.testMELNOTOR)
      MessageBox.Show("AAA");
    }

  /// <summary>
  /// Builds the geometric curve for a STEP curve and stores it in C.Curve. A non-null Curve means
  /// the work is already done, so shared curves are built only once. Wrapper curves (trimmed,
  /// surface and bounded) first convert their inner curve and then reuse or trim it.
  /// </summary>
  private void ConvertiCurva (STEP_CURVE C)
    {
    if (C.Curve != null)
      return;
    double[] V1 = new double[] { 0,0,0 }, V2 = new double[] { 0,0,0 };
    BOUNDED_CURVE BC = null;
    if (C is CONIC)
      {
      CONIC SC = (CONIC)C;
      AXIS2_PLACEMENT_3D A3D = SC.AXIS2_PLACEMENT_3D;
      double[] H, V;
      // With a reference direction, H is that direction and V is Direction1 × H. Without one,
      // AxisFromZ derives both in-plane axes from Direction1.
      if (A3D.DIRECTION2 != null)
        {
        H = A3D.Direction2;
        V = MELNOTORMath.Vec3Cross(A3D.Direction1,H);
        }
      else
        {
        double[][] P = new double[3][];
        P[2] = A3D.Direction1;
        MELNOTORMath.AxisFromZ(P);
        H = P[0];
        V = P[1];
        }
      C.Curve = new ConicCurve(A3D.punto,H,V,SC.R1,SC.R2);
      }
    else if (C is LINE)
      {
      LINE L = (LINE)C;
      // The second line point is the base point plus the direction times the vector's scale. A
      // base (0,0,0) with direction (1,0,0) and scale 5 gives (5,0,0).
      for (int i = 0;i<3;i++)
        V2[i] = L.CARTESIAN_POINT.point[i]+L.VECTOR.Direction[i]*L.VECTOR.scale;
      L.Curve = new LineCurve(L.CARTESIAN_POINT.point,V2);
      }
    else if (C is B_SPLINE_CURVE_WITH_KNOTS)
      {
      B_SPLINE_CURVE_WITH_KNOTS SC = (B_SPLINE_CURVE_WITH_KNOTS)C;
      // A degree-1 B-spline with exactly two control points is stored as a plain line between
      // them.
      if (SC.grado == 1 && SC.CARTESIAN_POINTs.Length == 2)
        {
        SC.Curve = new LineCurve(SC.CARTESIAN_POINTs[0].point,SC.CARTESIAN_POINTs[1].point);
        return;
        }

      double[,] V = new double[SC.CARTESIAN_POINTs.Length,4];
      double[] kno;
      // Each distinct knot is repeated by its multiplicity, so knots {0,1} with multiplicities
      // {3,3} become {0,0,0,1,1,1}. Without knot data, GeneraKnot builds a vector from order
      // (degree+1) and the number of points.
      if (SC.knot != null)
        {
        List<double> kn = new List<double>();
        for (int i = 0;i<SC.knot.Length;i++)
          for (int j = 0;j<SC.multiplicicy[i];j++)
            kn.Add(SC.knot[i]);
        kno = kn.ToArray();
        kn.Clear();kn = null;
        }
      else
        kno = NurbsCurve.GeneraKnot(SC.grado+1,SC.CARTESIAN_POINTs.Length);
      int r = 0;
      if (SC.rationalVals != null)
        r = 1;
      if (r == 0)
        {
        for (int i = 0;i<SC.CARTESIAN_POINTs.Length;i++)
          {
          double[] d = SC.CARTESIAN_POINTs[i].point;
          for (int j = 0;j<3;j++)
            V[i,j] = d[j];
          V[i,3] = 1.0;
          }
        }
      else
        for (int i = 0;i<SC.CARTESIAN_POINTs.Length;i++)
          {
          double[] d = SC.CARTESIAN_POINTs[i].point;
          for (int j = 0;j<3;j++)
            V[i,j] = d[j]*SC.rationalVals[i];
          V[i,3] = SC.rationalVals[i];
          }
      SC.Curve = new NurbsCurve(r,0,kno,SC.grado+1,SC.CARTESIAN_POINTs.Length,V);

      kno = null;
      }

    else if (C is TRIMMED_CURVE)
      {
      TRIMMED_CURVE TC = (TRIMMED_CURVE)C;
      double[] P1, P2;
      // A trimmed line uses its trimming points when given. Otherwise it evaluates the base line
      // at the parameter values p1 and p2.
      if (TC.SC is LINE)
        {
        ConvertiCurva(TC.SC);
        LineCurve LC = (LineCurve)TC.SC.Curve;
        if (TC.P1 != null)
          P1 = TC.P1.point;
        else
          {
          P1 = new double[3];
          LC.InitDataCurve();
          LC.evaluateCurvePoint(TC.p1,P1,null);
          }
        if (TC.P2 != null)
          P2 = TC.P2.point;
        else
          {
          P2 = new double[3];
          LC.InitDataCurve();
          LC.evaluateCurvePoint(TC.p2,P2,null);
          }
        TC.Curve = new LineCurve(P1,P2);
        }
      else if (TC.SC is CONIC)
        {
        ConvertiCurva(TC.SC);
        TC.Curve = TC.SC.Curve;
        TC.Curve.InitDataCurve();
        double[] P = new double[3];
        ConicCurve CC = (ConicCurve)TC.Curve;
        if (TC.P1 != null)
          {
          // When a trimming point is given, the angle comes from evaluating that point on the
          // conic. A parameter is converted from degrees when the file uses degrees, so 90 becomes
          // π/2.
          CC.startA = TC.Curve.evaluateT(TC.P1.point,null,P,null);
          }
        else
          CC.startA = SA.useDeg ? TC.p1*Math.PI/180.0 : TC.p1;
        if (TC.P2 != null)
          CC.endA = TC.Curve.evaluateT(TC.P2.point,null,P,null);
        else
          CC.endA = SA.useDeg ? TC.p2*Math.PI/180.0 : TC.p2;
        // The curve counts as fully periodic when the trim runs from about 0 to about 2π, within
        // 1e-8 at each end.
        CC.fullyperiodicCurve = CC.startA<0.00000001 && CC.endA>(2*Math.PI-0.00000001);
        }
      else
        {
        ConvertiCurva(TC.SC);
        TC.Curve = TC.SC.Curve;
        }
      if (TC.Curve == null && RenderC.testMELNOTOR)
        MessageBox.Show("FFF");
      }
    else if (C is SURFACE_CURVE)
      {
      SURFACE_CURVE SC = (SURFACE_CURVE)C;
      ConvertiCurva(SC.SC);
      SC.Curve = SC.SC.Curve;
      }
    else if (C is BOUNDED_CURVE)
      {
      BOUNDED_CURVE SC = (BOUNDED_CURVE)C;
      ConvertiCurva(SC.SC);
      SC.Curve = SC.SC.Curve;
      }
    if (C == null)
      return;
    if (BC != null)
      BC.Curve = C.Curve;
    }

    /// <summary>
    /// Scratch arrays held by the instance and overwritten by ConvertiFaccia on every plane or cone
    /// face.
    /// </summary>
    double[] punto = new double[3];
    double[] dir = new double[3];

  /// <summary>
  /// Builds a face from an advanced face: a colour, a surface with its sense, and loops of oriented
  /// edges. Bounded and offset wrappers are removed first. It returns null for unsupported
  /// surfaces, missing bases and empty B-spline grids, and ConvertiModello then leaves the face
  /// out.
  /// </summary>
  private FacciaBly ConvertiFaccia (ADVANCED_FACE AF,float[] defaultrgb)
    {
    Object[] SL = SA.StepL;
    SURFACE Superficie = AF.SURFACE;
    FacciaBly F = new FacciaBly();
    if (AF.rgb != null)
      {
      F.r = AF.rgb[0];
      F.g = AF.rgb[1];
      F.b = AF.rgb[2];
      }
    else if (defaultrgb != null)
      {
      F.r = defaultrgb[0];
      F.g = defaultrgb[1];
      F.b = defaultrgb[2];
      }

    LoopBly L1;
    double offsetValue = 0.0;
    // Wrappers are removed until a plain surface is reached. Only the offset of the last offset
    // wrapper met is kept, and only the NURBS branch uses it.
    while (Superficie is BOUNDED_SURFACE || (Superficie is OFFSET_SURFACE))
      {
      if (Superficie is BOUNDED_SURFACE)
        {
        Superficie = ((BOUNDED_SURFACE)Superficie).BS;
        if (Superficie == null)
          return null;
        }
      if (Superficie is OFFSET_SURFACE)
        {
        offsetValue = ((OFFSET_SURFACE)Superficie).offset;
        Superficie = (SURFACE)((OFFSET_SURFACE)Superficie).BASE_SURFACE;
        if (Superficie == null)
          return null;
        }
      }
    if (Superficie is PLANE)
      {
      PLANE P = (PLANE)Superficie;
      AXIS2_PLACEMENT_3D A = (AXIS2_PLACEMENT_3D)SL[P.AXIS2_PLACEMENT_3D_];
      // A reversed plane gets its normal negated and the face flag set to true, so the loop code
      // below then treats the face as not reversed.
      if (!AF.versoAF)
        {
        MELNOTORMath.Negate(A.DIRECTION1.Direction,dir);
        AF.versoAF = true;
        }
      else
        A.DIRECTION1.Direction.CopyTo(dir,0);
      F.surfData = new PlaneSurface(A.CARTESIAN_POINT.point,dir);
      }
    else if (Superficie is CYLINDRICAL_SURFACE)
      {
      CYLINDRICAL_SURFACE CS = (CYLINDRICAL_SURFACE)Superficie;
      AXIS2_PLACEMENT_3D A = (AXIS2_PLACEMENT_3D)SL[CS.AXIS2_PLACEMENT_3D_];
      F.surfData = new CylinderSurface(CS.R1,A.CARTESIAN_POINT.point,A.DIRECTION1.Direction,!AF.versoAF);
      }
    else if (Superficie is CONICAL_SURFACE)
      {
      CONICAL_SURFACE CS = (CONICAL_SURFACE)Superficie;
      AXIS2_PLACEMENT_3D A = (AXIS2_PLACEMENT_3D)SL[CS.AXIS2_PLACEMENT_3D_];
      double[] v1 = A.DIRECTION1.Direction;
      double[] p1 = A.CARTESIAN_POINT.point;
      // The point is moved back along the axis by R1/tan(R2). For example, R1=1 and R2=π/4 give
      // d=1, which is where the radius reaches zero when R2 is the half-angle.
      double d = CS.R1/Math.Tan(CS.R2);
      for (int i = 0;i<3;i++)
        punto[i] = p1[i]-d*v1[i];
      F.surfData = new ConeSurface(CS.R2,punto,v1,!AF.versoAF);
      }
    else if (Superficie is SPHERICAL_SURFACE)
      {
      SPHERICAL_SURFACE SS = (SPHERICAL_SURFACE)Superficie;
      AXIS2_PLACEMENT_3D A = (AXIS2_PLACEMENT_3D)SL[SS.AXIS2_PLACEMENT_3D_];
      F.surfData = new SphereSurface(SS.R1,A.punto,A.Direction1,A.Direction2,!AF.versoAF);
      }
    else if (Superficie is TOROIDAL_SURFACE)
      {
      TOROIDAL_SURFACE TS = (TOROIDAL_SURFACE)Superficie;
      AXIS2_PLACEMENT_3D A = (AXIS2_PLACEMENT_3D)SL[TS.AXIS2_PLACEMENT_3D_];
      F.surfData = new TorusSurface(TS.R1,TS.R2,A.punto,A.Direction1,!AF.versoAF);
      }
    else if (Superficie is SURFACE_OF_LINEAR_EXTRUSION)
      {
      SURFACE_OF_LINEAR_EXTRUSION SS = (SURFACE_OF_LINEAR_EXTRUSION)Superficie;
      MELNOTORCurve FF;
      if (SL[SS.field1] is EDGE_CURVE)
        FF = ((EDGE_CURVE)SL[SS.field1]).Curve;
      else
        FF = ((STEP_CURVE)SL[SS.field1]).Curve;
      F.surfData = new ExtrudeSurface(SS.VECTOR.Direction,FF,!AF.versoAF);
      }
    else if (Superficie is SURFACE_OF_REVOLUTION)
      {
      SURFACE_OF_REVOLUTION SS = (SURFACE_OF_REVOLUTION)Superficie;
      AXIS1_PLACEMENT AA = (AXIS1_PLACEMENT)SL[SS.AXIS1_PLACEMENT_];
      MELNOTORCurve FF;
      if (SL[SS.field1] is EDGE_CURVE)
        FF = ((EDGE_CURVE)SL[SS.field1]).Curve;
      else
        FF = ((STEP_CURVE)SL[SS.field1]).Curve;
      // The face flag is flipped before use, so the surface receives the original sense and the
      // loop code below sees the opposite one.
      AF.versoAF = !AF.versoAF;
      F.surfData = new RevolvedSurface(AA.punto,AA.Direction,FF,!AF.versoAF);
      }
    else if (Superficie is B_SPLINE_SURFACE_WITH_KNOTS)
      {
      B_SPLINE_SURFACE_WITH_KNOTS BS = (B_SPLINE_SURFACE_WITH_KNOTS)Superficie;
      if (BS.CARTESIAN_POINTS == null || BS.CARTESIAN_POINTS.Length == 0)
        return null;
      int g = BS.CARTESIAN_POINTS.Length;
      int k = BS.CARTESIAN_POINTS[0].Length;
      double[,] contpoints = new double[g*k,4];
      double[] u, v;
      if (BS.multi_u != null)
        {
        u = new double[BS.gradoU+1+g];
        v = new double[BS.gradoV+1+k];
        int y = 0;
        for (int i = 0;i<BS.kU.Length;i++)
          for (int j = 0;j<BS.multi_u[i];j++)
            u[y++] = BS.kU[i];
        y = 0;
        for (int i = 0;i<BS.kV.Length;i++)
          for (int j = 0;j<BS.multi_v[i];j++)
            v[y++] = BS.kV[i];
        }
      else
        {
        u = NurbsCurve.GeneraKnot(BS.gradoU+1,g);
        v = NurbsCurve.GeneraKnot(BS.gradoV+1,k);
        }
      int rational = 0;
      if (BS.rationalVals != null)
        rational = 1;
      double[][][] control_points = new double[g][][];
      for (int i = 0;i<g;i++)
        {
        control_points[i] = new double[k][];
        for (int j = 0;j<k;j++)
          control_points[i][j] = ((CARTESIAN_POINT)SL[BS.CARTESIAN_POINTS[i][j]]).point;
        }
      // Control points are stored with the U index running fastest at row i+g*j; with g=3, point
      // (i=1, j=1) goes to row 4. Non-rational points get weight 1.
      for (int j = 0;j<k;j++)
        for (int i = 0;i<g;i++)
          for (int h = 0;h<4;h++)
            if (h == 3)
              if (rational == 0)
                contpoints[i+g*j,h] = 1.0;
              else
                contpoints[i+g*j,h] = BS.rationalVals[i][j];
            else if (rational == 0)
              contpoints[i+g*j,h] = (float)control_points[i][j][h];
            else
              contpoints[i+g*j,h] = (float)control_points[i][j][h]*BS.rationalVals[i][j];
      // A reversed face also reverses the sign of the offset.
      if (!AF.versoAF)
        offsetValue *= -1.0;
      F.surfData = new NurbsSurf(rational,offsetValue,u,BS.gradoU+1,g,v,BS.gradoV+1,k,contpoints,!AF.versoAF);
      }
    else
      {
      if (RenderC.testMELNOTOR)
        MessageBox.Show(AF.SURFACE.GetType().ToString()+"   "+Superficie.GetType(),"Face Not Supported");
      return null;
      }

    bool ininv = true;
    bool verso = true;
    bool voloop = true;
    List<double[]> PP = new List<double[]>();
    List<VERTEX_POINT> VPP = new List<VERTEX_POINT>();
    // ininv is the face sense. Each loop and edge flips it again when its own flag is false, so a
    // reversed face with a reversed edge gives verso true.
    if (!AF.versoAF)
      ininv = !ininv;
    if (AF.BL == null || AF.BL.Length == 0 )
      {
      Macro.g_f_f("No Loop Pre="+F.surfData.type +"    "+F.surfData.ID);
      return F;
      }
    for (int i1 = 0;i1<AF.BL.Length;i1++) // Costruisco i Loop
      {
      FACE_BOUND FB = AF.BL[i1];
      if (FB.VERTEX_LOOP != null)
        F.AddLoop(new LoopBly(FB.VERTEX_LOOP.punto));
      else
        {
        EDGE_LOOP EL = FB.EDGE_LOOP;
        voloop = ininv;
        if (!FB.versoB)
          voloop = !ininv;
        L1 = new LoopBly(voloop);
        L1.isOuter = FB.type;
        VERTEX_POINT V0 = null;
        VERTEX_POINT V1 = null;
        bool SVL0 = false;
        SVL0 = false;
        for (int j = 0;j<EL.ORIENTED_EDGEs.Length;j++) // Aggiungo Curve ad ogni Loop
          {
          ORIENTED_EDGE OE = EL.ORIENTED_EDGEs[j];
          EDGE_CURVE EC = OE.EDGE_CURVE;
          verso = ininv;
          if (!OE.versoEF)
            verso = !verso;
          PP.Clear();
          VPP.Clear();
          if (EC.VERTEX_POINT1 != null)
            {
            VPP.Add(EC.VERTEX_POINT1);
            PP.Add(EC.VERTEX_POINT1.punto);
            if (EC.VERTEX_POINT1 != EC.VERTEX_POINT2)
              {
              VPP.Add(EC.VERTEX_POINT2);
              PP.Add(EC.VERTEX_POINT2.punto);
              }
            if (!verso)
              VPP.Reverse();
            // V0 and V1 track the first and last vertex of the chain built so far. An edge
            // starting at V1 extends the end. An edge ending at V0 is put before the chain, which
            // moves V0 and sets SVL0. If neither end of the edge matches, the edge's vertices are
            // swapped before testing.
            if (j>0)
              {
              // A single-vertex (closed) edge sets SVL0 only when its vertex is the chain's first
              // vertex.
              if (VPP.Count == 1)
                {
                if (V0 == VPP[0])
                  SVL0 = true;
                }
              else
                {
                if (V1 != VPP[0] && V0 != VPP[1])
                  VPP.Reverse();
                if (V1 == VPP[0])
                  {
                  if (V0 == VPP[1] && SVL0!=false)
                    {
                    V0 = VPP[0];
                    SVL0 = true;
                    }
                  else
                    {
                    V1 = VPP[1];
                    SVL0 = false;
                    }
                  }
                else if (V0 == VPP[1])
                  {
                  V0 = VPP[0];
                  SVL0 = true;
                  }
                }
              }
            else if (VPP.Count > 1)
              {
              V0 = VPP[0];
              V1 = VPP[1];
              }
            }
          if (EC.Curve != null)
            {
            EdgeBly TBW = new EdgeBly(EC.Curve,verso,PP.ToArray());
            // An edge without vertices takes its flag from the face sense rather than from the
            // chain.
            if (PP.Count == 0)
              SVL0 = !AF.versoAF;
            L1.AddEdge(TBW,SVL0);
            }
          }
        // A loop with no usable edges is not added to the face.
        if (L1.EL.Count>0)
          F.AddLoop(L1);
        }
      }
    return F;
    }

  /// <summary>
  /// Converts every non-null face of the model. A face's FacciaBly is cached on the advanced face,
  /// so a face shared between models is built once. Faces that fail to convert are left out.
  /// </summary>
  private void ConvertiModello (STEP_MODEL SM)
    {
    SM.ModelloBly = new ModelloBly();
    foreach (ADVANCED_FACE AF in SM.ADVANCED_FACEs)
      {
      if (AF != null)
        {
        if (AF.FBly == null)
          AF.FBly = ConvertiFaccia(AF,SM.rgb);
        if (AF.FBly != null)
          SM.ModelloBly.AddFaceToColor(AF.FBly);
        }
      }
    }

  /// <summary>
  /// Filled by the unit check in ConvertToBly and scaled there; the instance keeps them, so each
  /// conversion uses its own instance.
  /// </summary>
  List<ParteBly> MetreParts = new List<ParteBly>();
  List<ParteBly> InchParts = new List<ParteBly>();
  }
}
