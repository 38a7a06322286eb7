/*
 * Builds geometry models for the program: assemblies, loops, flat faces and ready-made solids
 * (box, cone, sphere, cylinder, revolved bodies, and a cylinder or cone shaped by ray hits). Most
 * builders follow the same path. They create a ModelloBly, add a ColoreBly, attach FacciaBly faces
 * that pair a surface with boundary loops, and then turn those faces into triangles inside scratch
 * buffers, using TassellateFace or ProcessNewEntity. ParteBOX instead writes its triangle arrays
 * by hand. A surface's InitData must run before its Axis frame is read to build boundary circles.
 * The only shared state is the static counter III, which CreaTorretta uses to tag each model it
 * builds.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows.Forms;
namespace MileLin{
public static class UtilityBasicFeatures
{
    /// <summary>
    /// Counter shared by every CreaTorretta call; each call stores the current value as a string on
    /// its model and then increments it, so the first model gets "0".
    /// </summary>
    static int III=0;
 /// <summary>
 /// Returns an assembly whose part list starts with one inner list holding a single ParteBly that
 /// has the same name as the assembly.
 /// </summary>
 public static AssemblyBly NewAssy(string name)
 {
     AssemblyBly A=new AssemblyBly(name);
     List<ParteBly>PL=new List<ParteBly>();
     // PL is added before anything is put in it, so PLL[0] below is that same list.
     A.PLL.Add(PL);
     A.PLL[0].Add(new ParteBly(name));
     return A;
 }
 
 public static LoopBly LoopFromPoints(double[][]points)
 {
    LoopBly Loop1=new LoopBly(true);
    for(int j=0;j<points.Length-1;j++)
    {
       
    }
    return Loop1;
 }
 /// <summary>
 /// Wraps the given edges, in array order, in a new loop built with the flag true.
 /// </summary>
 public static LoopBly LoopFromCurve(EdgeBly []curve)
 {
  
         LoopBly Loop1=new LoopBly(true);
        
        // AddRange copies the edge references into the loop's own list, so the caller can refill
        // the same array afterwards without changing this loop; CreateCube relies on this.
        Loop1.EL.AddRange(curve);
       
        return Loop1;
 }
 
 
 /// <summary>
 /// Builds one flat face. It takes colour C, a PlaneSurface through point with normal norm, and a
 /// single loop made from curve.
 /// </summary>
 public static FacciaBly FacciaPiana(EdgeBly []curve,double []point,double[] norm,double[] Mat,ColoreBly C)
 {
     FacciaBly Faccia=new FacciaBly();
     
    Faccia.C=C;
   
    Faccia.surfData=new PlaneSurface(point,norm);
     Faccia.Loops=new List<LoopBly>();
     Faccia.Loops.Add(LoopFromCurve(curve));
      return Faccia;
 }
/// <summary>
/// Builds a six-faced box from box = {xmin, ymin, zmin, xmax, ymax, zmax}. It traces the 12
/// straight edges once, then builds each face from four of them, reversing some so that each face's
/// loop closes. The faces are stored under one colour, and ProcessNewEntity is called with fixed
/// scratch buffers.
/// </summary>
public static ModelloBly CreateCube(double[] box,double[] Mat,float[] color)
{
     ModelloBly box1=new ModelloBly();
    ColoreBly Col=new ColoreBly(box1,color[0],color[1],color[2],color[3]);
       
     EdgeBly[] edg=new EdgeBly[4];
     // Holds 12 edges. Slots 0–3 form the rectangle at zmin, slots 4–7 the rectangle at zmax, and
     // slots 8–11 the vertical edges at corners (xmin,ymin), (xmax,ymin), (xmax,ymax) and
     // (xmin,ymax).
     MELNOTORCurve [] curve=new MELNOTORCurve[4*3];
     // Both points start at the minimum corner. Each edge below moves p1 along one axis and then
     // copies it into p0, so consecutive edges join end to start.
     double[] p0= {box[4*0+0],box[4*0+1],box[4*0+2]},
            p1= {box[4*0+0],box[4*0+1],box[4*0+2]};
      // Anchor point for each face, matched by index with norm. The three faces facing the
      // negative directions pass through the minimum corner, and the other three through the
      // maximum corner.
      double[][]   point=
       {
          new double[]{box[0], box[1], box[2]}, new double[]{box[0], box[1], box[2]}, new double[]{box[0], box[1], box[2]}, 
          new double[]{box[3], box[4], box[5]}, new double[]{box[3], box[4], box[5]}, new double[]{box[3], box[4], box[5]}
       };
     // Face normals in the order -x, -y, -z, +x, +y, +z, which is also the order of j in the face
     // loop below.
     double[][]norm={
                   new double[]{-1,0,0},
                   new double[]{0,-1,0},
                   new double[]{0,0,-1},
                   new double[]{1,0,0},
                   new double[]{0,1,0},
                   new double[]{0,0,1},
                   
                   };
     
   box1.Colors.Add(Col);
      
     // Bottom rectangle: edge 0 runs (xmin,ymin)→(xmax,ymin), edge 1 →(xmax,ymax), edge 2
     // →(xmin,ymax) and edge 3 back to (xmin,ymin), all at zmin. Each edge gets cloned points, so
     // later changes to p0 and p1 do not affect it.
     p1[0+0]=box[3+0];
    curve[0]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    p1[1+0]=box[3+1];
   curve[1]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    p1[0+0]=box[0+0];
    curve[2]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    p1[1+0]=box[1+0];
   curve[3]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
   // Setting p1's z before the copy lifts p0 to zmax as well, so edges 4–7 trace the same
   // rectangle at zmax.
   p1[2+0]=box[5+0];
    Array.Copy(p1,p0,p0.Length);
    p1[0+0]=box[3+0];
    curve[4]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    p1[1+0]=box[3+1];
   curve[5]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    p1[0+0]=box[0+0];
    curve[6]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    p1[1+0]=box[1+0];
   curve[7]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    Array.Copy(p1,p0,p0.Length);
    // Edge 8 is the vertical edge at (xmin,ymin). p0 drops back to zmin while p1 stays at zmax.
    p0[2+0]=box[2+0];
    p1[2+0]=box[5+0];
    curve[8]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
   
    
    
    p0[0+0]=box[3+0];
    // Copying only Length-1 entries moves x and y from p0 into p1 and keeps p1 at zmax. Each
    // vertical edge therefore runs from zmin to zmax.
    Array.Copy(p0,p1,p0.Length-1);
    curve[9]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    p0[1+0]=box[3+1];
    Array.Copy(p0,p1,p0.Length-1);
    curve[10]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
    
    p0[0+0]=box[0+0];
     Array.Copy(p0,p1,p0.Length-1);
    curve[11]=new LineCurve((double[])p0.Clone(),(double[])p1.Clone());
      
      // The same parameter pair {0,1} is passed to every box edge.
      double [] uvorigin=new double[]{0,1};
   for(int j=0;j<6;j++)
   {
      
      // Face at xmin. Edge 8 goes up, reversed edge 7 goes across the top to ymax, reversed edge
      // 11 goes down, and edge 3 returns to (xmin,ymin). Together they close a loop on the plane x
      // = xmin.
      if(j==0)
      {
      
             
                edg[0]=new EdgeBly(curve[8],uvorigin);
                edg[1]=new EdgeBly(curve[7],uvorigin);
                edg[2]=new EdgeBly(curve[11],uvorigin);
                edg[3]=new EdgeBly(curve[3],uvorigin);
                edg[1].Reverse();
                edg[2].Reverse();
      }
      else if(j==1)
      {
       
                // Face at ymin: edge 0 to xmax, edge 9 up, reversed edge 4 back to xmin, and
                // reversed edge 8 down.
                edg[0]=new EdgeBly(curve[0],uvorigin);
                edg[1]=new EdgeBly(curve[9],uvorigin);
                edg[2]=new EdgeBly(curve[4],uvorigin);
                edg[3]=new EdgeBly(curve[8],uvorigin);
                edg[2].Reverse();
                edg[3].Reverse();
      }
      
      else if(j==2)
      {
       
                edg[0]=new EdgeBly(curve[0],uvorigin);
                edg[1]=new EdgeBly(curve[1],uvorigin);
                edg[2]=new EdgeBly(curve[2],uvorigin);
                edg[3]=new EdgeBly(curve[3],uvorigin);
                
                // Face at zmin: the bottom rectangle with every edge reversed, so it runs opposite
                // to the zmax face built from edges 4–7.
                edg[0].Reverse();edg[1].Reverse();edg[2].Reverse();edg[3].Reverse();
      }
      
      else if(j==3)
      {
      
                // Face at xmax: edge 10 up at ymax, reversed edge 5 to ymin, reversed edge 9 down,
                // and edge 1 back to ymax.
                edg[0]=new EdgeBly(curve[10],uvorigin);
                edg[1]=new EdgeBly(curve[5],uvorigin);
                edg[2]=new EdgeBly(curve[9],uvorigin);
                edg[3]=new EdgeBly(curve[1],uvorigin);
                edg[1].Reverse();
                edg[2].Reverse();
      }
     
       else if(j==4)
      {
       
               // Face at ymax: edge 10 up, edge 6 to xmin, reversed edge 11 down, and reversed
               // edge 2 back to xmax.
               edg[0]=new EdgeBly(curve[10],uvorigin);
                edg[1]=new EdgeBly(curve[6],uvorigin);
                edg[2]=new EdgeBly(curve[11],uvorigin);
                edg[3]=new EdgeBly(curve[2],uvorigin);
                edg[2].Reverse();
                edg[3].Reverse();
      }
      
      else if(j==5)
      {
       
                // Face at zmax: edges 4–7 in their traced direction, unreversed.
                edg[0]=new EdgeBly(curve[4],uvorigin);
                edg[1]=new EdgeBly(curve[5],uvorigin);
                edg[2]=new EdgeBly(curve[6],uvorigin);
                edg[3]=new EdgeBly(curve[7],uvorigin);
      }
      
           // Every pass puts new EdgeBly objects into edg. Refilling the array does not touch
           // earlier faces, because their loops hold copies of the references.
           box1.Colors[0].Faces.Add(FacciaPiana(edg,point[j],norm[j],Mat,Col));
             }
 
// Fixed scratch buffers (300 vertex floats, 200 point doubles, 300 normal floats, 300 indices) are
// handed to ProcessNewEntity.
int num_vertex=100*3;
            int num_points=100*2;
            int num_norm=100*3;
            int num_ind=100*3;
            float[] V= new float[num_vertex];     
            double[] P=new double[num_points];
            float[] N=new float[num_norm];
            ushort[] Ind= new ushort[num_ind];    
            box1.ProcessNewEntity( null, V, P, N, Ind);
            return(box1);
    }
 /// <summary>
 /// Builds a one-face part on a cone whose circular boundary at the origin has the given Radius. A
 /// negative radius is flipped, and a radius of zero returns null.
 /// </summary>
 public static ParteBly ParteConica(float Radius, float Radius2,float H,float[] color)
 {
     if (Radius < 0)
         Radius = -Radius;
     if (Radius == 0)
         return null;

     float[] vert = new float[1500];
     float[] correcellino = new float[1500];
     ushort[] index = new ushort[1500];
     double[] point = new double[1500];
     ModelloBly cil = new ModelloBly();
     ColoreBly C1 = new ColoreBly(cil, color[0], color[1], color[2], 1);
     cil.Colors.Add(C1);
     FacciaBly fac = new FacciaBly();
     fac.r = C1.r__;
     fac.g = C1.g__;
     fac.b = C1.b__;
     fac.a = C1.a__;
     double[] point_on_axis,axis,axis_dir;
     point_on_axis = new double[3];
     axis = new double[3];
     axis_dir = new double[3];
     axis_dir[2] = 40;
     axis[2] = -1;
     // The half-angle is atan(Radius/40) around the line through (0,0,40) running along (0,0,-1).
     // At the origin, 40 units down that line, the cone's radius is 40·tan(angle) = Radius. For
     // example, Radius 10 gives atan(0.25) ≈ 0.245 rad, so the circle below lies on the surface.
     fac.surfData = new ConeSurface(Math.Atan(Radius / 40), axis_dir, axis,false);
     // InitData has to run before the surface's Axis frame is read for the circle below.
     fac.surfData.InitData();
     fac.Loops = new List<LoopBly>();
     // Two loops are created. The first, built with false, gets the circle edge. The second, built
     // with true, stays without edges.
     fac.Loops.Add(new LoopBly(false));
     fac.Loops.Add(new LoopBly(true));
     List<EdgeBly> ee = fac.Loops[0].EL;
      // Full circle of Radius at the origin, with parameters 0 to 2π, in the plane spanned by the
      // cone's first two frame axes.
      ConicCurve C =  new ConicCurve(point_on_axis,((ConeSurface)fac.surfData).Axis[0],((ConeSurface) fac.surfData).Axis[1],Radius,Radius );
      ee.Add(new EdgeBly(C,new double[]{0,2*Math.PI}));

       // Tessellation fills the 1500-entry buffers. The colour arrays are then resized, the face
       // box is computed, and the face's vertex and triangle counts are copied onto the colour
       // before the model box is computed.
       fac.TassellateFace(cil, vert, point, correcellino, index,false);
       cil.ResizeColorArrays();
       fac.CalcolaBox();
       C1.Faces.Add(fac);
       C1.NV = fac.num_vertex;
       C1.NT = fac.num_tri;
       cil.CalcolaBox();
       vert = null; correcellino = null; index = null; point = null;

       ParteBly part = new ParteBly("SFERA");
       part.MB.Add(cil);
       return( part);
 }
 /// <summary>
 /// Builds one revolved face for each curve in CL, with all faces sharing a single opaque colour.
 /// Each face gets a point loop at the origin and a fixed circle loop of radius 4 centred at
 /// (0,0,2) in the XY plane; neither depends on the curve.
 /// </summary>
 public static ModelloBly ModelloDiRivoluzione(List<MELNOTORCurve> CL,double[] center,double[] axis,bool foro,float [] color)
 {
          ModelloBly box1=new ModelloBly();
          ColoreBly col= new ColoreBly(box1,color[0],color[1],color[2],1.0f);
          box1.Colors.Add(col);
          FacciaBly Faccia;
          LoopBly Loop1;
          for(int i=0;i<CL.Count;i++)
          {
              
              
             Faccia=new FacciaBly();
           Faccia.r=col.r__;
           Faccia.g=col.g__;
           Faccia.b=col.b__;
           Faccia.a=col.a__;
           Faccia.surfData=new RevolvedSurface(center,axis,CL[i],foro);
          Faccia.Loops=new List<LoopBly>();         
          Faccia.Loops.Add(new LoopBly(new double[3]));
               Loop1=new LoopBly(true);
              Loop1.AddEdge(new EdgeBly( new ConicCurve(new double[]{0,0,2.0f},new double[]{1,0,0},new double[]{0,1,0},4,4),new double[]{0,2*Math.PI}),false);
             Faccia.Loops.Add(Loop1);
             col.Faces.Add(Faccia);
             Faccia.C=col;
                 Faccia.printLoops();
          }
              float [] vert=new float[1500];
            float [] correcellino=new float[1500];
            ushort [] index=new ushort[1500];
            double [] point=new double[1500];
          // All faces are turned into triangles in one ProcessNewEntity call, after the loop has
          // added every face.
          box1.ProcessNewEntity(null,vert,point,correcellino,index);
            vert=null; correcellino=null;
            index=null; point=null;
            return(box1);
 }
  /// <summary>
  /// Revolves a chained profile of edges EE around the line through POnAxis with direction ZA. Each
  /// edge becomes one face bounded by the circles its endpoints sweep. A point loop stands in where
  /// an endpoint lies on the axis. If an edge's two endpoints sit at the same height along the
  /// axis, its face is a flat ring or disc.
  /// </summary>
  public static ModelloBly ModelloDiRivoluzione2(List<EdgeBly> EE,double[]POnAxis,double[]ZA,bool foro,float [] color)
 {
         
          FacciaBly Faccia;
          LoopBly Loop1,Loop0;
          ModelloBly box1 = new ModelloBly();
          ColoreBly col = new ColoreBly(box1, color[0], color[1], color[2], color[3]);
          box1.Colors.Add(col);
         
         
            double[][] m1 = new double[3][];
            m1[0] = new double[3];
            m1[1] = new double[3];  m1[2] = new double[] { ZA[0], ZA[1], ZA[2] };
            // m1[2] is the axis direction. AxisFromZ fills m1[0] and m1[1], which are the plane
            // axes of every boundary circle.
            MELNOTORMath.AxisFromZ(m1);
            double[] point_on_Axis = new double[3];
            double[] uvorigin = new double[2];
            double[] norm=new double[]{-ZA[0],-ZA[1],-ZA[2]};
            EdgeBly E0=null,E1=null;
            uvorigin[1] = Math.PI*2;
            double OldH=0;
            MELNOTORCurve C0=null,C1=null;
            // deltaH is the distance from the profile's first point to the axis, and point_on_Axis
            // receives the nearest point on the axis.
            double deltaH=UtilityDistance.DistanceVertexToLine(EE[0].start, POnAxis,ZA,point_on_Axis);
            // OldH is the height of that foot point, measured as its dot product with ZA. Later
            // feet are compared against it to spot edges that do not climb along the axis.
            OldH=point_on_Axis[0]*ZA[0]+point_on_Axis[1]*ZA[1]+point_on_Axis[2]*ZA[2];
            // A start point more than 0.001 from the axis gets a circle of that radius. A point
            // closer than that gets a point loop.
            if (deltaH > 0.001)
            {
                C1 = new ConicCurve(point_on_Axis,m1[0],m1[1],deltaH,deltaH);
                E0 = new EdgeBly(C1, uvorigin);
                Loop0 = new LoopBly(true);
                Loop0.AddEdge(E0,false);
               
            }
            else Loop0 = new LoopBly(EE[0].start);
              for(int i=0;i<EE.Count;i++)
          {
               
               
            
            // C0 is the circle made for the previous edge's end, or the start circle on the first
            // pass. It becomes this face's first boundary.
            C0 = C1;
             
            if (C0 != null)
            {
                // A new EdgeBly on the same circle is used so that setting verso below does not
                // change the edge already owned by the previous face.
                E0 = new EdgeBly(C0, uvorigin);
                Loop0 = new LoopBly(false);
                Loop0.AddEdge(E0,false);
                
               
            }
            else E0 = null;
            // The end point is measured against the axis in the same way, using the tighter
            // threshold 0.0001, to build the face's second boundary.
            deltaH = UtilityDistance.DistanceVertexToLine(EE[i].end, POnAxis, ZA, point_on_Axis);
              if (deltaH >  0.0001)
            {
                C1 = new ConicCurve(point_on_Axis, m1[0], m1[1], deltaH, deltaH);
                E1 = new EdgeBly(C1, uvorigin);
                Loop1 = new LoopBly(true);
                Loop1.AddEdge(E1,false);
                
            }
            else
            {
                E1 = null;
                Loop1 =new LoopBly(point_on_Axis);
            }    
               
           Faccia=new FacciaBly();
             
             Faccia.C=col;
           if(Loop0!=null)
           Faccia.AddLoop(Loop0);
           if(Loop1!=null)
           Faccia.AddLoop(Loop1);
           
               // When both boundaries are circles, they get opposite verso values, so the two rims
               // of the face run in opposite directions.
               if (E0 != null && E1 != null)
               {
                   E0.verso = true;
                   E1.verso = !E0.verso;
               }
               // Same height at both ends means a flat face. Example: with ZA=(0,0,1), the edge
               // (5,0,10)→(0,0,10) has feet at heights 10 and 10, so it gives a disc with normal
               // (0,0,-1). The edge (5,0,0)→(5,0,10) changes height from 0 to 10, so it is
               // revolved.
               if (Math.Abs(OldH - (point_on_Axis[0]*ZA[0]+point_on_Axis[1]*ZA[1]+point_on_Axis[2]*ZA[2])) < 0.001)
               {
                  
                   // The flat face takes its shape only from its plane and loops, so the edge's
                   // curve reference is cleared.
                   EE[i].CBly = null;
                       Faccia.surfData = new PlaneSurface(point_on_Axis, norm);
               }
               else
               {
                   
            // The revolved surface always passes false as its last argument.
            Faccia.surfData=new RevolvedSurface(POnAxis,ZA,EE[i].CBly,false);
            Faccia.surfData.print();
            
            Faccia.printLoops();
               }
            col.Faces.Add(Faccia);
            // Only EE[0].start is ever measured. Each later edge's start height is taken from the
            // previous end, so the edges must join end to start.
            OldH=point_on_Axis[0]*ZA[0]+point_on_Axis[1]*ZA[1]+point_on_Axis[2]*ZA[2];
           
          }
          // Scratch buffers sized for 30000 entries of each kind are passed to ProcessNewEntity.
          int num_vertex=30000*3;
            int num_points=30000*2;
            int num_norm=30000*3;
            int num_ind=30000*3;
            float[] V= new float[num_vertex];     
            double[] P=new double[num_points];
            float[] N=new float[num_norm];
            ushort[] Ind= new ushort[num_ind];    
            box1.ProcessNewEntity( null, V, P, N, Ind);
            return(box1);
 }
 /// <summary>
 /// Wraps the ModelloDiRivoluzione result in a part named "REVOLVED".
 /// </summary>
 public static ParteBly ParteRevolved(List<MELNOTORCurve> CL,double[] center,double[] axis,bool foro,float [] color)
 {
    
  ParteBly part=new ParteBly("REVOLVED");
  
  ModelloBly M=ModelloDiRivoluzione(CL,center,axis,foro,color);
  
    part.MB.Add(M);
   return(part);
 }
/// <summary>
/// Wraps the ModelloDiRivoluzione2 result in a part named "REVOLVED". Here center is the point on
/// the axis and axis is its direction.
/// </summary>
public static ParteBly ParteRevolved2(List<EdgeBly> CL, double[] center, double[] axis, bool foro, float[] color)
 {
    
  ParteBly part=new ParteBly("REVOLVED");
  
  ModelloBly M=ModelloDiRivoluzione2(CL,center,axis,foro,color);
  
    part.MB.Add(M);
   return(part);
 }

 /// <summary>
 /// Builds a one-face part on a sphere of Radius centred at the origin. A negative radius is
 /// flipped, and a radius of zero returns null.
 /// </summary>
 public static ParteBly ParteSferica(float Radius,float [] color)
 {
     
          if(Radius<0)Radius= -Radius;
          if(Radius==0)return(null);
          
          float [] vert=new float[1500];
            float [] correcellino=new float[1500];
            ushort [] index=new ushort[1500];
            double [] point=new double[1500];
            ModelloBly cil=new ModelloBly();
        ColoreBly C1=new ColoreBly(cil,color[0],color[1],color[2],1);
           cil.Colors.Add(C1);
          FacciaBly fac=new FacciaBly();
          fac.r=C1.r__;
           fac.g=C1.g__;
            fac.b=C1.b__;
             fac.a=C1.a__;
             // No loops are assigned, so the face is tessellated from the sphere surface alone,
             // into the 1500-entry buffers.
             fac.surfData=new SphereSurface(Radius,new double[3],false);
              fac.TassellateFace(cil, vert, point, correcellino, index,false);
        cil.ResizeColorArrays();
        fac.CalcolaBox();
           C1.Faces.Add(fac);
         C1.NV=fac.num_vertex;
        C1.NT=fac.num_tri;
       cil.CalcolaBox();
        vert=null;correcellino=null;index=null;point=null;
        
            ParteBly part=new ParteBly("SFERA");
          part.MB.Add(cil);
          return(part);
 }
 
 /// <summary>
 /// Builds a grey part on a cylinder of radius R through point along Axis. The surface is bounded
 /// by two circular rims, one at point and one at p1, which lies H along the axis.
 /// </summary>
 public static ParteBly CreateCylinder(double R,double[] point ,double H,double[] Axis,bool foro)
 {
     ParteBly CC = new ParteBly();
   double [] p1=new double[3];
 // 196605 is 3×65535 and 131070 is 2×65535.
 float [] vert=new float[196605];
 double [] point1=new double[131070];
 float [] correcellino=new float[196605];
 ushort [] index=new ushort[196605];
 
         ModelloBly cil=new ModelloBly();
        cil.Colors.Add(new ColoreBly(cil,0.5f,0.5f,0.5f,1));
         
         FacciaBly fac=new FacciaBly();
         fac.a=1;
         fac.r=0.5f;
         fac.g=0.5f; 
         fac.b=0.5f; 
      fac.surfData=new  CylinderSurface(R,point,Axis,false);
        
         // InitData must run before the Axis frame is read to place the rim circles.
         fac.surfData.InitData();
        fac.Loops=new List<LoopBly>();

        fac.Loops.Add(new LoopBly(true));
         fac.Loops.Add(new LoopBly(false));
        // p1 is the centre of the second rim, point shifted by H along Axis.
        MELNOTORMath.Vec3SubScaled(point,-H,Axis,p1);
         List<EdgeBly> e = fac.Loops[0].EL;
         // First rim: a full circle of radius R at point, in the cylinder's frame plane. It goes
         // in the loop built with true.
         ConicCurve C = new ConicCurve(point, ((CylinderSurface)fac.surfData).Axis[0],
             ((CylinderSurface)fac.surfData).Axis[1], R, R);
            
        e.Add(new EdgeBly(C,new double[]{0,2*Math.PI}));

        List<EdgeBly> E = fac.Loops[1].EL;
        // Second rim at p1, in the same frame plane. It goes in the loop built with false.
        C = new ConicCurve(p1, ((CylinderSurface)fac.surfData).Axis[0],
             ((CylinderSurface)fac.surfData).Axis[1], R, R);
       
        E.Add(new EdgeBly(C,new double[]{0,2*Math.PI}));
        // The face is tessellated, the colour arrays are resized, the face is added under the
        // single colour with its counts, and the model box is computed.
        fac.TassellateFace(cil,vert,point1,correcellino,index,false);
        cil.ResizeColorArrays();
        fac.CalcolaBox();
        cil.Colors[0].Faces.Add(fac);
        cil.Colors[0].NV=fac.num_vertex;
        cil.Colors[0].NT=fac.num_tri;
        cil.CalcolaBox();
         
        CC.MB.Add(cil);
      
       
        // The part's RootCompo is set to null.
        CC.RootCompo = null;
       
        return(CC);
 }
 /// <summary>
 /// Builds a box part from BOX = {xmin, ymin, zmin, xmax, ymax, zmax} by writing triangles
 /// directly, with no surface tessellation. There are six quads of four vertices each, every vertex
 /// carrying its face normal, split into two triangles per quad.
 /// </summary>
 public static ParteBly ParteBOX(float[] BOX, float[] color,float alpha)
 {
     ModelloBly cil = new ModelloBly();
     ColoreBly C1 = new ColoreBly(cil, color[0], color[1], color[2], alpha);
     // 6 quads × 4 vertices × 3 floats gives 72 vertex and normal floats, and 6 × 2 triangles × 3
     // gives 36 indices.
     float[] vert = new float[72];
     float[] correcellino = new float[72];
     ushort[] index = new ushort[36];
     int i_vert=0, i_corr=0, i_ind=0;
     ushort numtrian;
     numtrian = 0;
     ParteBly part = new ParteBly("BOX");

     // Quad at zmax with normal (0,0,1). Its corners run (xmin,ymin), (xmin,ymax), (xmax,ymin),
     // (xmax,ymax).
     vert[i_vert++] = BOX[0 + 0]; vert[i_vert++] = BOX[1+0]; vert[i_vert++] = BOX[2+3];
     vert[i_vert++] = BOX[0 + 0]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2 + 3];
     vert[i_vert++] = BOX[0 + 3]; vert[i_vert++] = BOX[1 + 0]; vert[i_vert++] = BOX[2 + 3];
     vert[i_vert++] = BOX[0 + 3]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2+3];
     
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = 1;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = 1;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = 1;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = 1;

     // Each quad gives triangles (n,n+1,n+2) and (n+2,n+1,n+3), and then n advances by 4. The
     // second quad, for example, uses (4,5,6) and (6,5,7).
     index[i_ind++] = numtrian; index[i_ind++] = (ushort)(numtrian+1); index[i_ind++] = (ushort)(numtrian + 2);
         index[i_ind++] = (ushort)(numtrian + 2); index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 3);
         
        numtrian += 4; 

     // Quad at zmin with normal (0,0,-1), with corners in the same order as the top quad.
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+0];
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1 + 3]; vert[i_vert++] = BOX[2+0];
     vert[i_vert++] = BOX[0 + 3]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2 + 0];
     vert[i_vert++] = BOX[0 + 3]; vert[i_vert++] = BOX[1 + 3]; vert[i_vert++] = BOX[2 +0];
     
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = -1;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = -1;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = -1;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 0; correcellino[i_corr++] = -1;

     index[i_ind++] = numtrian; index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 2);
         index[i_ind++] = (ushort)(numtrian + 2); index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 3);
     numtrian += 4;
     

     // Quad at xmax with normal (1,0,0).
     vert[i_vert++] = BOX[0+3]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+0];
    vert[i_vert++] = BOX[0 +3]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2 + 0];
     vert[i_vert++] = BOX[0 + 3];  vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2 + 3];
     vert[i_vert++] = BOX[0 + 3]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2 + 3];
     
     
     correcellino[i_corr++] = 1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;

     index[i_ind++] = numtrian; index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 2);
         index[i_ind++] = (ushort)(numtrian + 2); index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 3);
     numtrian += 4;


     // Quad at xmin with normal (-1,0,0).
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+0];
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1 + 3]; vert[i_vert++] = BOX[2 + 0];
    vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1 + 0]; vert[i_vert++] = BOX[2 + 3];
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1 + 3]; vert[i_vert++] = BOX[2+ 3];
     
     correcellino[i_corr++] = -1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = -1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = -1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = -1; correcellino[i_corr++] = 0; correcellino[i_corr++] = 0;

     index[i_ind++] = numtrian; index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 2);
         index[i_ind++] = (ushort)(numtrian + 2); index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 3);
     numtrian += 4;

     // Quad at ymax with normal (0,1,0).
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2+0];
     vert[i_vert++] = BOX[0+3]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2+0];
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1 + 3]; vert[i_vert++] = BOX[2 + 3];
     vert[i_vert++] = BOX[0 + 3]; vert[i_vert++] = BOX[1+3]; vert[i_vert++] = BOX[2 + 3];
     
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 1; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 1; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 1; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = 1; correcellino[i_corr++] = 0;

     index[i_ind++] = numtrian; index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 2);
         index[i_ind++] = (ushort)(numtrian + 2); index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 3);
         
    numtrian += 4;

     // Quad at ymin with normal (0,-1,0).
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+0];
     vert[i_vert++] = BOX[0+3]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+0]; 
     vert[i_vert++] = BOX[0]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+3];
     vert[i_vert++] = BOX[0+3]; vert[i_vert++] = BOX[1]; vert[i_vert++] = BOX[2+3];
     
     
     
     correcellino[i_corr++] = 0; correcellino[i_corr++] = -1; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = -1; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = -1; correcellino[i_corr++] = 0;
     correcellino[i_corr++] = 0; correcellino[i_corr++] = -1; correcellino[i_corr++] = 0;

     index[i_ind++] = numtrian; index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 2);
         index[i_ind++] = (ushort)(numtrian + 2); index[i_ind++] = (ushort)(numtrian + 1); index[i_ind++] = (ushort)(numtrian + 3);
     numtrian += 4;



         cil.Colors.Add(C1);
        FacciaBly fac=new FacciaBly();
         fac.r=C1.r__;
         fac.g=C1.g__;
         fac.b=C1.b__;
         fac.a=C1.a__;
         // One face covers all 12 triangles and 24 vertices, starting at offset 0 of the colour's
         // arrays.
         fac.num_tri=12;
         fac.num_trix3=36;
         fac.num_vertex=24;
         fac.start_trix3=0;
         fac.start_vertexx3=0;
         // The hand-built arrays become the colour's vertex, index and normal data directly.
         C1.vertici=vert;
         C1.indicitriangolo=index;
         C1.normali=correcellino;

         C1.NT = 12;
         C1.NV = 24;
         fac.C = C1;
         fac.CalcolaBox();
         C1.Faces.Add(fac);
         cil.CalcolaBox();
        part.MB.Add(cil);
         
       return(part);
          
 }
/// <summary>
/// Builds a sheet model shaped by ray hits. Its inner rim is a circle of radius Rad at the origin,
/// on a cylinder (Angle 0) or a cone (Angle in degrees) along Axis. For each rim sample a ray is
/// cast into R_.Assy through Mat, and the hits form the outer rim. The extreme v parameters of the
/// hits are returned in min and max. If Stock is given, both rims are clamped to its RotBox and the
/// face becomes a ruled NURBS surface with a flat cap.
/// </summary>
public static ModelloBly CreaTorretta(RenderC R_, double Rad, double[] Mat, double[] Axis, double Angle, ComponenteBlyR Stock, ref double min, ref double max)
{
    double[] invM = MELNOTORMath.IdentiMat();
    double[] P,PointOnAxis;
    P = new double[3];
    PointOnAxis = new double[3];
    // invM maps world hit points back into the model frame defined by Mat.
    MELNOTORMath.invertMatrix(Mat, invM);
    bool isCylinder=false;
         float [] vert=new float[196605];
    double [] point=new double[131070];
         float [] correcellino=new float[196605];
         ushort [] index=new ushort[196605];
            ModelloBly cil=new ModelloBly();
           cil.isSheet = true;
            cil.Colors.Add(new ColoreBly(cil, 0.5f, 0.5f, 0.5f, 1.0f));
          FacciaBly fac = new FacciaBly();
       
     
         fac.a=1;
         fac.r=0.5f;
         fac.g=0.5f; 
         fac.b=0.5f; 
          // Angle is given in degrees.
          double angleInRad = Angle * Math.PI / 180.0;
          double AngledDistance = 0;
          if (angleInRad == 0)
             fac.surfData=new  CylinderSurface(Rad,PointOnAxis,Axis,false); 
          else
          {
              // The apex is moved back Rad/tan(angle) along Axis, so the cone's radius at the
              // origin equals Rad. Example: Rad 10 at 45° puts the apex 10 units behind the
              // origin.
              AngledDistance = (angleInRad == 0 ? 0 : Rad / Math.Tan(angleInRad));
               for (int ii = 0; ii < 3; ii++)
                  PointOnAxis[ii]-= Axis[ii]*AngledDistance;
              // isCylinder is set only in the cone branch. Later it selects radial ray directions,
              // which are used only for that surface.
              isCylinder = true;
              fac.surfData = new ConeSurface(angleInRad, PointOnAxis, Axis, false); 
          }
         // InitData must run before the surface's Axis frame is used for the circle.
         fac.surfData.InitData();
        fac.Loops=new List<LoopBly>();  
        fac.Loops.Add(new LoopBly(true));
         fac.Loops.Add(new LoopBly(false));
         MELNOTORCurve Circle = null;
         if (angleInRad != 0)
         {
             Circle= new ConicCurve(P, ((ConeSurface)fac.surfData).Axis[0],
             ((ConeSurface)fac.surfData).Axis[1], Rad, Rad);
         }
         else
             Circle = new ConicCurve(P, ((CylinderSurface)fac.surfData).Axis[0],
             ((CylinderSurface)fac.surfData).Axis[1], Rad, Rad);
        
         fac.Loops[0].EL.Add(new EdgeBly(Circle, new double[] { 0, 2 * Math.PI}));

         // Evaluate fills the edge's polyline pl. Its sample points drive both the rays and the
         // control points below.
         fac.Loops[0].EL[0].Evaluate();
                  double minu = 0, minv = 0;
                  // Through ref, min will hold the hit v value of smallest magnitude and max the
                  // one of largest magnitude. max starts at 0, so it stays 0 if nothing qualifies.
                  min = double.MaxValue; max = 0;
         // The selection flags are saved and set to faces only while rays are traced. They are
         // restored just before the return.
         bool[] selections = new bool[] { R_.selectEdge, R_.selectFace };
         R_.selectEdge = false; R_.selectFace = true;
         Poliline pl;
         pl =fac.Loops[0].EL[0].pl;
             double[][] axisZ = null; double[] stockAxis = null;
             // With a stock, the circle is replaced by a degree-2 NURBS whose control points are
             // the polyline samples clamped to the stock's RotBox.
             if (Stock != null)
             {
                
                 axisZ = new double[3][];
                 axisZ[2] = (double[])Axis.Clone();
                 MELNOTORMath.AxisFromZ(axisZ);
                 double[,] PM = new double[pl.num_p, 4];
                 stockAxis = new double[6];
                 stockAxis = Stock.RotBox;
                 double[] prov = null, transformed = null;
                 for (int ii = pl.num_p - 1; ii >= 0; ii--)
                 {
                     PM[ii, 3] = 1;
                     prov = pl.GetPoint(ii);
                     transformed = MELNOTORMath.TransformPoint(prov, Mat);
                     for (int jj = 0; jj < 3; jj++)
                     {
                         // A coordinate whose axis component is exactly 1 is kept as it is. Any
                         // other coordinate, in world space, is clamped to the range
                         // RotBox[jj]..RotBox[3+jj]. Example: with Axis (0,0,1) and a stock x
                         // range of 0..50, world x = -3 becomes 0 and z is untouched.
                         if (axisZ[2][jj] == 1)
                             prov[jj] = transformed[jj];
                         else
                         {
                             if (transformed[jj] > stockAxis[3 + jj])
                                 prov[jj] = stockAxis[3 + jj];
                             else
                             if (transformed[jj] < stockAxis[jj]) 
                                 prov[jj] =  stockAxis[jj];
                             else
                                 prov[jj] = transformed[jj];
                         }
                     }
                     // The clamped world point is mapped back into the model frame before it is
                     // stored as a control point.
                     transformed = MELNOTORMath.TransformPoint(prov, invM);
                     for (int jj = 0; jj < 3; jj++)
                         PM[ii, jj] = transformed[jj];
                 }
                 fac.Loops[0].EL.Clear();
                 // The new curve runs over the parameter range 0 to 1. It is evaluated again so
                 // that pl holds the clamped samples used for the rays.
                 double[] knot = NurbsCurve.GeneraKnot(2, pl.num_p);
                 Circle = new NurbsCurve(0, 0, knot, 2, pl.num_p, PM);
        fac.Loops[0].EL.Add(new EdgeBly(Circle,new double[]{0,1}));
                 fac.Loops[0].EL[0].Evaluate();
                 pl = fac.Loops[0].EL[0].pl;
             }
             // point1 collects the outer rim's control points. toInt lists the sample indices
             // whose ray hit nothing; those are filled in a second pass.
             double[,] point1 = new double[pl.num_p, 4];
          int[] toInt=new int[pl.num_p];   int toIntNum=0;
         
         
    double [] B = new double[3 ];
    double [] E = new double[3 ];
bool first=true;
   double[] norm = null;
         // First pass over the samples. Each one casts a ray and either stores the hit point or
         // records a miss.
         for (int ii = pl.num_p-1; ii >= 0; ii--)
         {
                point1[ii, 3] = 1;  
             double[] q = pl.GetPoint(ii);
             double[] pt;
             if (isCylinder)
             {
                 norm = new double[] { q[0] - PointOnAxis[0], q[1] - PointOnAxis[1], q[2] - PointOnAxis[2] };
                 MELNOTORMath.Vec3Unitize(norm, norm);
             }
             else
                 norm = Axis;

             // B and E lie 100000 units on either side of the sample along norm. norm is the
             // radial direction from the cone apex for the cone, or Axis for the cylinder.
             MELNOTORMath.Vec3SubScaled(q,100000,norm,B);
             MELNOTORMath.Vec3SubScaled(q,-100000,norm,E);
             Utility.TraceObjR[] nodi;
             // The ray endpoints are mapped into world space by Mat, because the trace runs on the
             // assembly.
             Utility.TraceARay2(R_, R_.Assy, MELNOTORMath.TransformPoint(B,Mat), MELNOTORMath.TransformPoint(E,Mat),false, out nodi);
         if (nodi != null && nodi.Length > 0)
         {
                Utility.TraceObjR obj;
                
                     obj=(Utility.TraceObjR) nodi[0];
                     // The first hit that is not on the stock sets the model's colour from the hit
                     // face. Later hits leave it alone.
                     if (first)
                     {
                         if (Stock == null || obj.FR.CR != Stock)
                         {
                             // If the root component has translucent render models, the first
                             // model's Translucency is used as alpha instead of the hit face's own
                             // alpha.
                             if (R_.Assy.RootCompo.RenderModelsTrans.Count > 0)

                                 fac.a = cil.Colors[0].a__ = R_.Assy.RootCompo.RenderModelsTrans[0].Translucency;
                             else
                                 fac.a = cil.Colors[0].a__ = obj.FR.F.C.a__;

                             fac.r = cil.Colors[0].r__ = obj.FR.F.C.r__;
                             fac.g = cil.Colors[0].g__ = obj.FR.F.C.g__;
                             fac.b = cil.Colors[0].b__ = obj.FR.F.C.b__;
                             first = false;
                         }
                     }
                     pt = obj.point;
                     // The hit point is mapped back into the model frame and becomes the outer
                     // control point for this sample.
                     pt = MELNOTORMath.TransformPoint(pt,invM);
                     // Only hits off the stock update min and max. Example: hit v values of -3, 7
                     // and -12 leave max = -12 and min = -3.
                     if (Stock == null || obj.FR.CR != Stock)
                     {
                        
                        fac.surfData.evaluateUV(pt,ref minu,ref minv,null);
                        double minvv = Math.Abs(minv);
                        if (Math.Abs(max) < minvv) max = minv;
                        if (minvv < Math.Abs(min)) min = minv;
                     }
                 }
                 else
                 {
                     // On a miss, the sample itself is stored for now. The second pass replaces it
                     // once max is known.
                     toInt[toIntNum++] = ii;
                     pt = q;
                 }
                 for (int jj = 0; jj < 3; jj++)
                     point1[ii, jj] = pt[jj];
         }
         // Runs after the first pass so that every missed sample can be placed using the final
         // max.
         for (int ii = 0; ii < toIntNum; ii++)
         {
             double [] q =  pl.GetPoint(toInt[ii]);
             if (isCylinder && Stock != null)
             {
                 double[] n = new double[3] { q[0] - PointOnAxis[0], q[1] - PointOnAxis[1], q[2] - PointOnAxis[2] };
                 norm = n;
                 MELNOTORMath.Vec3Unitize(norm, norm);
             }
             else
                 norm = Axis;
             
             // The missed sample is pushed along norm by max minus AngledDistance, the apex shift,
             // which lines misses up with the deepest hit. Radial directions are used only for a
             // cone with a stock; otherwise Axis is used.
             MELNOTORMath.Vec3SubScaled(q, -(max-AngledDistance), norm, B);
                 double[] prov;
                 // With a stock, the pushed point is clamped to RotBox in world space, the same
                 // way as the inner rim, and then mapped back.
                 if (Stock != null)
                 {
                     prov = MELNOTORMath.TransformPoint(B, Mat);
                     for (int jj = 0; jj < 3; jj++)
                     {
                         if (axisZ[2][jj] == 1)
                             B[jj] = prov[jj];
                         else
                         {
                             if (prov[jj] > stockAxis[3 + jj])
                               B[jj] =  stockAxis[3 + jj];
                             else
                             if (prov[jj] < stockAxis[jj]) 
                                 B[jj] =  stockAxis[jj];
                             else
                              B[jj]  = prov[jj];
                         }
                     }
                     prov = MELNOTORMath.TransformPoint(B, invM);
                 }
                 else
                     prov = B;
                 for (int jj = 0; jj < 3; jj++)
                     point1[toInt[ii], jj] = prov[jj];
                  
         }
         // The outer rim becomes a degree-2 NURBS through point1, with parameter range 0 to 1, in
         // the second loop.
         double [] kno=NurbsCurve.GeneraKnot(2,pl.num_p);
        fac.Loops[1].EL.Add(new EdgeBly(new NurbsCurve(0,0,kno,2,pl.num_p,point1),new double[] {0,1} ));
        // With a stock, the face becomes a NURBS surface whose control grid stacks the inner
        // curve's control points and then the outer curve's. This gives 2·num_p rows, with degree
        // 2 along the rim.
        if (Stock != null)
        {
            double[,] control = new double[pl.num_p * 2, 4];
            int ind = 0;
            // This cast holds only here, because with a stock the first loop's circle was replaced
            // by a NurbsCurve.
            NurbsCurve N = (NurbsCurve)fac.Loops[0].EL[0].CBly;
            for (int ii = 0; ii < pl.num_p; ii++)
            {
                control[ind, 3] = 1;
                for (int jj = 0; jj < 3; jj++)
                    control[ind, jj] = N.P[ii, jj];
                ind++;
            }

            N = (NurbsCurve)fac.Loops[1].EL[0].CBly;
            for (int ii = 0; ii < pl.num_p; ii++)
            {
                control[ind, 3] = 1;
                for (int jj = 0; jj < 3; jj++)
                    control[ind, jj] = N.P[ii, jj];
                ind++;
            }
            double[] knotu = NurbsCurve.GeneraKnot(2, 2);
            double[] knotv = NurbsCurve.GeneraKnot(2, pl.num_p);

            fac.surfData = new NurbsSurf(1, 0, knotv, 2, pl.num_p, knotu, 2, 2, control, false);
            // The loops are removed, and the NURBS surface is tessellated without them.
            fac.Loops.Clear();
        }
         fac.TassellateFace(cil,vert,point,correcellino,index,false);
         // B is reused as the cap normal. It is Axis when the last evaluated v was negative and
         // -Axis otherwise; v is 0 if no hit was evaluated.
         if (minv < 0)
             MELNOTORMath.Vec3Copy(Axis, B);
         else
             MELNOTORMath.Vec3Negate(Axis, B);
         if (Stock != null)
         {
             // With a stock, a flat cap through the origin, bounded by the clamped inner curve, is
             // tessellated into the same buffers with the model's colour.
             EdgeBly[] ed = new EdgeBly[] { new EdgeBly(Circle, new double[] { 0, 1 }) };

             FacciaPiana(ed, P, B, null, cil.Colors[0]).TassellateFace(cil, vert, point, correcellino, index, false);
         }
         cil.stringhe = new List<string>();
         // The counter's current value is stored as the model's only string, and the counter is
         // then incremented for the next call.
         cil.stringhe.Add(III+++""); 
         cil.CalcolaBoxes();
             // Restores the selection flags saved before the ray tracing.
             R_.selectEdge = selections[0]; R_.selectFace = selections[1];
             return(cil);
}
    
}


}
