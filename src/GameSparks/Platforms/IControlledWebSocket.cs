/*
 * Declares a web socket whose open, close, error and message events can be raised by calling code,
 * with an integer socket id.
 */
using GameSparks.Core;
using GameSparks.RT;

namespace GameSparks.Platforms
{
	public interface IControlledWebSocket : IGameSparksWebSocket {
		void TriggerOnClose();

		void TriggerOnOpen();

		void TriggerOnError(string message);

		void TriggerOnMessage(string message);
		
		bool Update();

		int SocketId {get;}
	}
}
