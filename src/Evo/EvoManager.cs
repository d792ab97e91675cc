using Core.API;
using UnityEngine;

namespace Evo
{
    /// <summary>
    /// Holds the game in play. It belongs to the scene it was made in, so outside the game scene
    /// EvoAPI is null.
    /// </summary>
    public class EvoManager : MonoBehaviour
    {
        public EvoApi EvoAPI;
        public bool IsGameInitialized;

        private static EvoManager _instance;
        public static EvoManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("EvoManager").AddComponent<EvoManager>();
                }
                return _instance;
            }
        }

        private void Awake()
        {
            _instance = this;
        }

        // The game scene's part, set by its PlaySpaceController.
        public PlaySpace.PlaySpaceController PlaySpaceController;
        public GameController GameController;
        public int LocalPlayerIndex;
    }
}
