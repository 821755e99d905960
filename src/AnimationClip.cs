/*
 * Declares the curve contract that maps a time to a value and can clone itself, plus callbacks for
 * clip events and clip completion.
 */
namespace VelroNor
{
	public interface IAnimationCurve
	{
		float Evaluate(float time);
		IAnimationCurve CloneCurve();
	}

	public delegate void AnimationClipEventDelegate(AnimationEvent evt);
	public delegate void AnimationClipFinishedDelegate(AnimationClip clip);
}
