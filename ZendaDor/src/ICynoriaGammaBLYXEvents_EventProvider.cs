/*
 * Connects a COM connection point to a .NET event. Each handler added gets its own sink helper,
 * advised on the connection point, and removing the handler unadvises that sink. The connection
 * point is found lazily on the first add, from the container given to the constructor. Both
 * accessors lock the instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
#pragma warning disable 1591
namespace ZendaDor{
	using ComTypes = System.Runtime.InteropServices.ComTypes;
  internal sealed partial class ICynoriaGammaBLYXEvents_EventProvider
    :ICynoriaGammaBLYXEvents_Event, IDisposable
	{
		private ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
			private ArrayList m_aEventSinkHelpers;
			private ComTypes.IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			ComTypes.IConnectionPoint pCP = null;
			// The interface ID passed to FindConnectionPoint, which returns the matching
			// connection point in pCP.
			Guid tmp = new Guid(new byte[] {
				0xc3,0xf8,0x8a,0x49,0xe9,0x86,0x86,0x45,0xb8,0x62,0xe9,0xb7,
				0x4b,0xcc,0x8d,0xf7});
			m_ConnectionPointContainer.FindConnectionPoint(
				ref tmp, out pCP);
			m_ConnectionPoint =(ComTypes.IConnectionPoint)pCP;
			m_aEventSinkHelpers = new ArrayList();
		}

		public event ICynoriaGammaBLYXEvents_onWMEventiEventHandler onWMEventi
		{
		add
		{
				lock(this)
				{
					if (m_ConnectionPoint == null)
						Init();

					ICynoriaGammaBLYXEvents_SinkHelper tmp =
						new ICynoriaGammaBLYXEvents_SinkHelper();
					int cookie = 0;
					// The cookie from Advise is kept on the helper so that Unadvise can detach
					// exactly this sink later.
					m_ConnectionPoint.Advise(tmp, out cookie);
					tmp.m_dwCookie = cookie;
					tmp.m_onWMEventiDelegate = value;
					m_aEventSinkHelpers.Add(tmp);
				}
		}
		remove
		{
				lock(this)
				{
					if (m_aEventSinkHelpers == null) return;

					int cnt = m_aEventSinkHelpers.Count;
					for(int index=0; index < cnt; index++)
					{
						ICynoriaGammaBLYXEvents_SinkHelper tmp =
							(ICynoriaGammaBLYXEvents_SinkHelper)m_aEventSinkHelpers[index];
						// Only the first sink whose delegate equals value is removed.
						if (tmp.m_onWMEventiDelegate != null && tmp.m_onWMEventiDelegate.Equals(value))
						{
							m_aEventSinkHelpers.RemoveAt(index);
							m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
							// cnt is the count before removal, so 1 means the list is now empty.
							// Resetting the fields makes the next add run Init again.
							if (cnt == 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
		}
		}

		public ICynoriaGammaBLYXEvents_EventProvider(object obj)
		{
			m_ConnectionPointContainer =(ComTypes.IConnectionPointContainer)obj;
		}
		public void Dispose()
		{
			ReleaseSinks();
			GC.SuppressFinalize(this);
		}
  }
}
