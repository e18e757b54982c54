/*
 * Hands out one shared IEPGDBManager, built lazily on the first CreateEPGDBManager call and
 * returned to every later caller.
 */
using Obrinix.Data.ObrinixDBWrapper;
using Obrinix.Common;

namespace Obrinix.Data.EITCore
{
    public class DBManagerFactory
	{
		static IEPGDBManager m_Instance = null;

		public DBManagerFactory()
		{
			// Constructing a factory clears the cached manager, so the next CreateEPGDBManager
			// call builds a new one.
			m_Instance = null;
		}

		static public ERRORCODE CreateEPGDBManager(out IEPGDBManager EPGDBMGR)
		{
			ERRORCODE hr = ERRORCODE.SUCCESS;
			if(m_Instance == null)
			{
				m_Instance = new EPGDBManager();
                hr = (m_Instance != null) ? ERRORCODE.SUCCESS : ERRORCODE.FAIL;
			}
			
			EPGDBMGR = m_Instance;
			return hr;
		}
	};
}
