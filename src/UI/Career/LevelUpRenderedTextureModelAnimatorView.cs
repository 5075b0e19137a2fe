/*
 * Configures the base view to render the LevelUp prefab from Resources into an 800 by 800 texture
 * on layer 23, with a perspective camera at field of view 60 and two directional lights, the
 * second at zero intensity.
 */
using UnityEngine;

namespace Sydenor.UI.Career {
	public class LevelUpRenderedTextureModelAnimatorView : RenderedTextureModelAnimatorView {
		protected override void Initialize() {
			base.Initialize();

			Setup("LevelUp Animated Model", "AnimatedObjects/LevelUp/LevelUp", new Vector2Int(800, 800),
				new Vector3(-150, 0, 0),
				new Vector3(0, 90, 0),
				23,
				new CameraSetup(60, new Vector3(2.61f, -0.295f, 0f), new Vector3(0, 270, 0)),
				new[] {
					new LightSetup(LightType.Directional, 1f, new Vector3(1, 10, -1), new Vector3(34.012104f, 278.27997f, 280.0625f)),
					new LightSetup(LightType.Directional, 0f, new Vector3(1, 10, -1), new Vector3(60, 260, 260)),
				}
			);
		}
	}
}
