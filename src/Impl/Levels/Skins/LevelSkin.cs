/*
 * Holds one visual theme and writes it into the shared sand and rock materials plus the gameplay
 * camera's background color. A missing sand or rock texture falls back to the defaults on
 * LevelSkinsController.
 */
namespace  Classes.Impl.Levels.Skins {
	using UnityEngine;
	using Classes.Core.States;
	
	public class LevelSkin : MonoBehaviour {
		//Material colors:
		public Color SandColor;
		public Color RockColor;
		
		//Material textures:
		public Texture SandTexture;
		public Texture RockTexture;
		
		//Layout properties:
		public float RockLayoutPower = 0.42f;
		public float RockTextureScale = 5.6f;
		
		
		//Other colors:
		public Color BackgroundColor;
		
		
		
		public void Apply(Material sandMaterial, Material rockMaterial){
			GameplayController.Instance.Camera.backgroundColor = BackgroundColor;
			
			//sand:
				sandMaterial.SetColor("_MainColor", SandColor);
				sandMaterial.SetTexture ("_LayoutTexture", SandTexture != null ? SandTexture : LevelSkinsController.Instance.DefaultSandTexture);
			
			
			//rock:
				rockMaterial.SetTextureScale("_LayoutTexture", new Vector2(RockTextureScale, RockTextureScale));
				rockMaterial.SetFloat("_LayoutTexturePower", RockLayoutPower);
				rockMaterial.SetColor("_MainColor", RockColor);
				rockMaterial.SetTexture("_LayoutTexture", RockTexture != null ? RockTexture : LevelSkinsController.Instance.DefaultRockTexture);
			
		}
		
		
		
	}
}
