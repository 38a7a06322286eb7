/*
 * Declares P/Invoke bindings into libufun.dll for reading a body's boundary representation, plus
 * structs that mirror the native topology and geometry records. A caller initializes the library
 * and asks for a body's topology tree, which it walks through the children of each
 * UF_BREP_topology_t. For a node it asks the geometry into a UF_BREP_geometry_t and reads the
 * union member that matches the type field. Memory returned natively is not managed by .NET:
 * geometry data goes back through UF_BREP_free_geometry_data, and the tree goes back through
 * UF_BREP_release_topology before UF_terminate.
 */
using NXOpen;
using System;
using System.Runtime.InteropServices;

namespace LibufunWrapper
{
    public class Brep
    {
        /// <summary>
        /// Option codes for the options array of UF_BREP_options_t. Its opt_data array carries the
        /// accompanying numeric values.
        /// </summary>
        public const int UF_BREP_SIMPLIFY_DIST_OPTION = 0;
        public const int UF_BREP_SIMPLIFY_MULT_OPTION = 1;
        public const int UF_BREP_FINSP_OPTION = 2;
        public const int UF_BREP_EDGE3D_OPTION = 3;
        public const int UF_BREP_ASATTACHED_OPTION = 4;
        public const int UF_BREP_FLATTEN_OPTION = 5;
        public const int UF_BREP_FLATTEN_PERIPH_OPTION = 6;
        public const int UF_BREP_SPLIT_OPTION = 7;
        public const int UF_BREP_PROJECTION_DIST_OPTION = 8;
        public const int UF_BREP_PROJECTION_MULT_OPTION = 9;
        public const int UF_BREP_BSURF_DIST_OPTION = 10;
        public const int UF_BREP_BSURF_MULT_OPTION = 11;
        public const int UF_BREP_CURVE_DIST_OPTION = 12;
        public const int UF_BREP_CURVE_MULT_OPTION = 13;

        /// <summary>
        /// Must be called before the other imports. The int-returning calls here give an NX status
        /// code, where zero means success.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_initialize")]
        public static extern int UF_initialize();

        [DllImport("libufun.dll", EntryPoint = "UF_terminate")]
        public static extern int UF_terminate();

        /// <summary>
        /// Frees memory that libufun allocated and handed back through a pointer.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_free")]
        public static extern int UF_free(IntPtr a);

        /// <summary>
        /// Tags cross this boundary as uint, as in matrix_tag, tag and ug_tag below.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_PART_ask_display_part")]
        public static extern uint UF_PART_ask_display_part();

        /// <summary>
        /// Writes through body_topos a pointer to a natively allocated tree rooted at the body. The
        /// caller dereferences it to walk the nodes and later passes the same root to
        /// UF_BREP_release_topology.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_BREP_ask_topology")]
        public unsafe static extern int UF_BREP_ask_topology(
            UInt32 body,
            IntPtr nnn,
            UF_BREP_topology_t** body_topos,
            out Int32 num_states,
            IntPtr nnn2);

        /// <summary>
        /// Takes the root record by ref, so the native side receives its address and frees the
        /// whole tree; child pointers read from it are invalid afterwards.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_BREP_release_topology")]
        public static extern int UF_BREP_release_topology(
            ref UF_BREP_topology_t topology,
            IntPtr nnn2);

        /// <summary>
        /// Releases the arrays that a filled geometry record points to, such as knots and poles.
        /// The struct itself stays with the caller.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_BREP_free_geometry_data")]
        public static extern int UF_BREP_free_geometry_data(
            ref UF_BREP_geometry_t topology,
            IntPtr nnn2);

