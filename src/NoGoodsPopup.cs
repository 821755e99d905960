/*
 * Offers to buy a good at the quantity limit that TraderManager reports for it. Setup must be
 * called before Show, because it stores the good, reads the limit and writes the message that
 * EndShow relies on. EndShow shows Yes and No when the limit is above zero and only button 3 when
 * it is zero. Yes buys exactly limit units and goes to the market; No and Close return to the
 * calculator.
 */
namespace VelroNor
{
	/// <summary>
	/// No Goods exchange confirmation Popup.
	/// </summary>
	public class NoGoodsPopup : BasePopup, IDialog
	{
		#region Variables
		protected TraderGame ctrl;

		protected Trader.Goods productId;

		protected int limit;
		#endregion

		#region Constructor
		public NoGoodsPopup(PSSBinaryReader reader) : base(reader)
		{
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}
		
		public override void Initialize (IDialogController ctrl)
		{
			base.Initialize (ctrl);
			this.ctrl = ctrl as TraderGame;
			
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
		    gameObject.SetActiveRecursively(true);
			
			// A limit of 0 leaves nothing to buy, so only button 3 is offered.
			if (limit == 0)
			{
				buttons[1].gameObject.SetActiveRecursively(false);
				buttons[2].gameObject.SetActiveRecursively(false);
				buttons[3].gameObject.SetActiveRecursively(true);
			}
			else
			{
				buttons[1].gameObject.SetActiveRecursively(true);
				buttons[2].gameObject.SetActiveRecursively(true);
				buttons[3].gameObject.SetActiveRecursively(false);
			}
			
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
		public void Button_Close(Button source)
		{
			ctrl.SetDialog(TraderGame.TID_CALCULATOR);
		}
		
		#region Yes/No
		public void Button_Yes(Button source)
		{
			Trader.TraderManager.Instance.BuyGoods(productId, limit);
			
			// After buying, control goes to the market dialog, not back to the calculator.
			ctrl.SetDialog(Town.TID_MARKET);
		}
		
		public void Button_No(Button source)
		{
			ctrl.SetDialog(TraderGame.TID_CALCULATOR);
		}
		#endregion
		#endregion
		
		/// <summary>
		/// The price shown is unit price times limit: a limit of 5 at price 12 reads 5 for 60.
		/// </summary>
		public void Setup(Trader.Goods g, int am)
		{
			productId = g;
			limit = Trader.TraderManager.Instance.GetQuanLimitOfGood(productId);
			if (limit == 0)
			{
				text.Text = Localization.current["M_MarktNo"];
			}
			else
			{
				text.Text = string.Format(Localization.current["M_MarktNoGoodsXForX"], 
					limit,
					Trader.TraderManager.Instance.GetPrice(productId) * limit);
			}
		}
	}
}
