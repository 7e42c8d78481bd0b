using System;
using Behave.Runtime;

namespace Behave.Runtime
{
	/// <summary>
	/// Startup logic to be run at runtime before loading any Behave content.
	/// </summary>
	public class Core
	{
		static bool m_DidInit = false;

		public static void Init ()
		{
			// Only the first call logs the banner; every later call returns here.
			if (m_DidInit)
				return;

			Resources.Log (string.Format ("PriroVex Behave version {0} - {1}", Resources.Version, Resources.Copyright));

			m_DidInit = true;
		}
	}
}
