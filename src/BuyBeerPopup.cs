/*
 * Tavern popup with two panes: pane 0 lists three beermen by name and portrait, and pane 1 offers
 * three drink sizes gated by cash. Picking a beerman stores its index and switches panes, or jumps
 * straight to dialog 12 if that beerman has already drunk. Buying a drink asks TraderManager for
 * the resulting beerman and hands it, with the index, to BeerBoughtPopup before switching to
 * dialog 12. The BasePopup show animation runs in Update, and EndShow resets to pane 0 when it
 * completes.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class BuyBeerPopup : BasePopup, IDialog
	{
		protected IDialogController ctrl;
		/// <summary>
		/// Index (0 to 2) of the chosen beerman, set by the Beerman buttons and read by BeerBought.
		/// </summary>
		protected int beerman;
		
		public BuyBeerPopup(PSSBinaryReader reader) : base(reader)
		{
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}
		
		public override void Initialize(IDialogController ctrl)
		{
			base.Initialize(ctrl);
			this.ctrl = ctrl;
			gameObject.SetActiveRecursively(false);
		}
		
		public void Activate(){}
		public void Dactivate(){}
		public void Show()
		{
			StartShow();
		}
		
		/// <summary>
		/// Runs when the show animation ends and always reopens on the beerman pane.
		/// </summary>
		public override void EndShow ()
		{
			gameObject.SetActiveRecursively(true);
			
			SetPaneActive(0,true);
			SetPaneActive(1,false);
			
			ctrl.OnBecameVisible(this);
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			
			ctrl.OnBecameInvisible(this);
		}
		
		public void OnLeave()
		{
		}
		
		public void Update()
		{
			if(showing)
			{
				// The animation advances at twice real time.
				UpdateShow(Time.deltaTime*2f);
			}
		}

		public bool IsPopup()
		{
			return true;
		}
		
		//Buttons
		
		public void Button_Beer1(Button source)
		{
			BeerBought(Trader.DrinkType.SmallBeer);
		}
		
		public void Button_Beer2(Button source)
		{
			BeerBought(Trader.DrinkType.MiddleBeer);
		}
		
		public void Button_Beer5(Button source)
		{
			BeerBought(Trader.DrinkType.BigBeer);
		}
		
		protected void BeerBought(Trader.DrinkType drink)
		{
			// Both fields must be set before SetDialog(12), because BeerBoughtPopup.Show reads
			// them.
			ctrl.GetDialog<BeerBoughtPopup>(12).selBeerman = Trader.TraderManager.Instance.BuyBeer(drink,beerman);
			ctrl.GetDialog<BeerBoughtPopup>(12).selBeermanIndex = beerman;
			
			ctrl.SetDialog(12);
		}
		
		public void Button_Beerman1(Button source)
		{
			beerman = 0;
			SetPaneActive(0,false);
			SetPaneActive(1,true);
			
			// A beerman who has already drunk skips the drink pane, and his stored record is shown
			// at once.
			if(Trader.TraderManager.Instance.IsBeerManDrunk(beerman))
			{
				ctrl.GetDialog<BeerBoughtPopup>(12).selBeerman = Trader.TraderManager.Instance.GetBeerman(beerman);
				ctrl.GetDialog<BeerBoughtPopup>(12).selBeermanIndex = beerman;
				
				ctrl.SetDialog(12);
			}
		}
		
		public void Button_Beerman2(Button source)
		{
			beerman = 1;
			SetPaneActive(0,false);
			SetPaneActive(1,true);
			
			if(Trader.TraderManager.Instance.IsBeerManDrunk(beerman))
			{
				ctrl.GetDialog<BeerBoughtPopup>(12).selBeerman = Trader.TraderManager.Instance.GetBeerman(beerman);
				ctrl.GetDialog<BeerBoughtPopup>(12).selBeermanIndex = beerman;
				
				ctrl.SetDialog(12);
			}
		}
		
		public void Button_Beerman3(Button source)
		{
			beerman = 2;
			SetPaneActive(0,false);
			SetPaneActive(1,true);
			
			if(Trader.TraderManager.Instance.IsBeerManDrunk(beerman))
			{
				ctrl.GetDialog<BeerBoughtPopup>(12).selBeerman = Trader.TraderManager.Instance.GetBeerman(beerman);
				ctrl.GetDialog<BeerBoughtPopup>(12).selBeermanIndex = beerman;
				
				ctrl.SetDialog(12);
			}
		}
		
		public void Button_Credits_Close(Button source)
		{
			ctrl.SetDialog(2);
		}
		
		/// <summary>
		/// Pane 0 is buttons 1 to 3 and pane 1 is buttons 4 to 6; any other pane number does
		/// nothing.
		/// </summary>
		public void SetPaneActive(int pane,bool state)
		{
			switch(pane)
			{
				case 0:
					for(int i = 1;i < 4;++i) buttons[i].gameObject.SetActiveRecursively(state);
					
					// Labels and portraits are refreshed on every call, including when the pane is
					// being hidden.
					buttons[1].text.Text = Trader.TraderManager.Instance.GetBeerman (0).name;
					((Sprite)buttons[1].bkg).ChangeFrame3(8+Trader.TraderManager.Instance.GetBeerman(0).imageId);
					buttons[2].text.Text = Trader.TraderManager.Instance.GetBeerman (1).name;
					((Sprite)buttons[2].bkg).ChangeFrame3(8+Trader.TraderManager.Instance.GetBeerman(1).imageId);
					buttons[3].text.Text = Trader.TraderManager.Instance.GetBeerman (2).name;
					((Sprite)buttons[3].bkg).ChangeFrame3(8+Trader.TraderManager.Instance.GetBeerman(2).imageId);
				break;
				
				case 1:
					for(int i = 4;i < 7;++i) buttons[i].gameObject.SetActiveRecursively(state);
					
					// The drink buttons need cash of at least 1, 10 and 20 respectively.
					buttons[4].SetActive(Trader.TraderManager.Instance.CurrentPlayer.Cash >= 1);
					buttons[5].SetActive(Trader.TraderManager.Instance.CurrentPlayer.Cash >= 10);
					buttons[6].SetActive(Trader.TraderManager.Instance.CurrentPlayer.Cash >= 20);
				break;
			}
		}
	}
}
