/*
 * On each rendered frame, when both Camera and Material are set, pushes Displacement into the
 * material's _Distortion value and blits the camera image through that material.
 */
using UnityEngine;

namespace Classes.Core.Effects
{
	public class FishEyeEffectRenderer : MonoBehaviour
	{
		public Camera Camera;
		public float Displacement;
		public Material Material;

		private void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			if (Camera != null && Material != null)
			{
				Material.SetFloat("_Distortion", Displacement);
				Graphics.Blit(source, destination, Material);
			}
		}
	}
}
