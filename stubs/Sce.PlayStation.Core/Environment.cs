// Stand-in for the handheld SDK's Sce.PlayStation.Core.Environment: there are no system events to
// pump or raise, and the language is the machine's culture name.
using System;
using System.Globalization;

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		public static void CheckEvents()
		{
		}

		// Nothing raises it, so handlers are not kept.
		public static event EventHandler<RestoredEventArgs> OnRestored
		{
			add { }
			remove { }
		}
	}

	public static class SystemParameters
	{
		public static string Language { get { return CultureInfo.CurrentCulture.Name; } }
	}

	public class RestoredEventArgs : EventArgs
	{
	}
}
