// Stand-in for the backend SDK's scene component (GameSparks). Placed in the menu scene and kept
// across scene loads, it drives a UnityTimer through the game's TimerController from its Update;
// on each tick (about once a second) it fetches the signed-in player's messages, raises their
// listeners, and so marks the player as seen.
using GameSparks.Api.Messages;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks.Platforms
{
    public class GameSparksPoller : MonoBehaviour
    {
        const int OneSecond = 10000000;
        readonly TimerController controller = new TimerController();
        readonly UnityTimer timer = new UnityTimer();

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            controller.Initialize();
            timer.SetController(controller);
            timer.Initialize(OneSecond, Poll);
        }

        void Update()
        {
            controller.Update();
        }

        void Poll()
        {
            if (Backend.PlayerId == null)
                return;
            foreach (ChallengeTurnTakenMessage message in Backend.TakeMessages())
                ChallengeTurnTakenMessage.Listener?.Invoke(message);
        }
    }
}
