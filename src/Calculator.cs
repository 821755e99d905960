/*
 * Numeric keypad for choosing how many of one good to buy or sell. Setup must run before Show: it
 * reads the limit, unit price and weight for the mode and resets the amount to zero. Every button
 * goes through UpdateAmount, which clamps the amount to 0..maxBuy and refreshes the weight and
 * price totals. OK performs the trade through TraderManager and returns to dialog 4, or opens the
 * no-goods popup (dialog 20) when the place lacks stock.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class Calculator : MonoBehaviour, IDialog
	{
		public Button[] buttons;
		public SpriteText[] texts;
		public Sprite product;
		
		/// <summary>
		/// Set by an 'as' cast, so it is null when the controller is not a TraderGame.
		/// </summary>
		protected TraderGame ctrl;
		protected CalculatorMode mode;
		
		protected Trader.Goods productId;
		
		/// <summary>
		/// Upper limit for the amount in both modes; in sell mode it comes from GetMaxSell.
		/// </summary>
		protected int maxBuy;
		protected int weight;
		protected int price;
		
		protected int amount;
		protected int totalWeight;
		protected int totalPrice;
		
		protected string amountStr;
		
		public Calculator(PSSBinaryReader reader) : base(reader)
		{
			int[] n = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref buttons,ref n);
			
			n = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref texts,ref n);
			
			product = ObjectManager.Instance.GetObject<Sprite>(reader.ReadInt32());
		}
		
		public void Initialize(IDialogController ctrl)
		{
			this.ctrl = ctrl as TraderGame;
			gameObject.SetActiveRecursively(false);
		}
		
		public void Setup(Trader.Goods good,CalculatorMode mode)
		{
			this.mode = mode;
			productId = good;
			
			product.ChangeFrame((int)good,true);
			
			if(mode == CalculatorMode.Buy)
			{
				maxBuy = Trader.TraderManager.Instance.GetMaxBuy(productId);
				price = Trader.TraderManager.Instance.GetPrice(productId);
			}
			else
			{
				maxBuy = Trader.TraderManager.Instance.GetMaxSell(productId);
				price = Trader.TraderManager.Instance.GetSellPrice(productId);
			}
			
			weight = Trader.TraderManager.Instance.GetWeight(productId);
			
			amount = 0;
			totalWeight = 0;
			totalPrice = 0;
			
			amountStr = "0";
		}
		
		public void GUIUpdate()
		{
			texts[0].Text = amountStr;
			texts[2].Text = totalPrice.ToString();
			texts[1].Text = String.Format(Localization.current["M_XKg"],totalWeight);
		}
		
		public void Activate(){}
		public void Dactivate(){}
		public void Show()
		{
			gameObject.SetActiveRecursively(true);
			ctrl.EnableBackround(true);
			ctrl.EnableTilebar(true);
			
			product.ChangeFrame3((int)productId);
			
			GUIUpdate();
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			
			ctrl.OnBecameInvisible(this);
		}

		public bool IsPopup()
		{
			return true;
		}
		
		public void OnLeave()
		{
		}
		
		public void Update()
		{
			
		}
		
		//Handlers
		public void Button_Digit(Button source)
		{
			// Each digit button's object name is appended to the current text: "12" then "3" gives
			// 123, and "0" then "5" parses as 5. A failed parse, such as an overflowing number,
			// leaves am at 0 and clears the amount.
			string newAmount = amountStr+source.gameObject.name;
			int am = 0;
			int.TryParse(newAmount,out am);
			
			UpdateAmount(am);
		}
		
		public void UpdateAmount(int am)
		{
			// With maxBuy 40, a typed 123 becomes 40.
			if(am > maxBuy)
				am = maxBuy;
			else if(am < 0)
				am = 0;
			
			amount = am;
			amountStr = amount.ToString();
			
			totalWeight = amount*weight;
			totalPrice = amount*price;
			
			GUIUpdate();
		}
		
		public void Button_Plus(Button source)
		{
			UpdateAmount(amount+1);
		}
		
		public void Button_Minus(Button source)
		{
			UpdateAmount(amount-1);
		}
		
		public void Button_Clear(Button source)
		{
			UpdateAmount(0);
		}
		
		public void Button_Max(Button source)
		{
			UpdateAmount(maxBuy);
		}
		
		public void Button_Ok(Button source)
		{
			// An amount of 0 trades nothing and just returns to dialog 4.
			if(amount > 0)
			{
				if(mode == CalculatorMode.Buy)
				{
					// When stock in place is short, the no-goods popup is set up with the request
					// and the calculator does not go on to dialog 4.
					if(Trader.TraderManager.Instance.BuyGoods(productId,amount) == Trader.BuyItemMessage.NotEnoughGoodsInPlace)
					{
						ctrl.GetDialog<NoGoodsPopup>(20).Setup(productId,amount);
						ctrl.SetDialog(20);
						return;
					}
				}
				else
				{
					Trader.TraderManager.Instance.SellGoods(productId,amount);
				}
			}
			ctrl.SetDialog(4);
		}
		
		public void Button_Back(Button source)
		{
			ctrl.SetDialog(4);
		}
	}
}
