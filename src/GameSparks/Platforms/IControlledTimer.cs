using GameSparks.Core;
using GameSparks.RT;

namespace GameSparks.Platforms
{
	/// <summary>
	/// A timer driven from outside, advanced by elapsed ticks each frame.
	/// </summary>
	public interface IControlledTimer : IGameSparksTimer {
		/// <summary>
		/// Called each frame with the number of ticks since the last update
		/// </summary>
		void Update(long ticks);
	}
}
