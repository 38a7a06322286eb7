using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using AxZendaDor;
using ZendaDor;
using Xunit;

namespace Tests
{
    public class AxZendaDorTests
    {
        /// <summary>The cookies of the sinks advised on the control's connection point, in order.</summary>
        private static List<int> Cookies(CynoriaGammaBLYXClass control)
        {
            Guid iid = typeof(ICynoriaGammaBLYXEvents).GUID;
            IConnectionPoint cp;
            ((IConnectionPointContainer)control).FindConnectionPoint(ref iid, out cp);
            IEnumConnections connessioni;
            cp.EnumConnections(out connessioni);
            List<int> cookies = new List<int>();
            CONNECTDATA[] uno = new CONNECTDATA[1];
            while (connessioni.Next(1, uno, IntPtr.Zero) == 0)
                cookies.Add(uno[0].dwCookie);
            return cookies;
        }

        [Fact]
        public void EventProvider_AdvisesOneSinkPerHandler_AndUnadvisesTheFirstMatchingCookie()
        {
            CynoriaGammaBLYXClass control = new CynoriaGammaBLYXClass();
            List<string> ricevuti = new List<string>();
            ZendaDor.ICynoriaGammaBLYXEvents_onWMEventiEventHandler a = (evento, par) => ricevuti.Add("a " + evento + " " + par);
            ZendaDor.ICynoriaGammaBLYXEvents_onWMEventiEventHandler b = (evento, par) => ricevuti.Add("b " + evento + " " + par);

            // Handlers added to the control go through ZendaDor's provider (ComEventInterface), one sink and cookie each.
            control.onWMEventi += a;
            control.onWMEventi += b;
            control.onWMEventi += a;
            Assert.Equal(new[] { 1, 2, 3 }, Cookies(control));
            control.WMCambiaCommessa("C1");
            Assert.Equal(new[] { "a WMCambiaCommessa C1", "b WMCambiaCommessa C1", "a WMCambiaCommessa C1" }, ricevuti);

            // Removing gives back the cookie of the first sink holding that handler; an unknown handler changes nothing.
            control.onWMEventi -= a;
            control.onWMEventi -= (evento, par) => { };
            Assert.Equal(new[] { 2, 3 }, Cookies(control));
            control.onWMEventi -= b;
            ricevuti.Clear();
            control.WMCambiaCommessa("C2");
            Assert.Equal(new[] { "a WMCambiaCommessa C2" }, ricevuti);

            // The last remove gives back its cookie, then releases the connection point with Marshal.ReleaseComObject,
            // which takes only a real COM object, not the managed stand-in.
            Assert.Throws<ArgumentException>(() => { control.onWMEventi -= a; });
            Assert.Empty(Cookies(control));
        }

        [Fact]
        public void Wrapper_ForwardsToTheControl_AndRaisesOnWMEventiWithItselfAsSender()
        {
            AxCynoriaGammaBLYX ax = new AxCynoriaGammaBLYX();
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => ax.WMListaSfere(1));

            // What AxHost (CoCreateInstance, AttachInterfaces) and CreateSink do on Windows; Mono has no COM.
            CynoriaGammaBLYXClass control = new CynoriaGammaBLYXClass();
            typeof(AxHost).GetField("instance", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ax, control);
            typeof(AxCynoriaGammaBLYX).GetMethod("AttachInterfaces", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ax, null);
            Guid iid = typeof(ICynoriaGammaBLYXEvents).GUID;
            IConnectionPoint cp;
            ((IConnectionPointContainer)control).FindConnectionPoint(ref iid, out cp);
            int cookie;
            cp.Advise(new AxCynoriaGammaBLYXEventMulticaster(ax), out cookie);
            List<string> ricevuti = new List<string>();
            ax.onWMEventi += (sender, e) => ricevuti.Add((sender == ax) + " " + e.aEvento + " " + e.aPar);

            Assert.Equal(1, ax.WMAggiungiSfera(7, 1, "S1", "P1;P2"));
            Assert.Equal(2, ax.WMAggiungiSferaSimple(7, 2, "S2", "P3"));
            Assert.Equal("1;S1\r\n2;S2", ax.WMListaSfere(7));
            Assert.Equal("P1;P2", ax.WMListaParticolari());
            Assert.Equal(new[] { "True WMAggiungiSfera 7;1;S1", "True WMAggiungiSfera 7;2;S2" }, ricevuti);
            cp.Unadvise(cookie);
        }
    }
}
