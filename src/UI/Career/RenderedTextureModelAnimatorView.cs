/*
 * Shows a 3D model inside the UI by rendering it into a RenderTexture that backs this raw image. A
 * subclass calls Setup once, as LevelUpRenderedTextureModelAnimatorView does from Initialize.
 * Setup loads the prefab and builds a scene container holding a model holder, lights and a camera,
 * and limits the camera and lights to one layer so that only the model is drawn. PlayAnimation
 * passes calls to the prefab's AnimatedModelComponent. OnDestroy releases the texture and destroys
 * the container, because neither is a child of this view.
 */
using System;
using Sydenor.Backend;
using PeldaRia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Sydenor.UI.Career {
	public class RenderedTextureModelAnimatorView : UIRawImageView {
		private AnimatedModelComponent animatedModel;
		private Camera camera;
		private Transform container;
		private Light[] lights;
		private Transform modelContainer;
		private Transform modelTransform;
		private RenderTexture renderTexture;

		protected override void OnDestroy() {
			base.OnDestroy();

			if (renderTexture) {
				renderTexture.Release();
				Destroy(renderTexture);
			}

			if (container) {
				Destroy(container.gameObject);
			}
		}

		protected void Setup(string name, string modelPath, Vector2Int textureSize, Vector3 position, Vector3 modelRotation, int layer, CameraSetup cameraSetup, LightSetup[] lightSetups) {
			// Walks the whole instantiated hierarchy so every object sits on the layer that the
			// camera and lights cull to.
			void SetLayer(Transform parentTransform) {
				parentTransform.gameObject.layer = layer;
				foreach (Transform child in parentTransform) {
					SetLayer(child);
				}
			}

			var prefab = Resources.Load<GameObject>(modelPath);
			// A missing prefab leaves the view empty: no texture, camera or model is created, and
			// animatedModel stays null.
			if (!prefab) {
				return;
			}

			// 16-bit depth buffer with 2x multisampling.
			renderTexture = new RenderTexture(textureSize.x, textureSize.y, 16, RenderTextureFormat.ARGB32) {
				antiAliasing = 2
			};

			renderTexture.Create();
			Texture = renderTexture;

			// The container and the model holder share the given name; the container's position
			// offsets the whole setup in the scene.
			container = new GameObject(name).transform;
			container.localPosition = position;

			modelContainer = new GameObject(name).transform;
			modelContainer.SetParent(container, false);
			modelContainer.localRotation = Quaternion.Euler(modelRotation);

			lights = new Light[lightSetups.Length];

			for (var i = 0; i < lightSetups.Length; i++) {
				var lightSetup = lightSetups[i];
				var light = new GameObject($"Light {i}").AddComponent<Light>();
				var lightTransform = light.transform;
				lightTransform.SetParent(container);
				light.cullingMask = 1 << layer;
				light.type = lightSetup.Type;
				light.intensity = lightSetup.Intensity;
				lightTransform.localPosition = lightSetup.Position;
				light.transform.localRotation = Quaternion.Euler(lightSetup.Rotation);
				lights[i] = light;
			}

			camera = new GameObject("Camera").AddComponent<Camera>();
			var cameraTransform = camera.transform;
			cameraTransform.SetParent(container);

			camera.clearFlags = CameraClearFlags.SolidColor;
			// A transparent clear colour leaves only the model visible over the UI behind it.
			camera.backgroundColor = Color.clear;

			camera.cullingMask = 1 << layer;
			// A field of view of 0 or less switches to an orthographic camera, and the value is
			// then not applied.
			camera.orthographic = cameraSetup.FOV <= 0;

			if (!camera.orthographic) {
				camera.fieldOfView = cameraSetup.FOV;
			}

			cameraTransform.localPosition = cameraSetup.Position;
			cameraTransform.localRotation = Quaternion.Euler(cameraSetup.Rotation);
			camera.targetTexture = renderTexture;

			modelTransform = Instantiate(prefab, modelContainer).GetComponent<Transform>();
			SetLayer(modelTransform);

			animatedModel = modelTransform.GetComponent<AnimatedModelComponent>();

			// Both the view and its raw image component are left out of raycasts, so the model
			// does not block input.
			RaycastTarget = false;
			RawImage.RawImageComponent.raycastTarget = false;
		}

		/// <summary>
		/// Relies on Setup having found the prefab and on the prefab root carrying an
		/// AnimatedModelComponent.
		/// </summary>
		public void PlayAnimation(int id) {
			animatedModel.Play(id);
		}
	}

	/// <summary>
	/// Camera parameters for Setup; an FOV of 0 or less selects an orthographic camera.
	/// </summary>
	public readonly struct CameraSetup {
		public readonly float FOV;
		public readonly Vector3 Position;
		public readonly Vector3 Rotation;

		public CameraSetup(float fov, Vector3 position, Vector3 rotation) {
			FOV = fov;
			Position = position;
			Rotation = rotation;
		}
	}

	/// <summary>
	/// Parameters for one light; position and rotation are local to the container.
	/// </summary>
	public readonly struct LightSetup {
		public readonly LightType Type;
		public readonly float Intensity;
		public readonly Vector3 Position;
		public readonly Vector3 Rotation;

		public LightSetup(LightType type, float intensity, Vector3 position, Vector3 rotation) {
			Type = type;
			Intensity = intensity;
			Position = position;
			Rotation = rotation;
		}
	}
}