        /// <summary>
        /// Fills geometry and geom_sense for one topology node. The options pointer may carry
        /// option codes, and num_states is updated in place.
        /// </summary>
        [DllImport("libufun.dll", EntryPoint = "UF_BREP_ask_geometry")]
        public unsafe static extern int UF_BREP_ask_geometry(
              ref UF_BREP_topology_t topology,
              UF_BREP_options_t* options,
              IntPtr mapping,
              ref UF_BREP_geometry_t geometry,
              ref UF_BREP_orientation_t geom_sense,
              ref Int32 num_states,
              IntPtr states);

        /// <summary>
        /// Fixed buffers keep the three coordinates inline, so the struct matches the native layout
        /// byte for byte and needs unsafe code to index.
        /// </summary>
        public struct UF_BREP_arc_t
        {
            public uint matrix_tag;
            public double start_angle;
            public double end_angle;
            public unsafe fixed double arc_center[3];
            public double radius;
        }

        /// <summary>
        /// Knot counts follow B-spline rules: knots_u holds num_poles_u + order_u values, e.g. 5
        /// poles of order 4 need 9 knots.
        /// </summary>
        public struct UF_BREP_bsurface_t
        {
            public Int32 num_poles_u;
            public Int32 num_poles_v;
            public Int32 order_u;
            public Int32 order_v;
            public bool is_rational;
            public unsafe double* knots_u;
            public unsafe double* knots_v;
            public unsafe double* polesx;
        }

        /// <summary>
        /// Points to a native array of num_curves geometry records, each with its own type field.
        /// </summary>
        public struct UF_BREP_composite_t
        {
            public Int32 num_curves;
            public unsafe UF_BREP_geometry_t* curves;
        }

        public struct UF_BREP_cone_t
        {
            public unsafe fixed double pt_at_apex[3];
            public unsafe fixed double axis[3];
            public unsafe fixed double u0_ref_direc[3];
            public double half_apex_angle;
        }

        public struct UF_BREP_conic_t
        {
            public uint matrix_tag;
            public Int32 conic_type;
            public double rotation_angle;
            public double start_param;
            public double end_param;
            public unsafe fixed double center[3];
            public double k1;
            public double k2;
        }

        public struct UF_BREP_cylinder_t
        {
            public unsafe fixed double pt_on_axis[3];
            public unsafe fixed double axis[3];
            public unsafe fixed double u0_ref_direc[3];
            public double radius;
        }

        /// <summary>
        /// The generator is another geometry record, so reading an extrusion means following this
        /// pointer and switching on its type.
        /// </summary>
        public struct UF_BREP_extrude_t
        {
            public unsafe fixed double direction[3];
            public unsafe UF_BREP_geometry_t* generator;
        }

        /// <summary>
        /// A native union: every member starts at offset 0, so only the member that matches the
        /// enclosing type field holds meaningful data. The struct size is that of the largest
        /// member.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct UF_BREP_geom_t
        {
            [FieldOffset(0)]
            public double pointx;
            [FieldOffset(0)]
            public double pointy;
            [FieldOffset(0)]
            public double pointz;
            [FieldOffset(0)]
            public UF_BREP_line_t line;
            [FieldOffset(0)]
            public UF_BREP_arc_t arc;
            [FieldOffset(0)]
            public UF_BREP_conic_t conic;
            [FieldOffset(0)]
            public UF_BREP_spline_t spline;
            [FieldOffset(0)]
            public UF_BREP_composite_t composite;
            [FieldOffset(0)]
            public UF_BREP_plane_t plane;
            [FieldOffset(0)]
            public UF_BREP_cylinder_t cylinder;
            [FieldOffset(0)]
            public UF_BREP_cone_t cone;
            [FieldOffset(0)]
            public UF_BREP_sphere_t sphere;
            [FieldOffset(0)]
            public UF_BREP_torus_t torus;
            [FieldOffset(0)]
            public UF_BREP_bsurface_t bsurface;
            [FieldOffset(0)]
            public UF_BREP_revolve_t revolve;
            [FieldOffset(0)]
            public UF_BREP_extrude_t extrude;
            [FieldOffset(0)]
            public UF_BREP_offset_t offset;
            [FieldOffset(0)]
            public UF_FORGEO_forsurf_t foreign;
            [FieldOffset(0)]
            public UF_BREP_uvbox_t uvbox;
            [FieldOffset(0)]
            public UF_BREP_tagged_object_t tagged;
        }

