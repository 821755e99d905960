/*
 * Shows a scrolling help text inside a clipped window, with a scroll bar that follows the text.
 * Initialize reads the world positions of the two scrollBounds markers and turns them into a pixel
 * band used for layer clipping. It also centres the bar and its background between the markers and
 * stretches them to that height, then RecalculateScroll sets the scroll range from the text's
 * height. Show resets the text to the top and turns on the clip; Update then moves the text by
 * drag, by release inertia or by a slow drift, clamps it and copies the position onto the bar.
 * Initialize must run before Show or Update, since they use the ranges it fills.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;

namespace VelroNor
{
	/// <summary>
	/// Help popup.
	/// </summary>
	public class HelpPopup : MonoBehaviour, IDialog
	{
		#region Variables
		protected Button[] buttons;

		protected GameObject[] bkgs;
		
		protected GameObject[] scrollBounds;
		
		protected SpriteText text;

		protected IDialogController ctrl;

		/// <summary>
		/// Touch position and text Y saved when the tracked finger went down; every drag is
		/// measured from these, not from the previous frame.
		/// </summary>
		private Vector2 start;
		private float startY;
		private float currentY;

		/// <summary>
		/// Top pixel row and pixel height of the clip band that Show passes for layer 1, filled in
		/// by Initialize.
		/// </summary>
		private int yMin;
		private int yHeight;
		
		/// <summary>
		/// ID of the touch being followed, or -1 when no finger is tracked.
		/// </summary>
		private int fingerID = -1;
		
		private float speed = 0.0f;
		private float inertia = 0.0f;
		private float lastDelta = 0.0f;

		/// <summary>
		/// Until Time.time reaches this, Update moves nothing, so the text holds still for a moment
		/// after Show.
		/// </summary>
		private float endWaitTime;
		#endregion
		
		protected GameObject scrollBtn;
		
		/// <summary>
		/// Range of text Y; scrollMax equals scrollMin when the text fits the window.
		/// </summary>
		float scrollMin;
		
		float scrollMax;
		
		/// <summary>
		/// Bar Y positions for the two ends of the scroll range; the bar is lerped from btnMax to
		/// btnMin as the text scrolls.
		/// </summary>
		float btnMin;
		
		float btnMax;
		
		bool scrollable;
		
		float textStartY;
		
		float viewH;
		
		float startTextY;
		
		float startBarScaleY;
		
		float startBarPos;

		#region Constructor
		public HelpPopup(PSSBinaryReader reader) : base(reader)
		{
			int[] refs = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref buttons, ref refs);
			
			refs = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref bkgs, ref refs);
			
			refs = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects(ref scrollBounds, ref refs);
			
			text = (SpriteText)ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
		}
		
		public override void AwakeFromLoad()
		{
			base.AwakeFromLoad();
		}

		public void Initialize (IDialogController ctrl)
		{
			this.ctrl = ctrl;
			
			gameObject.SetActiveRecursively(false);
			
			textStartY = text.localPosition.Y;
			currentY = textStartY;
			
			// scrolling bounds
			Vector3 bbMin;
			
			bbMin.X = scrollBounds[0].matrix.M41;
			bbMin.Y = scrollBounds[0].matrix.M42;
			bbMin.Z = scrollBounds[0].matrix.M43;

			Vector3 bbMax;
			
			bbMax.X = scrollBounds[1].matrix.M41;
			bbMax.Y = scrollBounds[1].matrix.M42;
			bbMax.Z = scrollBounds[1].matrix.M43;
			
			// In float arithmetic the divide and multiply cancel to (bbMax.Y - bbMin.Y +
			// lineSpacing), so the second bound becomes bbMax.Y + lineSpacing - 0.2, one text line
			// beyond the marker less a small margin.
			bbMax.Y = bbMin.Y + (((bbMax.Y - bbMin.Y + text.lineSpacing) / text.lineSpacing) * text.lineSpacing) - 0.2f;
			scrollBounds[1].RecalcMatrix();
			
			Vector3 sc1 = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bbMin);
			Vector3 sc2 = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(bbMax);
			
			// (Y + 0.5) * Height turns the touch coordinate into pixels, and subtracting from
			// Height flips the row direction; with Height 544 and sc2.Y 0.25 this gives 544 - 408
			// + 1 = 137.
			yMin = Game.screenRect.Height - (int) FMath.Ceiling((sc2.Y + 0.5f) * Game.screenRect.Height) + 1;
			// Height of the band is the pixel row of the other marker minus yMin.
			yHeight =  Game.screenRect.Height - (int) FMath.Ceiling((sc1.Y + 0.5f) * Game.screenRect.Height) - yMin;
			
			
			scrollBtn = ObjectManager.Instance.FindByName(gameObject, "scrollBtn");
			// Centres the bar halfway between the two markers.
			float bX = bbMin.Y + (bbMax.Y - bbMin.Y) * 0.5f;
			scrollBtn.localPosition.Y = bX;
			
			Bounds diffBounds = scrollBtn.mesh.GetLocalAABB();
			diffBounds.Transform(ref scrollBtn.matrix);
			
			float height2 =  diffBounds.max.Y - diffBounds.min.Y;
			// Ratio of the marker distance to the bar's current world height, so after scaling the
			// bar spans the whole window; a distance of 10 and a height of 2 give a factor of 5.
			float div2 = (bbMin.Y - bbMax.Y) / height2;
			 
			scrollBtn.localScale.Y *= div2;
			scrollBtn.RecalcMatrix();
			
			// Same centring and stretching for the bar background, so bar and track start out the
			// same size.
			GameObject scrollBox = ObjectManager.Instance.FindByName(gameObject, "scrollBkg");
			bX = bbMin.Y + (bbMax.Y - bbMin.Y) * 0.5f;
			scrollBox.localPosition.Y = bX;
				
			diffBounds = scrollBox.mesh.GetLocalAABB();
			diffBounds.Transform(ref scrollBox.matrix);
			
			height2 =  diffBounds.max.Y - diffBounds.min.Y;
			div2 = (bbMin.Y - bbMax.Y) / height2;
			
			scrollBox.localScale.Y *= div2;
			scrollBox.RecalcMatrix();
			
			// Full-length scale and centre of the bar, kept as the reference that
			// RecalculateScroll shrinks from.
			startBarScaleY = scrollBtn.localScale.Y;
			startBarPos = scrollBtn.localPosition.Y;
			
			viewH = bbMin.Y - bbMax.Y;
			startTextY = text.localPosition.Y;
	
			RecalculateScroll();
		}
		
		/// <summary>
		/// Can be rerun after the text changes; it always puts the text back at the top.
		/// </summary>
		public void RecalculateScroll()
		{
			// recalculate text bounds
			
			Bounds textBounds = text.GetLocalAABB();
			textBounds.Transform(ref text.matrix);
			float height = textBounds.max.Y - textBounds.min.Y;
			
			scrollMin = startTextY;
			// The range runs from the start Y to where the text's end meets the window, padded by
			// twice the gap between the top marker and the text start; start 0, height 40, viewH
			// 10 and a gap of 1 give scrollMax 32.
			scrollMax = scrollMin + height - viewH + 2 * (scrollBounds[0].localPosition.Y - startTextY);
			// Text that fits the window gets no range: the bar is parked at its centre and
			// scrollMax is pinned to scrollMin.
			if (scrollMax <= scrollMin) 
			{
				scrollable = false;
				scrollBtn.localPosition.Y = startBarPos;
				scrollMax = scrollMin;
			}
			else 
			{
				scrollable = true;
			}
			
			// Bar length is the visible share of the padded text, clamped to 10–100 %; viewH 10
			// over 40 + 2 gives about 0.24.
			float div = viewH / (height + 2 *  (scrollBounds[0].localPosition.Y - startTextY));
			div = FMath.Clamp(div, 0.1f, 1.0f);
			scrollBtn.localScale.Y = startBarScaleY * div;
			// Keeps the shortened bar inside the track: centre ± (viewH - bar length) / 2, widened
			// by 0.4; with viewH 10 and div 0.24 this is about ±4.2.
			btnMin = startBarPos - viewH * 0.5f + viewH * div * 0.5f - 0.4f;
			btnMax = startBarPos + viewH * 0.5f - viewH * div * 0.5f + 0.4f;
			
			currentY = scrollMin;
			text.localPosition.Y = currentY;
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
			gameObject.SetActiveRecursively(true);
			
			currentY = scrollMin;
			text.localPosition.Y = currentY;
			
			speed = 0;
			
			// Drawing on layer 1 is limited to the window band so text outside it is hidden; Hide
			// clears the clip.
			ObjectManager.Instance.SetLayerClip(1, new ImageRect(0, yMin, Game.graphics.Screen.Width, yHeight));
			
			// Scrollable text waits 2 seconds before drifting; a touch in Update cancels the wait.
			endWaitTime = Time.time + (scrollable ? 2.0f : 0f);
			
			ctrl.OnBecameVisible(this);
			
			// Same clamp and bar mapping as Update, so the bar starts at btnMax with the text at
			// the top.
			if (currentY > scrollMax)
	           currentY = scrollMax;
	        else if (currentY < scrollMin)
	           currentY = scrollMin;
	
	        float d = Helpers.InverseLerp(scrollMin, scrollMax, currentY);
	        scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, d);
	        text.localPosition.Y = currentY;
		}

		public void Hide ()
		{
			gameObject.SetActiveRecursively(false);
			
			ObjectManager.Instance.ClearLayerClip(1);
			
			ctrl.OnBecameInvisible(this);
		}
		#endregion
		
		#region IUpdatable
		public void Update()
		{
			// A touch is picked up only when none is tracked, and only the first entry in the
			// touch list.
			if (fingerID < 0 && Game.touchData.Count > 0) 
			{
				fingerID = Game.touchData[0].ID;
				start.X = Game.touchData[0].X;
				start.Y = Game.touchData[0].Y;
				startY = currentY;
				
				inertia = 0;
				lastDelta = 0;
				
				// Set to -1 so the wait check below lets the drag through at once.
				endWaitTime = -1f;
			}
			
			// During the wait both drag and drift are skipped.
			if (Time.time < endWaitTime) return;
			
			
			if (fingerID >= 0)
			{
				int index = -1;
				for (int i = 0; i < Game.touchData.Count; ++i) 
				{
					if (Game.touchData[i].ID == fingerID) 
					{
						index = i;
						break;
					}
				}
				if (index >= 0)
				{
					// Distance from the drag start, start.Y minus the current Y, in touch units.
					float delta = start.Y - Game.touchData[index].Y;
					// Inertia is the smoothed per-frame change of delta, moving a 15.5 × deltaTime
					// share toward the newest step each frame (about 0.26 at 60 fps).
					inertia = FMath.Lerp(inertia, delta - lastDelta, Time.deltaTime * 15.5f);
					lastDelta = delta;
					
					// Position is set from the drag start, scaled by 22: a delta of 0.1 moves the
					// text 2.2 units.
					currentY = startY + delta * 22;
					
					if (Game.touchData[index].Status == TouchStatus.Up || Game.touchData[index].Status == TouchStatus.Canceled)
					{
						// On release the smoothed step becomes a speed in units per second: a step
						// of 0.005 gives 5.
						speed = inertia * 1000;

						fingerID = -1;
					}
				}
				else 
				{
					// The finger is gone from the touch list, so tracking stops without giving the
					// text any speed.
					fingerID = -1;
				}
			}
			else
			{
				// With no finger, speed eases toward 1 at a rate of 3 × deltaTime, so a fling dies
				// out and the text keeps creeping toward scrollMax at about 1 unit per second.
				speed = FMath.Lerp(speed, 1, Time.deltaTime * (speed > 0 ? 3 : 3));
	             currentY += Time.deltaTime * speed;
			}
			
			// When not scrollable, currentY still changes but text and bar are not moved.
			if (scrollable)
			{	
				if (currentY > scrollMax)
		           currentY = scrollMax;
		        else if (currentY < scrollMin)
		           currentY = scrollMin;
		
		        // d is 0 at scrollMin, putting the bar at btnMax, and 1 at scrollMax, putting it
		        // at btnMin.
		        float d = Helpers.InverseLerp(scrollMin, scrollMax, currentY);
		        scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, d);
		        text.localPosition.Y = currentY;
			}
		}
		
		public void OnLeave ()
		{
		}
		#endregion
		
		#region IDialog implementation
		public bool IsPopup ()
		{
			return false;
		}
		#endregion
		
		#region Public methods
		public void Button_Back(Button source)
		{
			ctrl.SetDialog(Town.TID_MAP);
		}
		#endregion
	}
}
