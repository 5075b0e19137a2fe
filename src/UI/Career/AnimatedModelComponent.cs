/*
 * Plays animator states on a model, either by name or by an index into a serialized name list
 * shifted by indexOffset.
 */
using Sydenor.Backend;
using UnityEngine;

namespace Sydenor.UI.Career {
	public class AnimatedModelComponent : MonoBehaviour {
		[SerializeField]
		private Animator animator;

		[SerializeField]
		private string[] animationNames;

		[SerializeField]
		private int indexOffset;

		public void Play(int index) {
			var animationIndex = index + indexOffset;
			// Indexes out of range and blank names are ignored silently; with indexOffset -1,
			// Play(1) plays animationNames[0].
			if (animationNames == null || animationIndex < 0 || animationNames.Length <= animationIndex || animationNames[animationIndex] == null || string.IsNullOrWhiteSpace(animationNames[animationIndex])) {
				return;
			}

			animator.Play(animationNames[animationIndex]);
		}

		public void Play(string stateName) {
			animator.Play(stateName);
		}
	}
}
