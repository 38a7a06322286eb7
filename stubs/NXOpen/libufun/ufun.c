/* Stand-in for NX's native libufun (the C "user function" library, which cannot be had here): the calls that
 * LibufunWrapper.Brep (001) P/Invokes. The NX stand-in (stubs/NXOpen, Brep.cs) is the host: when its session starts
 * it hands this library the functions that describe its bodies' topology and geometry and its displayed part.
 * The topology trees and geometry are laid out as the structs of LibufunWrapper.Brep; trees belong to this library
 * until UF_BREP_release_topology. Built by NXOpen.csproj (gcc), beside NXOpen.dll. */
#include <stdlib.h>
#include <string.h>

#define NOT_INITIALIZED 1   /* error: UF_initialize was not called */
#define NO_HOST 2           /* error: no NX session has given its bodies */
#define NO_OBJECT 3         /* error: the tag is no face, edge, vertex or body */

enum { POINT_GEOM = 1, LINE_GEOM = 101, ARC_GEOM = 103, CYLINDER_GEOM = 201, PLANE_GEOM = 209 };

typedef struct topology topology;
typedef struct { topology *child; int orientation; } oriented_child;
struct topology {
    int type;
    unsigned tag;
    int num_children;
    oriented_child *children;
    union { void *user_ptr; int user_int; } u;
    void *extension;
};

typedef struct {
    int type;
    union {
        double point[3];
        struct { double start_point[3], end_point[3]; } line;
        struct { unsigned matrix_tag; double start_angle, end_angle, arc_center[3], radius; } arc;
        struct { double pt_on_plane[3], normal[3], u0_ref_direc[3]; } plane;
        struct { double pt_on_axis[3], axis[3], u0_ref_direc[3], radius; } cylinder;
    } geom;
} geometry;

/* The host's answers. topology: the tree of the object as (type, tag, orientation, number of children) per node,
 * depth first, into items; returns the number of ints it needs (0: no such object). geometry: type, sense and the
 * values of the object's geometry (in the order of the geometry structs); returns the number of values (-1: none). */
typedef int (*topology_fn)(unsigned tag, int *items, int capacity);
typedef int (*geometry_fn)(unsigned tag, int *type, int *sense, double *values, int capacity);
typedef unsigned (*display_part_fn)(void);

static topology_fn host_topology;
static geometry_fn host_geometry;
static display_part_fn host_display_part;
static int initialized;

void ufstub_set_host(topology_fn t, geometry_fn g, display_part_fn d)
{
    host_topology = t;
    host_geometry = g;
    host_display_part = d;
}

int UF_initialize(void) { initialized++; return 0; }
int UF_terminate(void) { if (initialized > 0) initialized--; return 0; }
int UF_free(void *p) { free(p); return 0; }
unsigned UF_PART_ask_display_part(void) { return initialized && host_display_part ? host_display_part() : 0; }

static int ready(void) { return !initialized ? NOT_INITIALIZED : !host_topology ? NO_HOST : 0; }

/* Node *next of the flat list, with its children after it; children arrays are taken from *links. */
static topology *build(const int *items, int *next, topology *nodes, oriented_child **links)
{
    topology *t = &nodes[*next];
    const int *item = items + 4 * (*next)++;
    t->type = item[0];
    t->tag = (unsigned)item[1];
    t->num_children = item[3];
    t->children = t->num_children > 0 ? *links : NULL;
    *links += t->num_children;
    for (int i = 0; i < t->num_children; i++) {
        t->children[i].orientation = items[4 * *next + 2];
        t->children[i].child = build(items, next, nodes, links);
    }
    return t;
}

/* One block holds the nodes and their children arrays, so releasing the root frees the tree. */
int UF_BREP_ask_topology(unsigned entity, void *flags, topology **tree, int *num_states, void *states)
{
    int err = ready(), n, cap = 1024, next = 0;
    *tree = NULL;
    *num_states = 0;
    if (err)
        return err;
    int *items = malloc(cap * sizeof(int));
    while ((n = host_topology(entity, items, cap)) > cap) {
        cap = n;
        items = realloc(items, cap * sizeof(int));
    }
    if (n <= 0) {
        free(items);
        return NO_OBJECT;
    }
    int count = n / 4;
    topology *nodes = calloc(1, count * (sizeof(topology) + sizeof(oriented_child)));
    oriented_child *links = (oriented_child *)(nodes + count);
    build(items, &next, nodes, &links);
    free(items);
    *tree = nodes;
    return 0;
}

int UF_BREP_release_topology(topology *tree, void *states) { free(tree); return 0; }

int UF_BREP_ask_geometry(topology *node, void *options, void *mapping, geometry *g, int *sense, int *num_states, void *states)
{
    double v[16];
    int err = ready(), type = 0, n;
    *num_states = 0;
    if (err)
        return err;
    n = host_geometry(node->tag, &type, sense, v, 16);
    if (n < 0)
        return NO_OBJECT;
    memset(g, 0, sizeof(*g));
    g->type = type;
    switch (type) {
    case ARC_GEOM:
        g->geom.arc.matrix_tag = (unsigned)v[0];
        memcpy(&g->geom.arc.start_angle, v + 1, 6 * sizeof(double));
        break;
    case POINT_GEOM: case LINE_GEOM: case PLANE_GEOM: case CYLINDER_GEOM:
        memcpy(&g->geom, v, n * sizeof(double));
        break;
    }
    return 0;
}

/* The geometry kinds given here hold no allocated arrays. */
int UF_BREP_free_geometry_data(geometry *g, void *states) { return 0; }
