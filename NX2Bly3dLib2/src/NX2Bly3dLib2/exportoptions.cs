/*
 * Enumerates three export scopes: visible layers, everything, or selected objects.
 */
namespace NX2Bly3dLib2
{
    public enum ExportOptions
    {
        ExportVisibleLayers,
        ExportAll,
        ExportSelected
    }
}