        /// <summary>
        /// Values are grouped by hundreds: 1xx are curves, 2xx surfaces and 3xx special records.
        /// Each round value marks its whole group, e.g. 203 falls in the 200 surface block.
        /// </summary>
        public enum UF_BREP_geom_type_t : int
        {
            UF_BREP_GEOM_ALL = 0,
            UF_BREP_POINT_GEOM = 1,
            UF_BREP_CURVE_ALL = 100,
            UF_BREP_LINE_GEOM = 101,
            UF_BREP_SPLINE_GEOM = 102,
            UF_BREP_ARC_GEOM = 103,
            UF_BREP_ELLIPSE_GEOM = 104,
            UF_BREP_HYPERBOLA_GEOM = 105,
            UF_BREP_PARABOLA_GEOM = 106,
            UF_BREP_INTERSECTION_GEOM = 107,
            UF_BREP_COMPOSITE_GEOM = 108,
            UF_BREP_SURFACE_ALL = 200,
            UF_BREP_CYLINDER_GEOM = 201,
            UF_BREP_CONE_GEOM = 202,
            UF_BREP_SPHERE_GEOM = 203,
            UF_BREP_TORUS_GEOM = 204,
            UF_BREP_REVOLVE_GEOM = 205,
            UF_BREP_EXTRUDE_GEOM = 206,
            UF_BREP_BSURFACE_GEOM = 207,
            UF_BREP_OFFSET_GEOM = 208,
            UF_BREP_PLANE_GEOM = 209,
            UF_BREP_BLEND_GEOM = 210,
            UF_BREP_FORSURF_GEOM = 211,
            UF_BREP_SPECIAL_BASE = 300,
            UF_BREP_UVBOX_GEOM = 301,
            UF_BREP_TAG_GEOM = 302
        }

        /// <summary>
        /// The type is a 4-byte int at offset 0, and geom starts at 8. The 4-byte gap keeps the
        /// union's doubles 8-byte aligned as in the native struct.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct UF_BREP_geometry_t
        {
            [FieldOffset(0)]
            public UF_BREP_geom_type_t type;
            [FieldOffset(8)]
            public UF_BREP_geom_t geom;
        }

        public struct UF_BREP_line_t
        {
            public unsafe fixed double start_point[3];
            public unsafe fixed double end_point[3];
        }

        /// <summary>
        /// basea points to the surface being offset, and distance is applied to it.
        /// </summary>
        public struct UF_BREP_offset_t
        {
            public unsafe UF_BREP_geometry_t* basea;
            public double distance;
        }

        /// <summary>
        /// count gives the number of entries in the options and opt_data arrays.
        /// </summary>
        public struct UF_BREP_options_t
        {
            public Int32 count;
            public unsafe int* options;
            public unsafe double* opt_data;
        }

        /// <summary>
        /// Reports how the geometry's natural direction relates to the topology node: -1 means
        /// reversed.
        /// </summary>
        public enum UF_BREP_orientation_t : int
        {
            UF_BREP_ORIENTATION_REVERSE = -1,
            UF_BREP_ORIENTATION_NONE = 0,
            UF_BREP_ORIENTATION_FORWARD = 1
        }

        /// <summary>
        /// Pairs a child node pointer with an orientation integer, so the same child can be used
        /// with different senses.
        /// </summary>
        public struct UF_BREP_oriented_child_t
        {
            public unsafe UF_BREP_topology_t* child;
            public Int32 orientation;
        }

        public struct UF_BREP_plane_t
        {
            public unsafe fixed double pt_on_plane[3];
            public unsafe fixed double normal[3];
            public unsafe fixed double u0_ref_direc[3];
        }

