using System;
using System.Runtime.InteropServices;

namespace LibufunWrapper
{
  /// <summary>
  /// P/Invoke mirror of the routing call that finds the stock of a routing object (0 when none).
  /// </summary>
  public class Route
  {
    [DllImport("libufun.dll", EntryPoint = "UF_ROUTE_ask_object_stock")]
    public static extern int UF_ROUTE_ask_object_stock(uint objecta, out uint stock);
  }
}
