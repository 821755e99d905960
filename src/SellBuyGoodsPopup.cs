/*
 * Popup for one market good where the player chooses to buy or sell it. SetGoods must be called
 * before Show, because EndShow reads the stored good to pick the sprite frame, the name text and
 * which of the two buttons to show. Buy and Sell hide the market's wagon, set up the calculator
 * dialog with the good and the chosen mode, and switch to it. Close returns to the market.
 */
namespace VelroNor
{
	public class SellBuyGoodsPopup : BasePopup, IDialog
	{
		#region Variables
		protected Sprite spriteGoods;
		
		protected IDialogController ctrl;
		
		protected Trader.Goods goods;
		#endregion

		#region Constructor
		public SellBuyGoodsPopup(PSSBinaryReader reader) : base(reader)
		{
			spriteGoods = ObjectManager.Instance.GetObject<Sprite>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}
		
		public override void Initialize (IDialogController ctrl)
		{
			base.Initialize (ctrl);
			this.ctrl = ctrl;
			
			gameObject.SetActiveRecursively(false);
		}
		#endregion
		
		#region IDialog implementation
		public void Activate ()
		{
		}

		public void Dactivate ()
		{
		}
		
		public void Show ()
		{
			StartShow();
		}
		
		public override void EndShow()
		{
			base.EndShow();
			
			gameObject.SetActiveRecursively(true);
			
			// The good's enum value is used directly as the sprite frame and, through "I_{n}", as
			// the localization key of its name.
			spriteGoods.ChangeFrame3((float)goods);
			text.Text = Localization.current[string.Format("I_{0}", (int)goods)];
			
			Trader.CanBuyMessage canBuy = Trader.TraderManager.Instance.CanBuy(goods);
			int maxSell = Trader.TraderManager.Instance.GetMaxSell(goods);

			buttons[2].SetActive(true);
			 
			// Buy is shown enabled when the good is available and CanBuy returns OK, and shown
			// disabled when it is available but CanBuy returns anything else.
			bool isBuy = Trader.TraderManager.Instance.isGoodAvailable(goods) && Trader.TraderManager.Instance.CanBuy(goods) == Trader.CanBuyMessage.OK;
			bool isNoBuy = Trader.TraderManager.Instance.isGoodAvailable(goods) && Trader.TraderManager.Instance.CanBuy(goods) != Trader.CanBuyMessage.OK;
			// Sell is enabled when GetMaxSell is above zero; it is shown disabled when the good is
			// available but the player holds none.
			bool isSell =  Trader.TraderManager.Instance.GetMaxSell(goods) > 0;
			bool isNoSell = Trader.TraderManager.Instance.isGoodAvailable(goods) && Trader.TraderManager.Instance.CurrentPlayer.GetQuantityOf(goods) <= 0;
			buttons[1].SetActive(true);
			buttons[2].SetActive(true);

			// Default layout puts buy at X 13 and sell at X 27, both hidden until the checks below
			// turn them on.
			buttons[1].gameObject.localPosition.X = 13;
			buttons[2].gameObject.localPosition.X = 27;
			buttons[1].gameObject.SetActiveRecursively(false);
			buttons[2].gameObject.SetActiveRecursively(false);
			if (isBuy || isNoBuy)
			{
				buttons[1].gameObject.SetActiveRecursively(true);
				if (isNoBuy)
				{
					buttons[1].SetActive(false);
				}
			}
			if (isSell || isNoSell)
			{
				buttons[2].gameObject.SetActiveRecursively(true);
				if (isNoSell)
				{
					buttons[2].SetActive(false);
				}
				// Sell on its own moves to X 20, midway between 13 and 27; for example a good that
				// is not available but can still be sold shows only a centred sell button.
				if (!isBuy && !isNoBuy)
				{
					buttons[2].gameObject.localPosition.X = 20;
				}
			}
			// When no case applies, a disabled sell button is still shown centred, so the popup
			// never shows neither button.
			if (!isBuy && !isSell && !isNoSell)
			{
				buttons[2].gameObject.SetActiveRecursively(true);
				buttons[2].gameObject.localPosition.X = 20;
				buttons[2].SetActive(false);
			}
			
			// Matrices are recomputed and colliders restarted after the moves so touch areas match
			// the new positions.
			buttons[1].gameObject.RecalcMatrix();
			buttons[1].collider.Start(ObjectManager.Instance.ButtonsCamera);
			buttons[2].gameObject.RecalcMatrix();
			buttons[2].collider.Start(ObjectManager.Instance.ButtonsCamera);
			

			ctrl.OnBecameVisible(this);
		}
		
		public void Hide ()
		{
			gameObject.SetActiveRecursively(false);
			
			ctrl.OnBecameInvisible(this);
		}
		
		public void OnLeave ()
		{
			
		}
		#endregion
		
		#region IUpdatable
		public void Update()
		{
			if (showing)
			{
				UpdateShow(Time.deltaTime * 2.0f);
			}
		}
		#endregion
		
		#region IDialog implementation
		public bool IsPopup ()
		{
			return true;
		}
		#endregion
		
		#region Public methods
		public void Button_Sell(Button source)
		{
			// The wagon is hidden before the calculator is set up and switched to.
			ctrl.GetDialog<Market>(Town.TID_MARKET).HideWagon();
			ctrl.GetDialog<Calculator>(Town.TID_CALCULATOR).Setup(goods, CalculatorMode.Sell);
			ctrl.SetDialog(Town.TID_CALCULATOR);
		}
		
		public void Button_Buy(Button source)
		{
			ctrl.GetDialog<Market>(Town.TID_MARKET).HideWagon();
			ctrl.GetDialog<Calculator>(Town.TID_CALCULATOR).Setup(goods, CalculatorMode.Buy);
			ctrl.SetDialog(Town.TID_CALCULATOR);
		}
		
		public void Button_Close(Button source)
		{
			ctrl.SetDialog(Town.TID_MARKET);
		}
		
		public void SetGoods(Trader.Goods g)
		{
			goods = g;
		}
		#endregion
	}
}
