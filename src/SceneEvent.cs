/*
 * Two scene events, fade-in and fade-out finished, valued 0 and 1.
 */
namespace VelroNor
{
	public enum SceneEvent
	{
		FadeInFinished,
		FadeOutFinished,
	}
}
