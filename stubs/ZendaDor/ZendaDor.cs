// Stand-in for the ZendaDor ActiveX control (Interop.ZendaDor): the ActiveX control is outside code that can't be
// had. It gives the interop types the wrapper (AxZendaDor) and the event provider (ZendaDor) use, and a plain managed control
// object, CynoriaGammaBLYXClass, that keeps its settings, spheres and selected parts in memory and raises
// onWMEventi through its connection point. It has no database, screens or dialogs of the real control.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace ZendaDor
{
    public interface ICynoriaGammaBLYX
    {
        object ActiveInterface { get; set; }
        bool Active { get; set; }
        int FormHeight { get; set; }
        int FormWidth { get; set; }
        int CanClose { get; set; }
        int VBHandleParent { get; set; }
        object CynoriaGammaRoutines { get; set; }
        void CambiaLabel(string caption, int param2);
        void WMInit(string aInifile, int aAttivaDebug, string aFileDebug, string aCfgPAth, string aCommessa);
        void WMFreeAll();
        int WMLogin();
        void WMClose();
        int WMListaFamigliaCommessa();
        void WMCambiaCommessa(string aCommessa);
        int WMCaricaDati();
        string WMListaSfere(int aIdRiga);
        int WMAggiungiSfera(int aIdRiga, int aIdSfera, string aSfera, string aParticolari);
        int WMCancellaSfera(int aIdRiga, int aIdSfera);
        int WMAggiungiSferaSimple(int aIdRiga, int aIdSfera, string aSfera, string aParticolari);
        int WMSelezione();
        int WMSelezioneSemplice();
        int WMOperazioni();
        string WMListaParticolari();
        void WMChiudiTabelle();
        void WMParticolariSelezionati(string aParticolari);
    }

    /// <summary>The control's event interface; its IID is the one ZendaDor's provider asks the connection point for.</summary>
    [Guid("498af8c3-86e9-4586-b862-e9b74bcc8df7")]
    public interface ICynoriaGammaBLYXEvents
    {
        void onWMEventi(string aEvento, string aPar);
    }

    public delegate void ICynoriaGammaBLYXEvents_onWMEventiEventHandler(string aEvento, string aPar);

    [ComEventInterface(typeof(ICynoriaGammaBLYXEvents), typeof(ICynoriaGammaBLYXEvents_EventProvider))]
    public interface ICynoriaGammaBLYXEvents_Event
    {
        event ICynoriaGammaBLYXEvents_onWMEventiEventHandler onWMEventi;
    }

    /// <summary>One sink per handler: the connection point calls it, it calls the handler.</summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class ICynoriaGammaBLYXEvents_SinkHelper : ICynoriaGammaBLYXEvents
    {
        public ICynoriaGammaBLYXEvents_onWMEventiEventHandler m_onWMEventiDelegate;
        public int m_dwCookie;

        public void onWMEventi(string aEvento, string aPar)
        {
            if (m_onWMEventiDelegate != null)
                m_onWMEventiDelegate(aEvento, aPar);
        }
    }

    /// <summary>
    /// The control object. Each call that changes its data raises onWMEventi with the method's name and its
    /// main argument; onWMEventi handlers added to the object itself go through ZendaDor's event provider, as the
    /// runtime does for the COM object.
    /// </summary>
    public class CynoriaGammaBLYXClass : ICynoriaGammaBLYX, ICynoriaGammaBLYXEvents_Event, ComTypes.IConnectionPointContainer
    {
        private readonly ConnectionPoint connectionPoint;
        private ICynoriaGammaBLYXEvents_EventProvider eventProvider;
        private readonly SortedDictionary<int, SortedDictionary<int, string>> sfere = new SortedDictionary<int, SortedDictionary<int, string>>();
        private readonly Dictionary<int, string> etichette = new Dictionary<int, string>();
        private string iniFile, fileDebug, cfgPath, commessa, particolari = "";
        private bool debug;

        public CynoriaGammaBLYXClass()
        {
            connectionPoint = new ConnectionPoint(this);
        }

        public object ActiveInterface { get; set; }
        public bool Active { get; set; }
        public int FormHeight { get; set; }
        public int FormWidth { get; set; }
        public int CanClose { get; set; }
        public int VBHandleParent { get; set; }
        public object CynoriaGammaRoutines { get; set; }

        public event ICynoriaGammaBLYXEvents_onWMEventiEventHandler onWMEventi
        {
            add
            {
                lock (this)
                {
                    if (eventProvider == null)
                        eventProvider = new ICynoriaGammaBLYXEvents_EventProvider(this);
                }
                eventProvider.onWMEventi += value;
            }
            remove
            {
                if (eventProvider != null)
                    eventProvider.onWMEventi -= value;
            }
        }

        public void CambiaLabel(string caption, int param2)
        {
            etichette[param2] = caption;
        }

        public void WMInit(string aInifile, int aAttivaDebug, string aFileDebug, string aCfgPAth, string aCommessa)
        {
            iniFile = aInifile;
            debug = aAttivaDebug != 0;
            fileDebug = aFileDebug;
            cfgPath = aCfgPAth;
            commessa = aCommessa;
            Log("WMInit " + aInifile + " " + aCommessa);
        }

        /// <summary>1 once WMInit has named a settings file that exists, else 0.</summary>
        public int WMLogin()
        {
            return iniFile != null && System.IO.File.Exists(iniFile) ? 1 : 0;
        }

        public void WMFreeAll()
        {
            sfere.Clear();
            particolari = "";
            commessa = null;
        }

        public void WMClose()
        {
            Active = false;
            Raise("WMClose", commessa);
        }

        /// <summary>The number of rows of the current job order that hold spheres.</summary>
        public int WMListaFamigliaCommessa()
        {
            return sfere.Count;
        }

        public void WMCambiaCommessa(string aCommessa)
        {
            commessa = aCommessa;
            sfere.Clear();
            Raise("WMCambiaCommessa", aCommessa);
        }

        /// <summary>The number of spheres held in all rows.</summary>
        public int WMCaricaDati()
        {
            int n = 0;
            foreach (SortedDictionary<int, string> riga in sfere.Values)
                n += riga.Count;
            return n;
        }

        /// <summary>The row's spheres as "id;sphere" lines.</summary>
        public string WMListaSfere(int aIdRiga)
        {
            List<string> righe = new List<string>();
            SortedDictionary<int, string> riga;
            if (sfere.TryGetValue(aIdRiga, out riga))
                foreach (KeyValuePair<int, string> s in riga)
                    righe.Add(s.Key + ";" + s.Value);
            return string.Join("\r\n", righe);
        }

        /// <summary>Adds the sphere to the row and selects its parts; returns the row's sphere count.</summary>
        public int WMAggiungiSfera(int aIdRiga, int aIdSfera, string aSfera, string aParticolari)
        {
            WMAggiungiSferaSimple(aIdRiga, aIdSfera, aSfera, aParticolari);
            particolari = aParticolari;
            return sfere[aIdRiga].Count;
        }

        /// <summary>Adds the sphere to the row only; returns the row's sphere count.</summary>
        public int WMAggiungiSferaSimple(int aIdRiga, int aIdSfera, string aSfera, string aParticolari)
        {
            if (!sfere.ContainsKey(aIdRiga))
                sfere[aIdRiga] = new SortedDictionary<int, string>();
            sfere[aIdRiga][aIdSfera] = aSfera;
            Raise("WMAggiungiSfera", aIdRiga + ";" + aIdSfera + ";" + aSfera);
            return sfere[aIdRiga].Count;
        }

        /// <summary>1 when the sphere was there and is removed, else 0.</summary>
        public int WMCancellaSfera(int aIdRiga, int aIdSfera)
        {
            SortedDictionary<int, string> riga;
            if (!sfere.TryGetValue(aIdRiga, out riga) || !riga.Remove(aIdSfera))
                return 0;
            if (riga.Count == 0)
                sfere.Remove(aIdRiga);
            Raise("WMCancellaSfera", aIdRiga + ";" + aIdSfera);
            return 1;
        }

        /// <summary>The real control lets the user pick parts on a screen; this one has none and returns how many
        /// parts are selected.</summary>
        public int WMSelezione()
        {
            return particolari.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }

        public int WMSelezioneSemplice()
        {
            return WMSelezione();
        }

        public int WMOperazioni()
        {
            return WMSelezione();
        }

        public string WMListaParticolari()
        {
            return particolari;
        }

        public void WMChiudiTabelle()
        {
            sfere.Clear();
        }

        public void WMParticolariSelezionati(string aParticolari)
        {
            particolari = aParticolari ?? "";
            Raise("WMParticolariSelezionati", particolari);
        }

        private void Raise(string aEvento, string aPar)
        {
            Log(aEvento + " " + aPar);
            foreach (ICynoriaGammaBLYXEvents sink in connectionPoint.Sinks())
                sink.onWMEventi(aEvento, aPar);
        }

        private void Log(string riga)
        {
            if (debug && !string.IsNullOrEmpty(fileDebug))
                System.IO.File.AppendAllText(fileDebug, riga + Environment.NewLine);
        }

        public void EnumConnectionPoints(out ComTypes.IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException("The stand-in has one connection point: use FindConnectionPoint.");
        }

        public void FindConnectionPoint(ref Guid riid, out ComTypes.IConnectionPoint ppCP)
        {
            if (riid != typeof(ICynoriaGammaBLYXEvents).GUID)
                throw new COMException("No such connection point.", unchecked((int)0x80040200)); // CONNECT_E_NOCONNECTION
            ppCP = connectionPoint;
        }

        /// <summary>The control's only connection point, for ICynoriaGammaBLYXEvents; cookies count up from 1.</summary>
        private sealed class ConnectionPoint : ComTypes.IConnectionPoint
        {
            private readonly CynoriaGammaBLYXClass owner;
            private readonly SortedDictionary<int, ICynoriaGammaBLYXEvents> sinks = new SortedDictionary<int, ICynoriaGammaBLYXEvents>();
            private int nextCookie = 1;

            public ConnectionPoint(CynoriaGammaBLYXClass owner)
            {
                this.owner = owner;
            }

            public List<ICynoriaGammaBLYXEvents> Sinks()
            {
                lock (sinks)
                    return new List<ICynoriaGammaBLYXEvents>(sinks.Values);
            }

            public void GetConnectionInterface(out Guid pIID)
            {
                pIID = typeof(ICynoriaGammaBLYXEvents).GUID;
            }

            public void GetConnectionPointContainer(out ComTypes.IConnectionPointContainer ppCPC)
            {
                ppCPC = owner;
            }

            public void Advise(object pUnkSink, out int pdwCookie)
            {
                ICynoriaGammaBLYXEvents sink = pUnkSink as ICynoriaGammaBLYXEvents;
                if (sink == null)
                    throw new COMException("The sink does not implement ICynoriaGammaBLYXEvents.", unchecked((int)0x80040202)); // CONNECT_E_CANNOTCONNECT
                lock (sinks)
                {
                    pdwCookie = nextCookie++;
                    sinks.Add(pdwCookie, sink);
                }
            }

            public void Unadvise(int dwCookie)
            {
                lock (sinks)
                    if (!sinks.Remove(dwCookie))
                        throw new COMException("No connection with this cookie.", unchecked((int)0x80040200)); // CONNECT_E_NOCONNECTION
            }

            public void EnumConnections(out ComTypes.IEnumConnections ppEnum)
            {
                List<ComTypes.CONNECTDATA> dati = new List<ComTypes.CONNECTDATA>();
                lock (sinks)
                    foreach (KeyValuePair<int, ICynoriaGammaBLYXEvents> s in sinks)
                        dati.Add(new ComTypes.CONNECTDATA { dwCookie = s.Key, pUnk = s.Value });
                ppEnum = new Connections(dati, 0);
            }
        }

        private sealed class Connections : ComTypes.IEnumConnections
        {
            private readonly List<ComTypes.CONNECTDATA> dati;
            private int pos;

            public Connections(List<ComTypes.CONNECTDATA> dati, int pos)
            {
                this.dati = dati;
                this.pos = pos;
            }

            public int Next(int celt, ComTypes.CONNECTDATA[] rgelt, IntPtr pceltFetched)
            {
                int n = 0;
                while (n < celt && pos < dati.Count)
                    rgelt[n++] = dati[pos++];
                if (pceltFetched != IntPtr.Zero)
                    Marshal.WriteInt32(pceltFetched, n);
                return n == celt ? 0 : 1; // S_OK : S_FALSE
            }

            public int Skip(int celt)
            {
                int prima = pos;
                pos = Math.Min(pos + celt, dati.Count);
                return pos - prima == celt ? 0 : 1;
            }

            public void Reset()
            {
                pos = 0;
            }

            public void Clone(out ComTypes.IEnumConnections ppenum)
            {
                ppenum = new Connections(dati, pos);
            }
        }
    }
}
