/*
 * Contract for a keyframe animation that is started, stopped, updated and identified by id.
 */
using Sce.PlayStation.Core;

namespace VelroNor {
	public interface IAnimateKeyFrame
	{
		void Start ();
		void Stop ();
		bool Update ();

		int GetId();
	}
}
