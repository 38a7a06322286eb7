/*
 * Receives the onWMEventi callback of ICynoriaGammaBLYXEvents, wraps both strings in an
 * event-argument object and passes it to the owning AxCynoriaGammaBLYX, which raises it with
 * itself as sender.
 */
namespace AxZendaDor
{
    /// <summary>
    /// With ClassInterfaceType.None, COM reaches this class only through the interfaces it
    /// implements.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxCynoriaGammaBLYXEventMulticaster : ZendaDor.ICynoriaGammaBLYXEvents
    {
        private AxCynoriaGammaBLYX parent;

        public AxCynoriaGammaBLYXEventMulticaster(AxCynoriaGammaBLYX parent)
        {
            this.parent = parent;
        }

        public virtual void onWMEventi(string aEvento, string aPar)
        {
            AxZendaDor.ICynoriaGammaBLYXEvents_onWMEventiEvent e = new AxZendaDor.ICynoriaGammaBLYXEvents_onWMEventiEvent(aEvento, aPar);
            this.parent.RaiseOnonWMEventi(this.parent, e);
        }
    }
}
