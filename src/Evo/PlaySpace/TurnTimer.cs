using UnityEngine;

namespace Evo.PlaySpace
{
    /// <summary>
    /// The local player's turn clock in an online match: when it runs out, the player leaves the
    /// match for inactivity and the others play on with the AI in the seat.
    /// </summary>
    public class TurnTimer : EvoBehavior
    {
        public float TimeLeft { get; private set; }
        public bool IsRunning { get; private set; }

        public void StartTimer(float seconds)
        {
            TimeLeft = seconds;
            IsRunning = seconds > 0f;
        }

        public void OnLocalPlayerTookTurn()
        {
            IsRunning = false;
        }

        private void Update()
        {
            if (!IsRunning)
            {
                return;
            }
            TimeLeft -= Time.deltaTime;
            if (TimeLeft <= 0f)
            {
                IsRunning = false;
                PlatformManager.Instance.LeaveMatch(true);
            }
        }
    }
}
