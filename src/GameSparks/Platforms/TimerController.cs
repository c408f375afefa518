/*
 * Drives GameSparks timers from elapsed wall-clock time. Each TimerController.Update measures the
 * UTC ticks since its previous Update and passes that count to every registered UnityTimer. Each
 * timer adds the count up and fires its callback once the total passes its interval. A timer joins
 * the controller through SetController and leaves it through Stop. The controller's Initialize
 * must run first, or the first Update sees every tick since year one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;

namespace GameSparks.Platforms
{
    public class TimerController
    {
        private long timeOfLastUpdate = 0;
        private List<IControlledTimer> timers = new List<IControlledTimer>();

        public TimerController()
        {
        }

        public void Initialize()
        {
            timeOfLastUpdate = DateTime.UtcNow.Ticks;
        }

        public void Update()
        {
            // Ticks are 100-nanosecond units. Adding the delta to timeOfLastUpdate is the same as
            // storing this reading.
            long timeSinceLastUpdate = DateTime.UtcNow.Ticks - timeOfLastUpdate;

            timeOfLastUpdate += timeSinceLastUpdate;

            // The loop runs over a copy, so a callback may add or stop a timer, its own included.
            foreach (IControlledTimer timer in timers.ToArray())
            {
                timer.Update(timeSinceLastUpdate);
            }
        }

        public void AddTimer(IControlledTimer timer)
        {
            timers.Add(timer);
        }

        public void RemoveTimer(IControlledTimer timer)
        {
            timers.Remove(timer);
        }
    }

    public class UnityTimer : IControlledTimer, IGameSparksTimer
    {
        private Action callback = null;
        private int interval = 0;
        private long elapsedTicks = 0;
        private bool running = false;
        TimerController controller = null;

        public UnityTimer()
        {
        }

        public void SetController(TimerController controller)
        {
            this.controller = controller;
            this.controller.AddTimer(this);
        }

        public void Initialize(int interval, Action callback)
        {
            this.callback = callback;
            this.interval = interval;
            this.running = true;
        }

        public void Trigger()
        {

        }

        public void Stop()
        {
            running = false;
            callback = null;
            controller.RemoveTimer(this);
        }

		public void Update(long ticks)
		{
			if (running)
			{
				elapsedTicks += ticks;

				// Fires at most one callback per Update even when several intervals have passed,
				// and the rest stays in elapsedTicks. With interval 500 and 1200 ticks
				// accumulated, this fires once and leaves 700, which fires again on the next
				// Update.
				if (elapsedTicks > interval)
				{
					elapsedTicks -= interval;

					if (callback != null)
						callback.Invoke();
				}
			}
		}
    }
}
