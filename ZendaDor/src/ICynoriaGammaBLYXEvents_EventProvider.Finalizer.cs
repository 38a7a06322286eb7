using System;
using System.Runtime.InteropServices;
namespace ZendaDor{
  internal sealed partial class ICynoriaGammaBLYXEvents_EventProvider
	{
		~ICynoriaGammaBLYXEvents_EventProvider()
		{
			ReleaseSinks();
		}

		// Finalizer half: unadvises every sink still connected and releases the connection point. It runs on
		// the finalizer thread too, so nothing it meets may escape.
		private void ReleaseSinks()
		{
				lock(this)
				{
					if (m_ConnectionPoint == null) return;
					try
					{
						foreach (ICynoriaGammaBLYXEvents_SinkHelper tmp in m_aEventSinkHelpers)
							m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
						Marshal.ReleaseComObject(m_ConnectionPoint);
					}
					catch (Exception)
					{
					}
					m_ConnectionPoint = null;
					m_aEventSinkHelpers = null;
				}
		}
  }
}
