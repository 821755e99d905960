/*
 * A scrollable market price list. The constructor resolves buttons, scenery, a heading row, a
 * count-prefixed list of rows, two position markers and two load texts. Initialize stacks the rows
 * at a fixed height below the top marker and derives the scroll range, the touch band, the screen
 * clip rectangle and the scrollbar thumb size. Show fills the rows from the trader's price list
 * and clips layer 1 to the list. Update turns drags into a target offset in currentY;
 * scroll.localPosition eases toward it. A press picks a row and a release on it opens the buy/sell
 * popup.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace VelroNor
{
	//---------------------------------------------------------------------
	// Structure that defines the info in a market list
	//---------------------------------------------------------------------
	public struct MarketListItem
	{
		public GameObject		dot;
		public GameObject[]		lines;
		public SpriteText[]		texts;

		/// <summary>
		/// Reads the dot id, then the line ids, then the text ids. Every line in the row is then
		/// given one new Material built from the first line's material, so the row carries its own
		/// material for colouring.
		/// </summary>
		public void Load( PSSBinaryReader reader )
		{
			int[]	ids;
			
			dot = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref lines, ref ids);
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<SpriteText>(ref texts, ref ids);
			if (lines != null && lines.Length > 0)
			{
				Material	clonedMaterial;
				
				clonedMaterial = new Material(lines[0].material);
				for (int i = 0; i < lines.Length; ++i)
				{
					lines[i].SetMaterial(clonedMaterial);
					lines[i].SetRendererEnabled(true);
				}
			}
		}
	}

	//---------------------------------------------------------------------
	// Screen of the market price list
	//---------------------------------------------------------------------
	public class Market : MonoBehaviour, IDialog
	{
		protected TraderGame		ctrl;
		protected Button[]			buttons;
		protected GameObject[]		scenery;
		protected MarketListItem[]	items;
		protected MarketListItem	heading;

		protected GameObject		minListPos;
		protected GameObject		maxListPos;

		protected SpriteText		numCarts;
		protected SpriteText		kgs;

		protected GameObject		scroll;

		protected int				yMin;
		protected int				yHeight;

		public Trader.Quest			currentQuest = null;

		Vector2						pos = new Vector2();
		protected Vector2			minBkgPos = new Vector2();
		protected Vector2			maxBkgPos = new Vector2();
		Vector2						start = new Vector2();
		
		Vector2						touchArea = new Vector2();
		
		protected float				height;

		protected Vector4			oddColor;
		protected Vector4			evenColor;
		protected Vector4			selColor;
 
		protected List<Trader.PriceListItem>
									priceList;

		protected GameObject		scrollBtn;
		int							fingerID = -1;

		Vector2						speed = Vector2.Zero;
		Vector2						inertia = Vector2.Zero;
		Vector2						lastDelta = Vector2.Zero;
		Vector2						currentY = Vector2.Zero;
		int							selected = -1;

		float						btnMin;
		float						btnMax;
		float						viewH;
		float						startBarScaleY;
		float						startBarPos;

		/// <summary>
		/// Reads in serialized order: buttons, scenery, heading, item count and rows, two markers,
		/// then the cart and weight texts. The scroll object is the grandparent of the first row's
		/// first text, which requires at least one row. Moving it moves the whole list.
		/// </summary>
		public Market( PSSBinaryReader reader ) : base(reader)
		{
			int				count;
			int[]			ids;
			
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<Button>(ref buttons, ref ids);
			ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref scenery, ref ids);

			heading.Load(reader);
			count = reader.ReadInt32();
			items = new MarketListItem[count];
			for (int i = 0; i < count; ++i)
				items[i].Load(reader);
			minListPos = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
			maxListPos = ObjectManager.Instance.GetObject<GameObject>(reader.ReadInt32());
			scroll = items[0].texts[0].parent.parent;
			
			numCarts = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
			kgs = ObjectManager.Instance.GetObject<SpriteText>(reader.ReadInt32());
		}

		public void Initialize( IDialogController ctrl )
		{
			Vector3		min;
			Vector3		max;
			float		y;
			float		bkgHeight;
			int			totElements;
			float		totHeight;
			float		overHeight;
			Vector3		point1;
			Vector3		point2;
			
			this.ctrl = ctrl as TraderGame;
			min = minListPos.matrix.TransformPoint(Vector3.Zero);
			max = maxListPos.matrix.TransformPoint(Vector3.Zero);
			
			// Rows hang downward from the top marker: the heading sits at max.Y and each item one
			// height (1.2) lower. Example: max.Y = 5 puts the heading at 5, item 0 at 3.8 and item
			// 1 at 2.6.
			y = max.Y;
			
			float fact = 1.0f;
			height = 1.2f * fact;
			heading.texts[0].parent.localPosition.Y = y;
			heading.texts[0].parent.localScale = Vector3.One * fact;
			y -= height;
			for (int i = 0; i < items.Length; ++i)
			{
				items[i].texts[0].parent.localPosition.Y = y;
				items[i].texts[0].parent.localScale = Vector3.One * fact;
				
				y -= height;
			}

			int		visibleItems;
			
			// Counts whole rows that fit between the markers below the heading. Example: max.Y 5
			// and min.Y -4 give (5 - 1.2 + 4) / 1.2 = 6.5, so 6. The value is capped at
			// items.Length - 1 because it is used as an index next.
			visibleItems = (int)((max.Y - height - min.Y) / height);
			if (visibleItems >= items.Length)
				visibleItems = items.Length - 1;
			
			// min and max are reused here as the top of the first row and the bottom of the last
			// visible row. Their difference is the visible list height.
			min.Y = items[0].texts[0].parent.localPosition.Y;
			max.Y = items[visibleItems].texts[0].parent.localPosition.Y - height;
			
			bkgHeight = min.Y - max.Y;
			totElements = items.Length;
			totHeight = totElements * height;
			// The distance the list can scroll. Example: 20 rows give 24; with a visible height of
			// 8.4 that leaves 15.6. It is zero when all rows fit.
			overHeight = totHeight - bkgHeight;
			if (overHeight < 0.0f)
				overHeight = 0.0f;
			
			// The list's top and bottom become touch coordinates for the press band. (p + 0.5) *
			// Height converts them to pixels, and subtracting from the screen height flips the
			// axis. This yields the clip rectangle's top and height used in Show.
			point1 = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(min);
			point2 = ObjectManager.Instance.ButtonsCamera.WorldToTouchPoint(max);
			touchArea.X = point1.Y;
			touchArea.Y = point2.Y;
			yMin = Game.screenRect.Height - (int)FMath.Ceiling((point2.Y + 0.5f) * Game.screenRect.Height) + 1;
			yHeight = Game.screenRect.Height - (int)FMath.Ceiling((point1.Y + 0.5f) * Game.screenRect.Height) - yMin;
			
			minBkgPos.X = 0.0f;
			minBkgPos.Y = 0.0f;
			maxBkgPos.X = 0.0f;
			// Scrolling spans Y from 0 to overHeight. X is held at 0, so horizontal drags are
			// clamped away.
			maxBkgPos.Y = overHeight;
			
			currentY = Vector2.Zero;

			GameObject		bkg;
			bkg = ObjectManager.Instance.FindByName(gameObject, "scrollBkg");

			scrollBtn = ObjectManager.Instance.FindByName(gameObject, "scrollBtn");
			
			// The bar background and thumb are scaled by the camera's orthographic size relative
			// to 15.
			bkg.localScale.Y *= (ObjectManager.Instance.ButtonsCamera.orthographicSize / 15.0f);
			scrollBtn.localScale.Y *= (ObjectManager.Instance.ButtonsCamera.orthographicSize / 15.0f);
			
			// The thumb's scale and position are captured after scaling; RecalculateScroll works
			// from these values, so it must come after.
			startBarScaleY = scrollBtn.localScale.Y;
			startBarPos = scrollBtn.localPosition.Y;
			viewH = bkgHeight;
			RecalculateScroll();
			
			oddColor = Color.White;
			evenColor = Color.TransparentWhite;
			selColor = Color.Red;
			// Every row starts deselected, which applies the alternating row colours.
			for ( int i = 0; i < items.Length; ++i )
				SelectItem(i, false);

			gameObject.SetActiveRecursively(false);
		}

		/// <summary>
		/// The thumb fraction is visible height over total height, clamped to 0.1–1. btnMin and
		/// btnMax are the thumb-centre limits, half a thumb inside the bar ends. Example: 8.4 / 24
		/// = 0.35. With startBarPos 0 that gives btnMin -2.73 and btnMax 2.73.
		/// </summary>
		public void RecalculateScroll()
		{
			float		totHeight;
			float		thumbH;
			
			totHeight = items.Length * height;
			thumbH = viewH / totHeight;
			thumbH = FMath.Clamp(thumbH, 0.1f, 1.0f);
			scrollBtn.localScale.Y = startBarScaleY * thumbH;
			btnMin = startBarPos - viewH * 0.5f + viewH * thumbH * 0.5f;
			btnMax = startBarPos + viewH * 0.5f - viewH * thumbH * 0.5f;
		}

		public void Activate()
		{
			if (ctrl.LastDialog == (int)GameDialogs.Town)
			{
				// Runs only on the first entry from Town. The flag is set before the popup opens,
				// so the tutorial appears once.
				if (!Trader.TraderManager.Instance.IsTutorialFinished(Trader.Tutorials.MarketStart))
				{
					Trader.TraderManager.Instance.SetTutorialFinished(Trader.Tutorials.MarketStart);
					ctrl.GetDialog<TutorialPopup>(GameDialogs.TutorialPopup).Setup(4, Trader.Tutorials.Market);
					ctrl.SetDialog((int)GameDialogs.TutorialPopup);
				}
			}
		}
		public void Dactivate() {}
		
		/// <summary>
		/// Recolours the row's first line. Deselecting restores the stripe: even indices get
		/// oddColor (white), odd ones evenColor. It clears selected whichever row is passed.
		/// </summary>
		public void SelectItem( int sel, bool state )
		{
			if (state)
			{
				items[sel].lines[0].material._color = selColor;
				selected = sel;
			}
			else
			{
				items[sel].lines[0].material._color = (sel & 1) == 0 ? oddColor : evenColor;
				selected = -1;
			}
		}
		
		public void Show()
		{
			gameObject.SetActiveRecursively(true);
			ctrl.EnableBackround(true);
			ctrl.EnableTilebar(true);
			currentQuest = Trader.TraderManager.Instance.CurrentPlace.Market.GetQuest();
			if (currentQuest == null)
			{
				buttons[1].gameObject.SetActiveRecursively(false);
			}
			ObjectManager.Instance.SetLayerClip(1, new ImageRect(0, yMin, Game.graphics.Screen.Width, yHeight));
			priceList = Trader.TraderManager.Instance.PriceList;
			// Loops over priceList.Count, so the list must not be longer than items. The row index
			// doubles as the Goods value.
			for ( int i = 0; i < priceList.Count; ++i )
			{
				items[i].texts[0].Text = priceList[i].name;
				
				if (priceList[i].isAvailable)
				{
					items[i].texts[1].Text = priceList[i].price.ToString();
					items[i].texts[2].Text = priceList[i].sellPrice.ToString();
				}
				else
				{
					// An unavailable good shows N/A as its buy price. Its sell price still appears
					// when isGoodAvailablePL reports the good for that index.
					items[i].texts[1].Text = Localization.current["M_N/A"];
					if ( Trader.TraderManager.Instance.isGoodAvailablePL((Trader.Goods)i) )
						items[i].texts[2].Text = priceList[i].sellPrice.ToString();
					else
						items[i].texts[2].Text = Localization.current["M_N/A"];
				}
				items[i].texts[3].Text = priceList[i].youHave.ToString();
				items[i].texts[4].Text = priceList[i].avgPrice.ToString();
			}
			UpdateLoad();

			speed.Y = 0;
			// Snaps the target to a row multiple, rounding up unless within 0.1 above one. Example
			// with height 1.2: 2.5 gives floor(3.6 / 1.2) = 3, so 3.6. 2.45 gives floor(2.958) =
			// 2, so 2.4. The scroll is then set directly, without easing.
			currentY.Y = FMath.Floor((currentY.Y + height - 0.1f) / height) * height;
			scroll.localPosition.X = FMath.Clamp(currentY.X, minBkgPos.X, maxBkgPos.X);
			scroll.localPosition.Y = FMath.Clamp(currentY.Y, minBkgPos.Y, maxBkgPos.Y);
			
			float lerp;
			// Offset 0 (top) places the thumb at btnMax and full offset places it at btnMin.
			lerp = Helpers.InverseLerp(minBkgPos.Y, maxBkgPos.Y, scroll.localPosition.Y);
			scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, lerp);
			
			ctrl.OnBecameVisible(this);
		}
		
		public void UpdateLoad()
		{
			numCarts.Text = Trader.TraderManager.Instance.CurrentPlayer.Carts.ToString();
			kgs.Text = string.Format(Localization.current["M_X/XKg"],
				Trader.TraderManager.Instance.CurrentPlayer.Load,
				Trader.TraderManager.Instance.CurrentPlayer.GetMaximumLoad());
		}

		public void Hide()
		{
			gameObject.SetActiveRecursively(false);
			ctrl.OnBecameInvisible(this);
			// Removes the clip that Show set on layer 1.
			ObjectManager.Instance.ClearLayerClip(1);
		}

		public bool IsPopup() {  return false; }
		
		public void OnLeave()
		{
			currentQuest = null;
		}
	
		/// <summary>
		/// Stops any fling before opening the popup for the good whose index matches the row.
		/// </summary>
		public void ClickItem( int sel )
		{
			SoundSystem.Instance.PlaySfx(SFX.Click);
			
			speed.X = 0.0f;
			speed.Y = 0.0f;
			ctrl.GetDialog<SellBuyGoodsPopup>(GameDialogs.SellBuyGoodsPopup).SetGoods((Trader.Goods)sel);
			ctrl.SetDialog((int)GameDialogs.SellBuyGoodsPopup);
		}
		
		public void Update()
		{
			// Button colliders are restarted with the buttons camera every frame.
			for ( int i = 0; i < buttons.Length; ++i )
			{
				buttons[i].collider.Start(ObjectManager.Instance.ButtonsCamera);
			}

			if (!ObjectManager.Instance.AnyButtonFocused())
			{
				// A new press is taken only when no finger is tracked and the first touch has just
				// gone down.
				if (fingerID < 0 && Game.touchData.Count > 0 && Game.touchData[0].Status == TouchStatus.Down)
				{
					if (Game.touchData[0].Y > touchArea.X && Game.touchData[0].Y < touchArea.Y)
					{
						Vector3		test;
						Vector3		worldPos;
						int			item;
						
						// The normalized touch becomes screen pixels with Y flipped, then world
						// space.
						test = new Vector3(
							(Game.touchData[0].X + 0.5f) * Game.screenRect.Width,
							Game.screenRect.Height - (Game.touchData[0].Y + 0.5f) * Game.screenRect.Height, 0.0f);
						ObjectManager.Instance.ButtonsCamera.ScreenToWorldPoint(ref test, out worldPos);
						// The row index comes from the touch's world Y plus the first row's
						// position and the scroll offset, divided by the row height. A row is
						// selectable only if the good is available here or the player holds some.
						item = (int)((worldPos.Y + items[0].texts[0].parent.localPosition.Y + scroll.localPosition.Y) / height);
						if ( item >= 0 && item < items.Length && (Trader.TraderManager.Instance.isGoodAvailablePL((Trader.Goods)item) || Trader.TraderManager.Instance.CurrentPlayer.GetQuantityOf((Trader.Goods)item) > 0))
						{
							SelectItem(item, true);
						}
					}
					// Tracking starts even outside the band, so a drag anywhere scrolls. X is
					// negated so that lastDir.X comes out as current minus start.
					fingerID = Game.touchData[0].ID;
					
					start = new Vector2(-Game.touchData[0].X, Game.touchData[0].Y);
					pos.X = scroll.localPosition.X;
					pos.Y = scroll.localPosition.Y;
					currentY = pos;
					inertia = Vector2.Zero;
					lastDelta = Vector2.Zero;
				}
				if (fingerID >= 0)
				{
					int		fingerIndex;
					
					fingerIndex = -1;
					for ( int i = 0; i < Game.touchData.Count; ++i )
					{
						if ( Game.touchData[i].ID == fingerID )
						{
							fingerIndex = i;
							break;
						}
					}
					if (fingerIndex >= 0)
					{
						Vector2		delta;
						Vector2		lastDir;
						
						delta = new Vector2(-Game.touchData[fingerIndex].X, Game.touchData[fingerIndex].Y);
						lastDir = start - delta;
						// Moving more than about 0.022 touch units (squared 0.0005) drops the
						// selection, so a drag never counts as a click.
						if (selected >= 0 && lastDir.LengthSquared() > 0.0005f)
						{
							SelectItem(selected, false);
						}
						
						// inertia is a smoothed per-frame movement. On release it becomes the
						// fling speed.
						inertia = Vector2.Lerp(inertia, lastDir - lastDelta, Time.deltaTime * 15.5f);
						lastDelta = lastDir;

						// The target is the offset at press plus the drag, scaled by 22 vertically
						// and 37.4 horizontally. Dragging upward lowers touch Y, which raises the
						// offset.
						currentY = pos + new Vector2(lastDir.X * 22.0f * 1.7f, lastDir.Y * 22.0f);
						
						if (Game.touchData[fingerIndex].Status == TouchStatus.Up
							|| Game.touchData[fingerIndex].Status == TouchStatus.Canceled)
						{
							speed = inertia * 1000.0f;
							fingerID = -1;
							// A row still selected at release is clicked, then deselected.
							if (selected >= 0)
							{
								ClickItem(selected);
								SelectItem(selected, false);
							}
						}
					}
					else
					{
						// The tracked finger vanished without an Up, so tracking stops and any
						// selection is dropped.
						fingerID = -1;
						if (selected >= 0)
							SelectItem(selected, false);
					}
				}
				else
				{
					// Fling speed decays toward zero; below 1 either way the list stops and snaps
					// to a whole row.
					speed = Vector2.Lerp(speed, Vector2.Zero, Time.deltaTime * 3.0f);
					currentY += Time.deltaTime * speed;
					if (FMath.Abs(speed.Y) < 1.0f)
					{
						speed.Y = 0;
						currentY.Y = FMath.Floor((currentY.Y + height - 0.1f) / height) * height;
					}
				}
			}
			else
			{
				// While a button has focus, the list drops its selection and stops any fling.
				if (selected >= 0)
					SelectItem(selected, false);

				speed.X = 0;
				speed.Y = 0;
			}
			
			// The scroll eases toward the clamped target. currentY itself is not clamped, so a
			// drag can pull past the ends while the list stays in range.
			scroll.localPosition.X = FMath.Lerp(scroll.localPosition.X, FMath.Clamp(currentY.X, minBkgPos.X, maxBkgPos.X), Time.deltaTime * 5.0f);
			scroll.localPosition.Y = FMath.Lerp(scroll.localPosition.Y, FMath.Clamp(currentY.Y, minBkgPos.Y, maxBkgPos.Y), Time.deltaTime * 5.0f);

			float lerp;
			lerp = Helpers.InverseLerp(minBkgPos.Y, maxBkgPos.Y, scroll.localPosition.Y);
			scrollBtn.localPosition.Y = FMath.Lerp(btnMax, btnMin, lerp);
		}

		public void Button_Quest( Button source )
		{
			// The fifth-wagon scenery and the quest button are hidden before the quest popup opens
			// with Market as its caller.
			HideWagon();
			HideQuestButton();
			ctrl.GetDialog<QuestPopup>(GameDialogs.QuestPopup).SetCaller(currentQuest, GameDialogs.Market);
			ctrl.SetDialog((int)GameDialogs.QuestPopup);
		}
		
		public void Button_Back( Button source )
		{
			gameObject.SetActiveRecursively(false);
			ctrl.SetDialog((int)GameDialogs.Town);
		}

		public void HideQuestButton()
		{
			buttons[1].gameObject.SetActiveRecursively(false);
		}

		public void HideWagon()
		{
			scenery[2].SetActiveRecursively(false);
		}
	}
}
