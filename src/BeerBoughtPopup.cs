/*
 * Shows a beerman's dialogue in a clipped region that the player can drag, fling or let drift,
 * with a scroll bar sized to the visible fraction, plus OK or Yes/No buttons. BuyBeerPopup fills
 * selBeerman and selBeermanIndex and then switches to dialog 12, so Show can read them. Initialize
 * runs once to measure the view from the two scroll bound objects. Show sets the text, recomputes
 * limits with RecalculateScroll, marks the beerman as drunk and clips layer 1. Update moves the
 * text each frame, Hide removes the clip, and every button returns to dialog 2.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
	public class BeerBoughtPopup : MonoBehaviour, IDialog
	{
		protected Button[] buttons;
		protected GameObject[] bkgs;
		protected GameObject[] scrollBounds;
		protected SpriteText text;
		protected Sprite beerman;
		
		protected IDialogController ctrl;
		
		public Trader.BeerMan selBeerman;
		public int selBeermanIndex;
		
		//Var to show
		private Vector2 start;
		private float startY;
		private float currentY;
		
		/// <summary>
		/// Touch ID being tracked; -1 means no finger is down, which lets Update start a new drag
		/// or coast.
		/// </summary>
		private int fingerID = -1;
		
		protected GameObject scrollBtn;
		
		//Var to set
		private int yMin;
		private int yHeight;
		
		private float scrollMin;
		private float scrollMax;
		
		private float btnMin;
		private float btnMax;
		
		private float speed = 0f;
		private float inertia = 0f;
		private float lastDelta = 0f;
		
		private bool scrollable = false;
		
		private float textStartY;
		private float viewH;
		private float startTextY;
		
		private float startBarScaleY;
		private float startBarPos;
		
		private float endWaitTime;
		
		
		public BeerBoughtPopup(PSSBinaryReader reader) : base(reader)
		{
			int[] n = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref buttons,ref n);
			
			n = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref bkgs,ref n);
			
			n = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref scrollBounds,ref n);
			
			text = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
			beerman = ObjectManager.Instance.GetObject<Sprite>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}
		
		public void Initialize(IDialogController ctrl)
		{
			this.ctrl = ctrl;
			gameObject.SetActiveRecursively(false);
			
			textStartY = text.localPosition.Y;
			
			currentY = textStartY;
			
			// The world positions of the two bounds are turned into touch points. The code treats
			// Y as centred on zero, adds 0.5, scales by screen height and flips to a top-down
			// pixel row. With height 544 and Y 0.25, ceil(0.75*544) is 408, so yMin is 544-408+1 =
			// 137.
			Vector3 scrollW = new Vector3(scrollBounds[0].matrix.M41,scrollBounds[0].matrix.M42,scrollBounds[0].matrix.M43);
			Vector3 scrollWH = new Vector3(scrollBounds[1].matrix.M41,scrollBounds[1].matrix.M42,scrollBounds[1].matrix.M43);
			Vector3 scrollS = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(scrollW);
			Vector3 scrollSH = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(scrollWH);
			yMin = Game.screenRect.Height - (int)FMath.Ceiling((scrollSH.Y+0.5f)*Game.screenRect.Height)+1;
			yHeight = Game.screenRect.Height - (int)FMath.Ceiling((scrollS.Y+0.5f)*Game.screenRect.Height)-yMin;
			
			scrollBtn = ObjectManager.Instance.FindByName(gameObject,"scrollBtn");
			
			startBarScaleY = scrollBtn.localScale.Y;
			startBarPos = scrollBtn.localPosition.Y;
			
			// World height of the visible window, reused for the scroll limit and for sizing the
			// bar.
			viewH = scrollW.Y - scrollWH.Y;
			startTextY = text.localPosition.Y;
			
			RecalculateScroll();
			
			buttons[1].text.Text = Localization.current["M_Ok"];
			buttons[2].text.Text = Localization.current["M_Yes"];
			buttons[3].text.Text = Localization.current["M_No"];
		}
		
		public void RecalculateScroll()
		{
			// Text bounds are taken in world space from the current text, so this must run again
			// whenever the text changes.
			Bounds boundTxt = text.GetLocalAABB();
			boundTxt.Transform(ref text.matrix);
			
			float scrollMaxY = boundTxt.max.Y-boundTxt.min.Y;
			
			scrollMin = startTextY;
			// Furthest text position is the text height minus the window height, plus twice the
			// gap between the upper bound and the text start. With text height 10, viewH 6 and gap
			// 0.5, scrollMax is scrollMin+5.
			scrollMax = scrollMin+scrollMaxY-viewH+2f*(scrollBounds[0].localPosition.Y-startTextY);
			
			// Text that fits leaves the bar at its rest position and locks scrolling at scrollMin.
			if(scrollMax <= scrollMin)
			{
				scrollable = false;
				
				scrollBtn.localPosition.Y = startBarPos;
				scrollMax = scrollMin;
			}
			else
			{
				scrollable = true;
			}
			
			// Bar length is the visible fraction of the padded text, kept between 10% and 100%.
			// Half the bar's length is removed from each end of the track so the bar stays inside
			// the window.
			float barScale = viewH/(scrollMaxY+2f*(scrollBounds[0].localPosition.Y-startTextY));
			barScale = FMath.Clamp(barScale,0.1f,1f);
			
			scrollBtn.localScale.Y = startBarScaleY*barScale;
			
			btnMin = startBarPos-viewH*0.5f+viewH*barScale*0.5f;
			btnMax = startBarPos+viewH*0.5f-viewH*barScale*0.5f;
			
			currentY = scrollMin;
			text.localPosition.Y = currentY;
		}
		
		public void Activate(){}
		public void Dactivate(){}
		public void Show()
		{
			SoundSystem.Instance.PlaySfx(SFX.Scroll);
			gameObject.SetActiveRecursively(true);
			
			// Frame index is the beerman's imageId offset by 8, the same offset BuyBeerPopup uses
			// for its portrait buttons.
			beerman.ChangeFrame3(8+selBeerman.imageId);
			
			text.Text = selBeerman.dialog;
			
			// Resets currentY to scrollMin; the next lines then set it to the stored starting Y.
			RecalculateScroll();
			
			currentY = textStartY;
			text.localPosition.Y = textStartY;
			speed = 0;
			
			// Map offers keep Yes and No and hide OK; other offers keep only OK.
			if(selBeerman.offerType == Trader.BeerManOffer.Map)
			{
				buttons[1].gameObject.SetActiveRecursively(false);
			}
			else
			{
				buttons[2].gameObject.SetActiveRecursively(false);
				buttons[3].gameObject.SetActiveRecursively(false);
			}
			
			// Marked drunk here, so BuyBeerPopup opens this popup directly the next time this
			// beerman is chosen.
			Trader.TraderManager.Instance.SetBeerManDrunk(selBeermanIndex);
			
			ObjectManager.Instance.SetLayerClip(1,new Sce.PlayStation.Core.Imaging.ImageRect(0,yMin,Game.graphics.Screen.Width,yHeight));
			
			// Same clamp and bar placement as Update, so the first frame already shows a
			// consistent bar.
			if(currentY > scrollMax)
				currentY = scrollMax;
			else if(currentY < scrollMin)
				currentY = scrollMin;
			
			
			float fade = Helpers.InverseLerp(scrollMin,scrollMax,currentY);
				
			// A fade of 0 (text at the top) puts the bar at btnMax, and a fade of 1 puts it at
			// btnMin.
			scrollBtn.localPosition.Y =	FMath.Lerp(btnMax,btnMin,fade);
			text.localPosition.Y = currentY;
			
			// Scrollable text holds still for two seconds before drifting; a touch ends the wait
			// at once.
			endWaitTime = Time.time+(scrollable? 2f : 0f);
			
			ctrl.OnBecameVisible(this);
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			ObjectManager.Instance.ClearLayerClip(1);
			
			ctrl.OnBecameInvisible(this);
		}
		
		public void Update()
		{
			//Start touch
			if(fingerID < 0 && Game.touchData.Count > 0)
			{
				// Any new touch becomes the tracked finger. The drag starts from the present
				// scroll position and clears the fling history.
				fingerID = Game.touchData[0].ID;
				start = new Vector2(Game.touchData[0].X,Game.touchData[0].Y);
				startY = currentY;
				
				inertia = 0;
				lastDelta = 0;
				
				endWaitTime = -1f;
			}
			
			if(Time.time < endWaitTime) return;
			
			if(fingerID >= 0)
			{
				int id = -1;
				for(int i = 0;i < Game.touchData.Count;++i)
				{
					if(Game.touchData[i].ID == fingerID)
					{
						id = i;
						break;
					}
				}
				
				if(id >= 0)
				{
					// Positive delta means the finger has moved up from where it went down; each
					// touch unit moves the text 22 world units.
					float delta = start.Y-Game.touchData[id].Y;

					// Inertia is a smoothed per-frame change of delta, and on release it is scaled
					// by 1000 into a coasting speed.
					inertia = FMath.Lerp(inertia,delta-lastDelta,Time.deltaTime*15.5f);
					lastDelta = delta;
					
					currentY = startY+delta*22f;

					if(Game.touchData[id].Status == Sce.PlayStation.Core.Input.TouchStatus.Up
					|| Game.touchData[id].Status == Sce.PlayStation.Core.Input.TouchStatus.Canceled)
					{
						speed = inertia*1000f;
						fingerID = -1;
					}
				}
				else
				{
					// The tracked finger is gone from the touch list, so tracking stops without a
					// fling.
					fingerID = -1;
				}
			}
			else
			{
				// With no finger down, speed eases towards 1, so a fling slows and the text then
				// creeps forward slowly; both rates are 3.
				speed = FMath.Lerp(speed,1f,Time.deltaTime*(speed > 0f?3:3));
				currentY += Time.deltaTime*speed;
			}
			
			// Clamping and moving happen only for scrollable text; otherwise currentY can drift
			// while nothing on screen changes.
			if(scrollable)
			{
				if(currentY > scrollMax)
					currentY = scrollMax;
				else if(currentY < scrollMin)
					currentY = scrollMin;
				
				
				float fade = Helpers.InverseLerp(scrollMin,scrollMax,currentY);
				
				scrollBtn.localPosition.Y =	FMath.Lerp(btnMax,btnMin,fade);
				text.localPosition.Y = currentY;
			}
		}

		public bool IsPopup()
		{
			return true;
		}
		
		public void OnLeave()
		{
			selBeerman = null;
		}
		
		//Buttons
		public void Button_OK(Button source)
		{
			ctrl.SetDialog(2);
		}
		
		public void Button_Yes(Button source)
		{
			// Yes buys the map at the beerman's own mapCost before returning.
			Trader.TraderManager.Instance.BuyMap(selBeerman.mapCost);
			ctrl.SetDialog(2);
		}
		
		public void Button_No(Button source)
		{
			ctrl.SetDialog(2);
		}
		
		public void Button_Close(Button source)
		{
			ctrl.SetDialog(2);
		}
	}
}
