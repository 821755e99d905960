using System;

namespace Trader
{
	public partial class Building
	{
		private Quest offered;

		/// <summary>
		/// The quest chosen on entering; the dialog asks again on every show.
		/// </summary>
		public Quest GetQuest()
		{
			return offered;
		}

		public void OnEnter()
		{
			offered = TraderManager.Instance.FindQuest(this);
		}

		internal void ClearQuest()
		{
			offered = null;
		}
	}
}
