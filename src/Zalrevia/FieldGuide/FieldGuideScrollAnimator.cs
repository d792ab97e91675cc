using UnityEngine;
using Evo.FieldGuide;

namespace Zalrevia.FieldGuide {
	/// <summary>
	/// Relays animation events to the owning scroll so its open and close sounds play in time with
	/// the animation.
	/// </summary>
	public class FieldGuideScrollAnimator : MonoBehaviour {
		/// <summary>
		/// The ScrollObject that controls the references.
		/// </summary>
		public FieldGuideScroll ScrollParent;

		public void OnScrollOpenSFX() {
			ScrollParent.OnScrollOpenSFX();
		}

		public void OnScrollCloseSFX() {
			ScrollParent.OnScrollCloseSFX();
		}
	}
}
