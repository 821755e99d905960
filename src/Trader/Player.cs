using System;

namespace Trader
{
	/// <summary>
	/// The player's purse, crew and bag; every change goes through TraderManager.
	/// </summary>
	public class Player
	{
		private int cash;

		/// <summary>
		/// Per good (Bag columns): quantity, price paid for it, average price.
		/// </summary>
		internal int[,] bag = new int[11, 3];

		public event CashChangedEventHandler CashChanged;

		internal Player(int cash)
		{
			this.cash = cash;
		}

		public int Cash
		{
			get { return cash; }
		}

		public int Day { get; internal set; }
		public int Maps { get; internal set; }
		public int People { get; internal set; }
		public int Carts { get; internal set; }

		internal void ChangeCash(int delta)
		{
			if (delta == 0)
				return;
			cash += delta;
			if (CashChanged != null)
				CashChanged(cash, delta);
		}

		internal void AddGoods(Goods g, int n, int unitPrice)
		{
			int i = (int)g;
			bag[i, (int)Bag.Qty] += n;
			bag[i, (int)Bag.PriceSum] += n * unitPrice;
			bag[i, (int)Bag.AvgPrice] = bag[i, (int)Bag.PriceSum] / bag[i, (int)Bag.Qty];
		}

		internal void RemoveGoods(Goods g, int n)
		{
			int i = (int)g;
			if (n >= bag[i, (int)Bag.Qty])
			{
				bag[i, (int)Bag.Qty] = 0;
				bag[i, (int)Bag.PriceSum] = 0;
				bag[i, (int)Bag.AvgPrice] = 0;
				return;
			}
			bag[i, (int)Bag.PriceSum] -= n * bag[i, (int)Bag.AvgPrice];
			bag[i, (int)Bag.Qty] -= n;
			bag[i, (int)Bag.AvgPrice] = bag[i, (int)Bag.PriceSum] / bag[i, (int)Bag.Qty];
		}

		public int GetQuantityOf(Goods g)
		{
			return bag[(int)g, (int)Bag.Qty];
		}

		public int AmountOfDiamonds
		{
			get { return bag[(int)Goods.Diamonds, (int)Bag.Qty]; }
		}

		/// <summary>
		/// Weight carried, in kg.
		/// </summary>
		public int Load
		{
			get
			{
				int load = 0;
				for (int i = 0; i < bag.GetLength(0); i++)
					load += bag[i, (int)Bag.Qty] * TraderGlobals.goods[i, (int)GoodsArr.Weight];
				return load;
			}
		}

		public int GetMaximumLoad()
		{
			return Carts * TraderGlobals.CART_CAPACITY;
		}

		/// <summary>
		/// Cash plus the goods at what they cost; diamonds, often found rather than bought, count
		/// at the lowest diamond price.
		/// </summary>
		public int ValueOfCashAndBag
		{
			get
			{
				int value = cash;
				for (int i = 0; i < (int)Goods.Diamonds; i++)
					value += bag[i, (int)Bag.PriceSum];
				return value + AmountOfDiamonds * TraderGlobals.goods[(int)Goods.Diamonds, (int)GoodsArr.MinPrice];
			}
		}

		internal PlayerTitle Title
		{
			get
			{
				int fortune = ValueOfCashAndBag;
				int title = 0;
				while (title + 1 < TraderGlobals.titleThresholds.Length && fortune >= TraderGlobals.titleThresholds[title + 1])
					title++;
				return (PlayerTitle)title;
			}
		}

		/// <summary>
		/// 1 for a Beggar, so Hawker..Aristocrat give the rank pictures 66..74.
		/// </summary>
		public int Level
		{
			get { return (int)Title + 1; }
		}
	}
}
