/*
 * A clickable UI element that tints its background on focus and forwards clicks by reflection to a
 * receiver method. The reading constructor resolves most linked objects at once, but it keeps the
 * collider id until AwakeFromLoad, which also registers the button with ObjectManager. Init must
 * then supply the camera, receiver and method before Click is used.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using System.Reflection;


namespace VelroNor
{
	public class Button : MonoBehaviour
	{
		private int _screenColliderId;
		
		public GameObject bkg;
		public SpriteText text;
		public ScreenCollider collider;
		public GameObject[] objs;
		public Animation anim;
		
		protected string command;
		protected MethodInfo method;
		protected object receiver;
		
		protected Vector4 normalColor, focusColor;
		
		private GameObject _arrow;
		
		
		public string Command
		{
			get { return command; }
		}
		
		public Button()
		{
			
		}
		
		public Button(PSSBinaryReader reader) : base(reader)
		{
			int bkg_id = reader.ReadInt32();
			bkg = ObjectManager.Instance.GetObject<GameObject>(bkg_id);
			
			int text_id = reader.ReadInt32();
			text = ObjectManager.Instance.GetObject<SpriteText>(text_id);
			
			_screenColliderId = reader.ReadInt32();
			
			anim = ObjectManager.Instance.GetObject<Animation>(reader.ReadInt32());
			
			command = reader.ReadString();
			
			int[] ids = reader.ReadInt32Array();
			ObjectManager.Instance.GetObjects<GameObject>(ref objs, ref ids);
			
			// A new Material built from the current one is set on the background before the shader
			// and colors change. The focus color is the normal color with R, G and B multiplied by
			// 0.7 and alpha left unchanged.
			bkg.SetMaterial(new Material(bkg.material));
			bkg.material.SetShader(ShaderType.UnlitAlphaOpacity);
			normalColor = bkg.material.color;
			focusColor = normalColor;
			focusColor.R *= 0.7f;
			focusColor.G *= 0.7f;
			focusColor.B *= 0.7f;
			
			// Each animated button starts its clip at its own random time within the clip length,
			// and its speed is offset from a base of 0.2.
			if(anim != null)
			{
				anim[anim.clip.name].time = Game.RandomFloatRange(anim.clip.length);
				anim[anim.clip.name].speed = 0.2f + Game.RandomFloatRange(0.3f);
			}
		}
		
		/// <summary>
		/// Unlike SetFocusColor, this derives the focus color from the given color: every component
		/// is multiplied by 0.7, then alpha is reset to 1. For example, (1, 0.5, 0, 1) gives (0.7,
		/// 0.35, 0, 1).
		/// </summary>
		public void SetNormalFocusColor(ref Vector4 color)
		{
			normalColor = color;
			focusColor = color * 0.7f;
			focusColor.A = 1.0f;
			if(bkg.material != null)
				bkg.material.color = color;
		}
		
		/// <summary>
		/// Applies the color to gameObject's material, while SetNormalFocusColor and the focus
		/// handlers write to bkg's material.
		/// </summary>
		public void SetNormalColor(Vector4 color)
		{
			normalColor = color;
			gameObject.material.color = color;
		}
		
		public void SetFocusColor(Vector4 color)
		{
			focusColor = color;
		}
		
		/// <summary>
		/// The child named arrow is looked up once and cached. If no such child exists, later calls
		/// search again and change nothing.
		/// </summary>
		public void EnableArrow(bool state)
		{
			if(_arrow == null)
				_arrow = ObjectManager.Instance.FindByName(gameObject, "arrow");
			
			if(_arrow != null)
				_arrow.SetActiveRecursively(state);
		}
		
		public override void AwakeFromLoad ()
		{
			collider = ObjectManager.Instance.GetObject<ScreenCollider>(_screenColliderId);
			
			ObjectManager.Instance.AddButton(this);
		}
		
		/// <summary>
		/// Must run after AwakeFromLoad, since the collider it starts is resolved there.
		/// </summary>
		public void Init(Camera cam, object receiver, MethodInfo mi)
		{
			collider.Start(cam);
			this.receiver = receiver;
			method = mi;
		}
		
		public bool IsButtonEnabled
		{
			get { return enabled && gameObject.active; }
		}
		
		public bool HitTest(ref Vector2 point)
		{
			return collider.IsInside(ref point);
		}
		
		/// <summary>
		/// Disabling dims the background to half alpha and pauses the animation. Enabling restores
		/// the alpha stored in normalColor.
		/// </summary>
		public void SetActive(bool state)
		{
			if(state)
			{
				bkg.material._color.A = normalColor.A;
				enabled = true;
				if(anim != null) anim.Resume();
			}
			else
			{
				bkg.material._color.A = 0.5f;
				enabled = false;
				if(anim != null) anim.Pause();
			}
		}
		
		/// <summary>
		/// The receiver method is called with this button as its only argument. Any exception from
		/// the call is written to the console and not rethrown.
		/// </summary>
		public void Click()
		{
			try
			{
				method.Invoke(receiver, new object[]{this});
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.ToString());
			}
		}
		
		/// <summary>
		/// Focus plays the click sound, switches to focusColor and pauses the animation until
		/// OnFocusOff resumes it.
		/// </summary>
		public void OnFocusOn()
		{
			SoundSystem.Instance.PlaySfx(SFX.Click);
			bkg.material.color = focusColor;
			if(anim != null) anim.Pause();
		}
		
		public void OnFocusOff()
		{
			bkg.material.color = normalColor;
			if(anim != null) anim.Resume();
		}
		
		public void OnBegin()
		{
			
		}
		
		public void OnEnded()
		{
			
		}
	}
}
