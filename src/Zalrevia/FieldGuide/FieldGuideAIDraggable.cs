using Core.API;

namespace Zalrevia.FieldGuide {
	/// <summary>
	/// An AI that the player drags onto a lobby slot. It is locked, and refused by the slots, while
	/// its personality is not unlocked.
	/// </summary>
	public class FieldGuideAIDraggable : FieldGuideDraggable {
		public AIDifficulty Difficulty;
		public AIPersonality Personality;

		public bool Locked {
			get { return !PlatformManager.Instance.IsAIPersonalityUnlocked(Personality); }
		}
	}
}
