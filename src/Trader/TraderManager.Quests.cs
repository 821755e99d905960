using System;
using System.Collections.Generic;

namespace Trader
{
	/// <summary>
	/// Quests: chains of steps, each offered by one building of one place.
	/// </summary>
	public partial class TraderManager
	{
		private const int MAX_ACTIVE_QUESTS = 3;
		private const int QUEST_POINTS = 1000;

		private const int QUEST_OPEN = 0;
		private const int QUEST_ACTIVE = 1;
		private const int QUEST_DONE = 2;

		/// <summary>
		/// QuestArray columns. A Start row opens a chain; a Nothing row is a step on the way; the End
		/// row pays and closes the chain. ReqQuest is the step before (-1 for a Start).
		/// </summary>
		internal static readonly int[,] quests =
		{
			{ 0, (int)BuildingType.Bar, 0, -1, 0, 8, (int)QuestType.Start },
			{ 3, (int)BuildingType.Market, 1, 0, 200, 9, (int)QuestType.End },
			{ 2, (int)BuildingType.Exchange, 2, -1, 0, 10, (int)QuestType.Start },
			{ 5, (int)BuildingType.Market, 3, 2, 0, 11, (int)QuestType.Nothing },
			{ 2, (int)BuildingType.Exchange, 4, 3, 500, 10, (int)QuestType.End },
			{ 1, (int)BuildingType.Bar, 5, -1, 0, 9, (int)QuestType.Start },
			{ 4, (int)BuildingType.Bar, 6, 5, 300, 11, (int)QuestType.End },
			{ 3, (int)BuildingType.Exchange, 7, -1, 0, 8, (int)QuestType.Start },
			{ 0, (int)BuildingType.Market, 8, 7, 150, 8, (int)QuestType.End },
		};

		/// <summary>
		/// Per quest row: QUEST_OPEN, QUEST_ACTIVE (a Start row taken) or QUEST_DONE.
		/// </summary>
		internal int[] questStates;

		private static QuestType RowType(int row)
		{
			return (QuestType)quests[row, (int)QuestArray.Type];
		}

		/// <summary>
		/// A pending step of a chain in progress comes first; otherwise a new chain, unless three
		/// are already running.
		/// </summary>
		internal Quest FindQuest(Building building)
		{
			Quest start = null;
			for (int row = 0; row < quests.GetLength(0); row++)
			{
				if (quests[row, (int)QuestArray.PlaceId] != building.place.ID ||
					quests[row, (int)QuestArray.BuildingType] != (int)building.type ||
					questStates[row] != QUEST_OPEN)
					continue;
				if (RowType(row) != QuestType.Start)
				{
					if (questStates[quests[row, (int)QuestArray.ReqQuest]] != QUEST_OPEN)
						return new Quest(this, building, row);
				}
				else if (start == null && AllActiveQuests.Count < MAX_ACTIVE_QUESTS)
					start = new Quest(this, building, row);
			}
			return start;
		}

		internal void AcceptQuest(int row)
		{
			if (RowType(row) == QuestType.Start)
			{
				questStates[row] = QUEST_ACTIVE;
				return;
			}
			questStates[row] = QUEST_DONE;
			player.ChangeCash(quests[row, (int)QuestArray.GoldRew]);
			if (RowType(row) == QuestType.End)
			{
				int start = row;
				while (RowType(start) != QuestType.Start)
					start = quests[start, (int)QuestArray.ReqQuest];
				questStates[start] = QUEST_DONE;
				ReachAchievement(10);
				if (FinishedQuests == TotalQuests)
					ReachAchievement(11);
			}
		}

		/// <summary>
		/// The chains taken and not yet finished, for the log (no building: they are not offered).
		/// </summary>
		public List<Quest> AllActiveQuests
		{
			get
			{
				List<Quest> list = new List<Quest>();
				for (int row = 0; row < quests.GetLength(0); row++)
				{
					if (questStates[row] == QUEST_ACTIVE)
						list.Add(new Quest(this, null, row));
				}
				return list;
			}
		}

		public int FinishedQuests
		{
			get { return CountStartRows(QUEST_DONE); }
		}

		public int TotalQuests
		{
			get { return CountStartRows(-1); }
		}

		/// <summary>
		/// The final score: the fortune plus QUEST_POINTS per finished quest.
		/// </summary>
		public int TotalPoints
		{
			get { return player.ValueOfCashAndBag + QUEST_POINTS * FinishedQuests; }
		}

		/// <summary>
		/// Start rows in the given state, or all of them for -1.
		/// </summary>
		private int CountStartRows(int state)
		{
			int n = 0;
			for (int row = 0; row < quests.GetLength(0); row++)
				if (RowType(row) == QuestType.Start && (state == -1 || questStates[row] == state))
					n++;
			return n;
		}
	}
}
