/*
 * Enums naming the property an animation curve drives and how its data is stored. The two target
 * enums number differently: LocalScaleX is 9 in PSSAnimationCurveDataTarget but 7 in
 * AnimatePropertyTarget, and ColorR is 16 versus 10, so values cannot be cast between them.
 */
namespace VelroNor
{
	public enum PSSAnimationCurveDataTarget
	{
		Unknown = -1,
		LocalPositionX = 0,
		LocalPositionY = 1,
		LocalPositionZ = 2,
		LocalRotationX = 3,
		LocalRotationY = 4,
		LocalRotationZ = 5,
		LocalRotationW = 6,
		RendererEnabled = 7,
		RendererCastShadows = 8,
		LocalScaleX = 9,
		LocalScaleY = 10,
		LocalScaleZ = 11,
		AnimationAnimatePhysics = 12,
		CameraOrthographicSize = 13,
		AudioSourcePitch = 14,
		LineRendererEndWidth = 15,
		ColorR = 16,
		ColorG = 17,
		ColorB = 18,
		ColorA = 19,
		frameIndex = 20,
		frameIndex_Unity = 21
	}
	
	public enum AnimatePropertyTarget
	{
		LocalPositionX = 0,
		LocalPositionY = 1,
		LocalPositionZ = 2,

		LocalRotationX = 3,
		LocalRotationY = 4,
		LocalRotationZ = 5,
		LocalRotationW = 6,

		LocalScaleX = 7,
		LocalScaleY = 8,
		LocalScaleZ = 9,

		ColorR = 10,
		ColorG = 11,
		ColorB = 12,
		ColorA = 13,
	}

	public enum AnimationCurveType
	{
		Const,
		Frames,
		Degenerated,
		Keyframes,
	}
}