        /// <summary>
        /// The generator curve is held by pointer, as in extrude.
        /// </summary>
        public struct UF_BREP_revolve_t
        {
            public unsafe fixed double pt_on_axis[3];
            public unsafe fixed double rot_axis[3];
            public unsafe UF_BREP_geometry_t* generator;
        }

        public struct UF_BREP_sphere_t
        {
            public unsafe fixed double center[3];
            public unsafe fixed double axis[3];
            public unsafe fixed double u0_ref_direc[3];
            public double radius;
        }

        /// <summary>
        /// knots holds num_poles + order values, e.g. 4 poles of order 4 need 8. start_param and
        /// end_param bound the used span.
        /// </summary>
        public struct UF_BREP_spline_t
        {
            public int num_poles;
            public int order;
            public bool is_rational;
            public unsafe double* knots;
            public unsafe double* poles;
            public double start_param;
            public double end_param;
        }

        /// <summary>
        /// One state record: item points to the topology node concerned and ug_tag to the NX
        /// object.
        /// </summary>
        public struct UF_BREP_state_s
        {
            public Int32 state_code;
            public Int32 flag;
            public unsafe fixed double value[3];
            public unsafe UF_BREP_topology_t* item;
            public uint ug_tag;
            public Int32 misc;
        }

        /// <summary>
        /// user_ptr and user_int overlap at offset 0, so writing one overwrites the other. The size
        /// is that of a pointer.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct UF_BREP_t
        {
            [FieldOffset(0)]
            public IntPtr user_ptr;
            [FieldOffset(0)]
            public int user_int;
        }

        public struct UF_BREP_tagged_object_t
        {
            public uint objecta;
        }

        public enum UF_BREP_topo_type_t : int
        {
            UF_BREP_NULL_TOPO = 0,
            UF_BREP_SOLID_TOPO = 1,
            UF_BREP_SHEET_TOPO = 2,
            UF_BREP_TRIMSURF_TOPO = 3,
            UF_BREP_SHELL_TOPO = 4,
            UF_BREP_FACE_TOPO = 5,
            UF_BREP_LOOP_TOPO = 6,
            UF_BREP_FIN_TOPO = 7,
            UF_BREP_EDGE_TOPO = 8,
            UF_BREP_VERTEX_TOPO = 9
        }

        /// <summary>
        /// children points to num_children entries, and each entry's child is another node. A
        /// recursive walk from the root therefore reaches every node of the tree.
        /// </summary>
        public struct UF_BREP_topology_t
        {
            public UF_BREP_topo_type_t type;
            public uint tag;
            public Int32 num_children;
            public unsafe UF_BREP_oriented_child_t* children;
            public UF_BREP_t u;
            public IntPtr extension;
        }

        /// <summary>
        /// axis and the private axis2 and axis3 together span three doubles, which keeps
        /// u0_ref_direc and the radii at their native offsets.
        /// </summary>
        public struct UF_BREP_torus_t
        {
            public unsafe fixed double center[3];
            public double axis;
            private double axis2;
            private double axis3;
            public unsafe fixed double u0_ref_direc[3];
            public double major_radius;
            public double minor_radius;
        }

        /// <summary>
        /// Parameter bounds of a surface in u and v.
        /// </summary>
        public struct UF_BREP_uvbox_t
        {
            public double umin;
            public double umax;
            public double vmin;
            public double vmax;
        }

        public struct UF_FORGEO_forsurf_t
        {
            public unsafe char* char_data;
            public Int32 nspace;
            public Int32 num_ints;
            public unsafe int* int_array;
            public Int32 num_doubles;
            public unsafe fixed double double_array[3];
            /// <summary>
            /// Sixteen doubles, the size of a 4×4 matrix.
            /// </summary>
            public unsafe fixed double transform[16];
        }
    }
}
