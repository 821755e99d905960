/*
 * Contracts for buttons, dialogs, the dialog controller and scenes. Game drives IScene:
 * OnInitialize runs once at startup for each registered scene, OnLeave and OnEnter run on
 * switches, and OnUpdate and OnRender run each frame. Name is the key that ChangeScene looks up,
 * so it must be unique among registered scenes. The controller addresses dialogs by int ids.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor {
public interface IButton
{
	void OnFocusOn ();
	void OnFocusOff ();
	void OnClick ();
	void OnBegin (ref Vector2 v, int fingerId);
	void OnMoved (ref Vector2 v);
	void OnEnded (ref Vector2 v);
	bool HitTest (ref Vector2 v);
	bool IsButtonEnabled ();
	float GetOrder ();
}

public interface IDialog
{
	void Initialize (IDialogController ctrl);
	void Activate ();
	void Dactivate ();
	void Show ();
	void Hide ();
	void Update ();
	bool IsPopup ();
	void OnLeave ();
}

public interface IDialogController
{
	void OnBecameVisible (IDialog dlg);
	void OnBecameInvisible (IDialog dlg);
	void SetDialog (int dialog);
	void PushDialog (int dialog);
	void PopDialog ();
	void HideDialog (int dialog);
	int LastDialog { get; }
	int NewDialog { get; }
	T GetDialog<T> (int dialog) where T : class;
}

public interface IScene
{
	string Name{ get; }
	void OnInitialize ();
	void OnEnter ();
	void OnLeave ();
	void OnPause ();
	void OnResume ();
	void OnTerminate ();
	void OnUpdate ();
	void OnRender ();
	void OnHandleEvent (SceneEventArgs args);
}

public delegate void InvokeDelegate (object param);
public delegate void AnimateInvokeHandler (int id, object param);
public delegate void AnimateEventHandler (int id);
}
