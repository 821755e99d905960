using System;

namespace Trader
{
	/// <summary>
	/// The outcome of TravelTo: the text shown, what happened, and the kind of road (NoEvent when
	/// the trip was refused).
	/// </summary>
	public class TravelEvent
	{
		public string text;
		public TravelMessage msgType;
		public EventType evtType;

		internal TravelEvent(string text, TravelMessage msgType, EventType evtType)
		{
			this.text = text;
			this.msgType = msgType;
			this.evtType = evtType;
		}
	}
}
