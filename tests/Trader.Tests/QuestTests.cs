/*
 * Tests quests that buildings offer, on a game set up by JourneyTests.NewGame, recording the
 * amount of every cash change. Enter moves to a place, calls OnEnter on one of its buildings and
 * returns that building's quest. Accept accepts a quest and enters the building again, as the
 * popup does. The tests follow a quest from offer to payment, a denial, the limit of three running
 * quests and a middle step that pays nothing.
 */
using System;
using System.Collections.Generic;
using VelroNor;
using Xunit;

namespace Trader.Tests
{
	public class QuestTests
	{
		private TraderManager tm;
		private List<int> deltas = new List<int>();

		public QuestTests()
		{
			tm = JourneyTests.NewGame();
			tm.CurrentPlayer.CashChanged += delegate(int cash, int delta) { deltas.Add(delta); };
		}

		// Enters a building of a place, as the town does, and returns its quest.
		private Quest Enter(int place, BuildingType type)
		{
			tm.currentPlaceId = place;
			// Any type other than Bar or Market selects the Exchange.
			Building b = type == BuildingType.Bar ? tm.CurrentPlace.Bar : type == BuildingType.Market ? tm.CurrentPlace.Market : tm.CurrentPlace.Exchange;
			b.OnEnter();
			return b.GetQuest();
		}

		// Accepts as the quest popup does: then the building is entered again.
		private void Accept(Quest q, int place)
		{
			q.AcceptQuest();
			// After this second entry, the accepted quest is no longer offered there.
			Enter(place, q.BldngType);
		}

		[Fact]
		public void Quest_OfferedAcceptedFinishedAndPaid()
		{
			// Achievement 10 is cleared so that the assert at the end proves finishing the quest
			// set it.
			PlayerPrefs.achievements[10] = 0;
			Quest q = Enter(0, BuildingType.Bar);		// Valdor's tavern: the letter
			Assert.Equal(QuestType.Start, q.Type);
			Assert.Equal(BuildingType.Bar, q.BldngType);
			Assert.Equal(8, q.PersonID);
			Assert.Equal(Localization.current["Q_0"], q.Text);
			Accept(q, 0);
			Assert.Null(tm.CurrentPlace.Bar.GetQuest());
			Assert.Equal(new string[] { "Take the letter to the market of Karvik." }, tm.AllActiveQuests.ConvertAll(a => a.ShortText).ToArray());

			q = Enter(3, BuildingType.Market);			// Karvik's market takes it
			Assert.Equal(QuestType.End, q.Type);
			Assert.Equal("The trader in Karvik reads the letter and pays you 200 gold for it.", q.Text);
			Accept(q, 3);

			Assert.Null(tm.CurrentPlace.Market.GetQuest());
			Assert.Equal(new int[] { 200 }, deltas.ToArray());
			Assert.Empty(tm.AllActiveQuests);
			// One finished of four in all.
			Assert.Equal(new int[] { 1, 4 }, new int[] { tm.FinishedQuests, tm.TotalQuests });
			// The single finished quest adds 1000 to the value of cash and bag.
			Assert.Equal(tm.player.ValueOfCashAndBag + 1000, tm.TotalPoints);
			Assert.True(PlayerPrefs.IsAchievementFinished(10));
			Assert.Null(Enter(0, BuildingType.Bar));	// done, never offered again
		}

		[Fact]
		public void Quest_Denied_IsOfferedAgainOnTheNextVisit()
		{
			Quest q = Enter(2, BuildingType.Exchange);
			q.Deny();
			Assert.Null(tm.CurrentPlace.Exchange.GetQuest());
			Assert.Empty(tm.AllActiveQuests);
			Assert.Equal(q.Text, Enter(2, BuildingType.Exchange).Text);
		}

		[Fact]
		public void Quests_AtMostThreeRun_AStepOnTheWayLeadsToTheEnd()
		{
			Accept(Enter(0, BuildingType.Bar), 0);
			Accept(Enter(2, BuildingType.Exchange), 2);
			Accept(Enter(1, BuildingType.Bar), 1);
			Assert.Equal(3, tm.AllActiveQuests.Count);
			// Three quests are running, so Karvik's exchange offers none.
			Assert.Null(Enter(3, BuildingType.Exchange));	// the fourth waits

			// The ring: found at Marisport's market, unpaid, then returned to Saltmere's exchange.
			Assert.Null(Enter(2, BuildingType.Exchange));
			Quest q = Enter(5, BuildingType.Market);
			Assert.Equal(QuestType.Nothing, q.Type);
			Accept(q, 5);
			// The middle step pays nothing.
			Assert.Empty(deltas);
			q = Enter(2, BuildingType.Exchange);
			Assert.Equal(QuestType.End, q.Type);
			Accept(q, 2);
			Assert.Equal(new int[] { 500 }, deltas.ToArray());

			Assert.Equal(2, tm.AllActiveQuests.Count);
			// With one finished and two running, the waiting quest is now offered.
			Assert.Equal(QuestType.Start, Enter(3, BuildingType.Exchange).Type);
		}
	}
}
