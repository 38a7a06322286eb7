// A caller of the AxZendaDor wrapper, with the stand-in ZendaDor control. On Windows, AxHost creates the control
// (CoCreateInstance) when the wrapper's handle is made, then calls AttachInterfaces and CreateSink. Mono has no COM:
// AxHost.CreateHandle throws NotSupportedException and ConnectionPointCookie is not implemented, so the first lines
// do those two steps by hand.
using System;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using AxZendaDor;
using ZendaDor;

static class Program
{
    static void Main()
    {
        AxCynoriaGammaBLYX ax = new AxCynoriaGammaBLYX();
        CynoriaGammaBLYXClass control = new CynoriaGammaBLYXClass();
        // AxHost keeps the created control in its field "instance"; AttachInterfaces reads it through GetOcx.
        typeof(AxHost).GetField("instance", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ax, control);
        typeof(AxCynoriaGammaBLYX).GetMethod("AttachInterfaces", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ax, null);
        // CreateSink's ConnectionPointCookie: advise the wrapper's multicaster on the control's connection point.
        Guid iid = typeof(ICynoriaGammaBLYXEvents).GUID;
        IConnectionPoint cp;
        ((IConnectionPointContainer)control).FindConnectionPoint(ref iid, out cp);
        int cookie;
        cp.Advise(new AxCynoriaGammaBLYXEventMulticaster(ax), out cookie);

        ax.onWMEventi += (sender, e) => Console.WriteLine("onWMEventi: " + e.aEvento + " [" + e.aPar + "]");
        ax.WMInit("zendador.ini", 0, "", ".", "C001");
        ax.FormWidth = 800;
        Console.WriteLine("FormWidth " + ax.FormWidth + ", login " + ax.WMLogin());
        ax.WMAggiungiSfera(1, 10, "S10", "P1;P2");
        ax.WMAggiungiSferaSimple(1, 11, "S11", "");
        Console.WriteLine("spheres of row 1:\n" + ax.WMListaSfere(1));
        Console.WriteLine("deleted " + ax.WMCancellaSfera(1, 10) + ", left " + ax.WMCaricaDati() + ", parts " + ax.WMListaParticolari());
        ax.WMCambiaCommessa("C002");
        cp.Unadvise(cookie);
    }
}
