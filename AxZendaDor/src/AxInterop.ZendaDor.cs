/*
 * Wraps a COM ActiveX control for Windows Forms by deriving from AxHost: the host creates the
 * control from its class id, then AttachInterfaces casts the created object to ICynoriaGammaBLYX
 * and stores it in ocx. Every property and method forwards to ocx after checking that it is not
 * null, and throws InvalidActiveXStateException when the control was never created or the cast
 * failed. CreateSink connects an event multicaster to the control's ICynoriaGammaBLYXEvents
 * connection point and keeps the cookie so that DetachSink can release it. RaiseOnonWMEventi fires
 * onWMEventi with an argument object carrying two strings.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;
using System.Windows.Forms;
using ZendaDor;

namespace AxZendaDor
{
    /// <summary>
    /// Signature for onWMEventi handlers; sender is whatever object the caller of RaiseOnonWMEventi
    /// passes, not necessarily this host.
    /// </summary>
    public delegate void ICynoriaGammaBLYXEvents_onWMEventiEventHandler(object sender, ICynoriaGammaBLYXEvents_onWMEventiEvent e);

    /// <summary>
    /// Argument object for onWMEventi that holds the two strings given to its constructor in
    /// public, writable fields; it derives from no base class, not even EventArgs.
    /// </summary>
    public class ICynoriaGammaBLYXEvents_onWMEventiEvent
    {
        public string aEvento;

        public string aPar;

        public ICynoriaGammaBLYXEvents_onWMEventiEvent(string aEvento, string aPar)
        {
            this.aEvento = aEvento;
            this.aPar = aPar;
        }
    }

    /// <summary>
    /// DefaultEvent makes onWMEventi the handler a designer creates on double-click; the Clsid
    /// attribute and the base constructor argument name the same class id, which AxHost uses to
    /// create the COM object.
    /// </summary>
    [DefaultEvent("onWMEventi")]
    [AxHost.ClsidAttribute("{4013331d-1381-4f86-96b6-0bd7ea43188b}")]
    [DesignTimeVisible(true)]
    public class AxCynoriaGammaBLYX : AxHost
    {
        /// <summary>
        /// Typed interface of the hosted control; it stays null until AttachInterfaces succeeds,
        /// which is why every member below checks it first.
        /// </summary>
        private ICynoriaGammaBLYX ocx;

        /// <summary>
        /// Sink object passed to the connection point in CreateSink; it is built with a reference
        /// back to this host.
        /// </summary>
        private AxCynoriaGammaBLYXEventMulticaster eventMulticaster;

        /// <summary>
        /// Connection handle returned when the sink is attached; DetachSink calls Disconnect on it.
        /// </summary>
        private ConnectionPointCookie cookie;

        /// <summary>
        /// Null while nobody subscribes; RaiseOnonWMEventi checks for that before invoking it.
        /// </summary>
        public event ICynoriaGammaBLYXEvents_onWMEventiEventHandler onWMEventi;

        /// <summary>
        /// The class id is given without braces; AxHost takes this string as the CLSID to
        /// instantiate.
        /// </summary>
        public AxCynoriaGammaBLYX()
            : base("4013331d-1381-4f86-96b6-0bd7ea43188b")
        {
        }

        /// <summary>
        /// Hidden keeps the designer from writing this property into generated code, whose getter
        /// would throw while no control exists; DispId 228 ties it to the control's dispatch
        /// member.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(228)]
        public virtual object ActiveInterface
        {
            get
            {
                // Same guard as in every member: the kind argument tells the exception whether a
                // get, a set or a method call was attempted without a control.
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("ActiveInterface", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.ActiveInterface;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("ActiveInterface", ActiveXInvokeKind.PropertySet);
                }

                ocx.ActiveInterface = value;
            }
        }

        /// <summary>
        /// Reading or writing Active before the control exists throws instead of returning a
        /// default value.
        /// </summary>
        [DispId(229)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool Active
        {
            get
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("Active", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.Active;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("Active", ActiveXInvokeKind.PropertySet);
                }

                ocx.Active = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(230)]
        public virtual int FormHeight
        {
            get
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("FormHeight", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.FormHeight;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("FormHeight", ActiveXInvokeKind.PropertySet);
                }

                ocx.FormHeight = value;
            }
        }

        [DispId(231)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FormWidth
        {
            get
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("FormWidth", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.FormWidth;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("FormWidth", ActiveXInvokeKind.PropertySet);
                }

                ocx.FormWidth = value;
            }
        }

        /// <summary>
        /// CanClose is an int on the COM interface, not a bool, so callers receive whatever number
        /// the control reports.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(201)]
        public virtual int CanClose
        {
            get
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("CanClose", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.CanClose;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("CanClose", ActiveXInvokeKind.PropertySet);
                }

                ocx.CanClose = value;
            }
        }

        /// <summary>
        /// The value passes through unchanged in both directions; no conversion is done here.
        /// </summary>
        [DispId(202)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int VBHandleParent
        {
            get
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("VBHandleParent", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.VBHandleParent;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("VBHandleParent", ActiveXInvokeKind.PropertySet);
                }

                ocx.VBHandleParent = value;
            }
        }

        /// <summary>
        /// Object-typed pass-through: the wrapper neither inspects nor wraps what the control
        /// returns or receives.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(203)]
        public virtual object CynoriaGammaRoutines
        {
            get
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("CynoriaGammaRoutines", ActiveXInvokeKind.PropertyGet);
                }

                return ocx.CynoriaGammaRoutines;
            }

            set
            {
                if (ocx == null)
                {
                    throw new InvalidActiveXStateException("CynoriaGammaRoutines", ActiveXInvokeKind.PropertySet);
                }

                ocx.CynoriaGammaRoutines = value;
            }
        }

        /// <summary>
        /// From here on, methods carry no DispId and call straight into the interface, forwarding
        /// arguments as given.
        /// </summary>
        public virtual void CambiaLabel(string caption, int param2)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("CambiaLabel", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.CambiaLabel(caption, param2);
        }

        /// <summary>
        /// All five arguments go to the control in the same order; aAttivaDebug is an int, not a
        /// bool.
        /// </summary>
        public virtual void WMInit(string aInifile, int aAttivaDebug, string aFileDebug, string aCfgPAth, string aCommessa)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMInit", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.WMInit(aInifile, aAttivaDebug, aFileDebug, aCfgPAth, aCommessa);
        }

        public virtual void WMFreeAll()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMFreeAll", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.WMFreeAll();
        }

        public virtual int WMLogin()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMLogin", ActiveXInvokeKind.MethodInvoke);
            }

            // The result comes from the control as is; this wrapper gives the number no meaning
            // and does not check it.
            int result = ocx.WMLogin();
            return result;
        }

        public virtual void WMClose()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMClose", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.WMClose();
        }

        public virtual int WMListaFamigliaCommessa()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMListaFamigliaCommessa", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMListaFamigliaCommessa();
            return result;
        }

        public virtual void WMCambiaCommessa(string aCommessa)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMCambiaCommessa", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.WMCambiaCommessa(aCommessa);
        }

        public virtual int WMCaricaDati()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMCaricaDati", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMCaricaDati();
            return result;
        }

        /// <summary>
        /// The string result is returned unchanged; any parsing is up to the caller.
        /// </summary>
        public virtual string WMListaSfere(int aIdRiga)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMListaSfere", ActiveXInvokeKind.MethodInvoke);
            }

            string result = ocx.WMListaSfere(aIdRiga);
            return result;
        }

        public virtual int WMAggiungiSfera(int aIdRiga, int aIdSfera, string aSfera, string aParticolari)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMAggiungiSfera", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMAggiungiSfera(aIdRiga, aIdSfera, aSfera, aParticolari);
            return result;
        }

        public virtual int WMCancellaSfera(int aIdRiga, int aIdSfera)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMCancellaSfera", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMCancellaSfera(aIdRiga, aIdSfera);
            return result;
        }

        /// <summary>
        /// Takes the same parameters as WMAggiungiSfera but calls the control's separate
        /// WMAggiungiSferaSimple member.
        /// </summary>
        public virtual int WMAggiungiSferaSimple(int aIdRiga, int aIdSfera, string aSfera, string aParticolari)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMAggiungiSferaSimple", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMAggiungiSferaSimple(aIdRiga, aIdSfera, aSfera, aParticolari);
            return result;
        }

        public virtual int WMSelezione()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMSelezione", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMSelezione();
            return result;
        }

        public virtual int WMSelezioneSemplice()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMSelezioneSemplice", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMSelezioneSemplice();
            return result;
        }

        public virtual int WMOperazioni()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMOperazioni", ActiveXInvokeKind.MethodInvoke);
            }

            int result = ocx.WMOperazioni();
            return result;
        }

        public virtual string WMListaParticolari()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMListaParticolari", ActiveXInvokeKind.MethodInvoke);
            }

            string result = ocx.WMListaParticolari();
            return result;
        }

        public virtual void WMChiudiTabelle()
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMChiudiTabelle", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.WMChiudiTabelle();
        }

        public virtual void WMParticolariSelezionati(string aParticolari)
        {
            if (ocx == null)
            {
                throw new InvalidActiveXStateException("WMParticolariSelezionati", ActiveXInvokeKind.MethodInvoke);
            }

            ocx.WMParticolariSelezionati(aParticolari);
        }

        /// <summary>
        /// AxHost calls this to hook up events after the interfaces are attached.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                // The multicaster is created first because the cookie constructor needs it as the
                // sink object.
                eventMulticaster = new AxCynoriaGammaBLYXEventMulticaster(this);
                // If this throws, the exception is swallowed and cookie stays null, so no sink is
                // connected to the control and no events come through.
                cookie = new ConnectionPointCookie(ocx, eventMulticaster, typeof(ICynoriaGammaBLYXEvents));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called by AxHost when the control is released.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                // Any exception is absorbed here, including the null reference that follows a
                // failed CreateSink, so teardown goes on.
                cookie.Disconnect();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// AxHost calls this once the COM object exists, and GetOcx returns that object.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // A failed cast is swallowed and leaves ocx null, so every later property or
                // method call throws InvalidActiveXStateException.
                ocx = (ICynoriaGammaBLYX)GetOcx();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Internal, so other types in the same assembly can fire onWMEventi; sender and e are
        /// forwarded exactly as received.
        /// </summary>
        internal void RaiseOnonWMEventi(object sender, ICynoriaGammaBLYXEvents_onWMEventiEvent e)
        {
            // Skips the call when there are no subscribers, which avoids a NullReferenceException.
            if (this.onWMEventi != null)
            {
                this.onWMEventi(sender, e);
            }
        }
    }
}
