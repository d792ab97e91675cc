namespace Zalrevia.FieldGuide {
	/// <summary>
	/// A friend, by index in PlatformManager.Friends, that the player drags onto a lobby slot.
	/// </summary>
	public class FieldGuideFriendDraggable : FieldGuideDraggable {
		public int FriendIndex;
	}
}
