/*
 * A credits dialog that opens with a widening animation and then lets the player drag the text,
 * which keeps moving with inertia after release. Initialize records rest positions and turns two
 * bound markers into a screen clip band. Show resets scrolling and starts the open animation,
 * which Update advances until EndShow clips layer 1 to that band and tells the controller the
 * dialog is visible. While scrolling, currentY is held within scrollMin..scrollMax and mirrored
 * onto the scroll bar's position.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace VelroNor
{
	public class CreditsPopup : MonoBehaviour, IDialog
	{
		protected Button[] buttons;
		protected GameObject[] bkgs;
		protected GameObject[] scrollBounds;
		protected SpriteText text;
		
		protected IDialogController ctrl;
		
		// finger tracking
		private int fingerID = -1;
		/// <summary>
		/// Touch point and text offset at the moment the current drag began. The drag's movement is
		/// measured from these.
		/// </summary>
		private Vector2 start;
		private float startY;
		private float speed = 0.0f;
		/// <summary>
		/// Smoothed per-frame change of the drag delta. It becomes the scroll speed on release.
		/// </summary>
		private float inertia = 0.0f;
		private float lastDelta = 0.0f;
		
		private float currentY;
		
		/// <summary>
		/// Screen-pixel top row and height of the visible text band, used as layer 1's clip
		/// rectangle.
		/// </summary>
		private int yMin;
		private int yHeight;
		
		protected GameObject scrollBtn;
		private float scrollMin;
		private float scrollMax;
		private float btnMin;
		private float btnMax;
		/// <summary>
		/// False when the text fits within the view. In that case Update leaves the text and bar in
		/// place.
		/// </summary>
		private bool scrollable;
		
		private float textStartY;
		private float viewH;
		
		private float startTextY;
		
		private float startBarScaleY;
		private float startBarPos;
		
		private float startLX;
		private float startRX;
		private float elapsedShow = 0.0f;
		
		private bool showing;
		
		/// <summary>
		/// X positions of the side pieces at the start of the open animation, set by Show.
		/// </summary>
		private float smallLX;
		private float smallRX;
		
		/// <summary>
		/// Drag input is ignored until this time after opening. A new touch sets it to -1, so input
		/// resumes at once.
		/// </summary>
		private float endWaitTime;
		
		public CreditsPopup (PSSBinaryReader reader) : base (reader)
		{
			int[] ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<Button>(ref buttons, ref ids);
			
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref bkgs, ref ids);
			
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref scrollBounds, ref ids);
			
			text = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad ()
		{
			base.AwakeFromLoad ();
		}
		
		public void Initialize(IDialogController ctrl)
		{
			this.ctrl = ctrl;
			gameObject.SetActiveRecursively(false);
			
			// Rest X positions of the two side pieces, which are the end points of the open
			// animation.
			startLX = bkgs[1].localPosition.X;
			startRX = bkgs[2].localPosition.X;
			
			textStartY = text.localPosition.Y;
			currentY = textStartY;
			
			// get touch ypos
			Vector3 wsQuadarel, wsCapital;
			// The markers' world positions are read from the translation row of their matrices, so
			// those matrices must already be current.
			wsQuadarel.X = scrollBounds[0].matrix.M41;
			wsQuadarel.Y = scrollBounds[0].matrix.M42;
			wsQuadarel.Z = scrollBounds[0].matrix.M43;
			wsCapital.X = scrollBounds[1].matrix.M41;
			wsCapital.Y = scrollBounds[1].matrix.M42;
			wsCapital.Z = scrollBounds[1].matrix.M43;
			
			Vector3 tsUpper = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(wsQuadarel);
			Vector3 tsLower = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(wsCapital);
			
			// Touch Y is mapped to screen rows with (y + 0.5) * height and then flipped so rows
			// count from the top. With a height of 544, a second marker at 0.25 and a first at
			// -0.25 give yMin 137 and yHeight 271.
			yMin = Game.screenRect.Height - (int)FMath.Ceiling((tsLower.Y + 0.5f)*Game.screenRect.Height)+1;
			yHeight = (Game.screenRect.Height - (int)FMath.Ceiling((tsUpper.Y + 0.5f)*Game.screenRect.Height)) - yMin;
			
			scrollBtn = ObjectManager.Instance.FindByName(gameObject, "scrollBtn");
			startBarScaleY = scrollBtn.localScale.Y;
			startBarPos = scrollBtn.localPosition.Y;
			
			// World-space distance between the two markers, which is the height of text visible at
			// once.
			viewH = wsQuadarel.Y - wsCapital.Y;
			
			startTextY = text.localPosition.Y;
			
			RecalculateScroll();
		}
		
		public void RecalculateScroll()
		{
			// World-space text height, from the text's bounding box transformed by its own matrix.
			Bounds bounds = text.GetLocalAABB();
			bounds.Transform(ref text.matrix);
			
			float textHeight = bounds.max.Y - bounds.min.Y;
			
			scrollMin = startTextY;
			// The range covers the text beyond the view plus twice the gap between the first
			// marker and the text's starting Y. Example: text 30, view 10 and gap 1 give scrollMax
			// = scrollMin + 22.
			scrollMax = scrollMin + textHeight - viewH + 2.0f*(scrollBounds[0].localPosition.Y - startTextY);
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
			
			// The bar is sized to the visible share of the content, clamped between 10% and full
			// size. With the numbers above, 10 / 32 gives 0.3125.
			float scale = viewH / (textHeight + 2.0f*(scrollBounds[0].localPosition.Y - startTextY));
			scale = FMath.Clamp(scale, 0.1f, 1.0f);
			scrollBtn.localScale.Y = startBarScaleY*scale;
			
			// These limits keep the resized bar inside a track that is viewH tall and centred on
			// the bar's starting position.
			btnMin = startBarPos - viewH*0.5f + viewH*scale*0.5f;
			btnMax = startBarPos + viewH*0.5f - viewH*scale*0.5f;
			
			// Resets scrolling to the start of the range.
			currentY = scrollMin;
			text.localPosition.Y = currentY;
		}
		
		public void Activate()
		{
			
		}
		
		public void Dactivate()
		{
			
		}
		
		public void UpdateShow(float delta)
		{
			elapsedShow += delta;
			// elapsedShow runs from 0 to 1. Passing 1 clamps it and ends the show phase.
			if(elapsedShow > 1.0f)
			{
				elapsedShow = 1.0f;
				showing = false;
			}
			
			bkgs[1].localPosition.X = FMath.Lerp(smallLX, startLX, elapsedShow);
			bkgs[1].RecalcMatrix();
			
			bkgs[2].localPosition.X = FMath.Lerp(smallRX, startRX, elapsedShow);
			bkgs[2].RecalcMatrix();
			
			// get screen pos
			Vector3 wsLeft = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bkgs[1].Position);
			Vector3 wsRight = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bkgs[2].Position);
			
			// The side pieces' screen X positions define layer 2's horizontal clip, so content
			// outside them stays hidden as they move apart.
			int ax = (int)FMath.Ceiling((wsLeft.X + 0.5f)*Game.screenRect.Width)+1;
			int bx = (int)FMath.Ceiling((wsRight.X + 0.5f)*Game.screenRect.Width);
			
			int width = bx - ax;
			
			ObjectManager.Instance.SetLayerClip(2, new ImageRect(ax, 0, width, Game.screenRect.Height));
			
			if(!showing)
			{
				// On the last step the layer 2 clip is removed and EndShow runs, since showing is
				// now false.
				ObjectManager.Instance.ClearLayerClip(2);
				
				EndShow();
			}
		}
		
		public void Show()
		{
			RecalculateScroll();
			
			currentY = textStartY;
			text.localPosition.Y = textStartY;
			speed = 0.0f;
			
			gameObject.SetActiveEnabled(true);
			
			for(int i=0; i<3; i++) bkgs[i].SetActiveRecursively(true);
			
			// Worked example: with startLX -10 and bkgs[0] at X 0, smallLX is -6.5, so the left
			// piece moves from -6.5 out to -10 during the show.
			smallLX = startLX + (bkgs[0].localPosition.X - startLX)*0.35f;
			smallRX = startRX + (bkgs[0].localPosition.X - startRX)*0.35f;
			
			elapsedShow = 0.0f;
			
			showing = true;
			
			// Applies the first frame at once, so the pieces start at their small positions before
			// the next Update.
			UpdateShow(0.0f);
		}
		
		public void EndShow()
		{
			// Layer 1 is clipped to the text band from Initialize, across the full screen width.
			ObjectManager.Instance.SetLayerClip(1, new ImageRect(0, yMin, (int)Game.graphics.Screen.Width, yHeight));
			
			gameObject.SetActiveRecursively(true);
			
			if(currentY > scrollMax) currentY = scrollMax;
			else if(currentY < scrollMin) currentY = scrollMin;
			float time = Helpers.InverseLerp(scrollMin, scrollMax, currentY);
			scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, time);
			text.localPosition.Y = currentY;
			
			// When the text can scroll, dragging and coasting wait two seconds after opening
			// unless a touch begins sooner.
			endWaitTime = Time.time + (scrollable ? 2.0f : 0.0f);
			
			ctrl.OnBecameVisible(this);
		}
		
		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			ObjectManager.Instance.ClearLayerClip(1);
			ctrl.OnBecameInvisible(this);
		}
		
		public bool IsPopup()
		{
			return false;
		}
		
		public void OnLeave()
		{
			
		}
		
		public void Update()
		{
			if(showing)
			{
				// The open animation advances at twice real time, so it lasts half a second.
				UpdateShow(Time.deltaTime*2.0f);
			}
			else
			{
				// check if finger is down
				if(fingerID < 0 && Game.touchData.Count > 0)
				{
					// Only the first touch in the list starts a drag. Its ID is then followed even
					// if the list order changes.
					fingerID = Game.touchData[0].ID;
					start = new Vector2(Game.touchData[0].X, Game.touchData[0].Y);
					startY = currentY;
					inertia = 0.0f;
					lastDelta = 0.0f;
					endWaitTime = -1.0f;
				}
				
				if(Time.time < endWaitTime)
					return;
				
				// update position
				if(fingerID >= 0)
				{
					int ti = -1;
					for(int i=0; i<Game.touchData.Count; i++)
					{
						if(Game.touchData[i].ID == fingerID)
						{
							ti = i;
							break;
						}
					}
					
					if(ti >= 0)
					{
						// delta is how far the finger has moved up in touch units. The text moves
						// 22 world units per unit, so a move of 0.1 shifts currentY by 2.2.
						float delta = start.Y - Game.touchData[ti].Y;
						
						inertia = FMath.Lerp(inertia, delta - lastDelta, Time.deltaTime*15.5f);
						lastDelta = delta;
						currentY = startY + delta*22.0f;
						
						// check if finger get up
						if(Game.touchData[ti].Status == TouchStatus.Up || Game.touchData[ti].Status == TouchStatus.Canceled)
						{
							// Release turns the smoothed per-frame change into a scroll speed,
							// scaled by 1000.
							speed = inertia*1000.0f;
							
							fingerID = -1;
						}
					}
					else
					{
						// The tracked finger is gone from the list, so the drag ends and the
						// current speed carries on.
						fingerID = -1;
					}
				}
				else
				{
					// continue scrolling
					speed = FMath.Lerp(speed, 1.0f, Time.deltaTime * (speed > 0.0f ? 3 : 3));
					// With no finger down, speed eases toward 1 at a rate of 3 per second. A fling
					// therefore slows down, and the text then keeps creeping forward at 1 unit per
					// second until it is clamped at scrollMax.
					currentY += Time.deltaTime*speed;
				}
				
				// When not scrollable, currentY can still change, but the text and bar are not
				// moved.
				if(scrollable)
				{
					if(currentY > scrollMax) currentY = scrollMax;
					else if(currentY < scrollMin) currentY = scrollMin;
					
					float time = Helpers.InverseLerp(scrollMin, scrollMax, currentY);
					scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, time);
					text.localPosition.Y = currentY;
				}
			}
		}
		
		/// <summary>
		/// Closing returns to the main buttons dialog through the controller.
		/// </summary>
		public void Button_Credits_Close(Button source)
		{
			ctrl.SetDialog((int)MenuDialog.MainButtons);
		}
	}
}
