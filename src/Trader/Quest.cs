using System;
using VelroNor;

namespace Trader
{
	/// <summary>
	/// A quest step offered by a building: one row of TraderManager.quests.
	/// </summary>
	public class Quest
	{
		private readonly TraderManager manager;
		private readonly Building building;
		internal readonly int row;

		internal Quest(TraderManager manager, Building building, int row)
		{
			this.manager = manager;
			this.building = building;
			this.row = row;
		}

		private int Column(QuestArray c)
		{
			return TraderManager.quests[row, (int)c];
		}

		public string Text
		{
			get { return string.Format(Localization.current["Q_" + Column(QuestArray.TextId)], Column(QuestArray.GoldRew)); }
		}

		/// <summary>
		/// The quest log line; only Start steps are listed there.
		/// </summary>
		public string ShortText
		{
			get { return Localization.current["Q_" + Column(QuestArray.TextId) + "_S"]; }
		}

		/// <summary>
		/// The portrait's frame.
		/// </summary>
		public int PersonID
		{
			get { return Column(QuestArray.PersonId); }
		}

		public QuestType Type
		{
			get { return (QuestType)Column(QuestArray.Type); }
		}

		public BuildingType BldngType
		{
			get { return (BuildingType)Column(QuestArray.BuildingType); }
		}

		public void AcceptQuest()
		{
			manager.AcceptQuest(row);
		}

		/// <summary>
		/// Declined for this visit: the building offers it again on the next entry.
		/// </summary>
		public void Deny()
		{
			building.ClearQuest();
		}
	}
}
