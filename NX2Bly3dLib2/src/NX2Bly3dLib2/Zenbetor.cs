using NXOpen.Drawings;
using MileLin;

namespace NX2Bly3dLib2
{
  /// <summary>
  /// The hooks EseguiPreExecution installs on test machines (RenderC.testMELNOTOR). They log
  /// what the export reads and name each table after its sheet, as the export does without hooks.
  /// </summary>
  public static class Zenbetor
  {
    public static void PostPartRead(ParteBlyNX P)
    {
      Macro.g_f_f("PostPartRead: " + P.partName + "  attributes=" + (P.stringhe == null ? 0 : P.stringhe.Count));
    }

    public static void PreGenBlyF(AssemblyBly Assy)
    {
      Macro.g_f_f("PreGenBly: part lists=" + (Assy.PLL == null ? 0 : Assy.PLL.Count));
    }

    public static string TableNameDelegate(DrawingSheet D)
    {
      Macro.g_f_f("Table: " + D.Name);
      return D.Name;
    }
  }
}
