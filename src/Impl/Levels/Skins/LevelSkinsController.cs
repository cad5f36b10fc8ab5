/*
 * Chooses and applies a LevelSkin for each level whenever level setup starts. An entry in
 * LevelsExclusiveSkins for the level number wins; otherwise the child LevelSkin components are
 * cycled, each covering LevelsPerSkin consecutive levels.
 */
namespace Classes.Impl.Levels.Skins {
	using UnityEngine;
	using Classes.Core;
	using System.Linq;
	using System.Collections.Generic;
		
		public class LevelSkinsController : SingletonBehaviour<LevelSkinsController> {
			
			[System.Serializable]
			public class LevelExclusiveSkin{
				public LevelSkin Skin;
				public int LevelNumber;
			}
											/// <summary>
											/// Материал камней
											/// </summary>
							public Material RockMaterial;
						
						
											/// <summary>
											/// Материал песка
											/// </summary>
							public Material SandMaterial;
							
							public int LevelsPerSkin = 5;
							
							public List<LevelSkin> Skins { get; private set; }
							
							
							public LevelSkin GetSkinForLevel(int levelNumber){
								// The first matching entry wins if a level number appears twice.
								var exclusiveSkin = LevelsExclusiveSkins.FirstOrDefault(skin => skin.LevelNumber == levelNumber);
								if (exclusiveSkin != null)
									return exclusiveSkin.Skin;
								
								// Integer division groups levels and Repeat wraps past the last
								// skin: with 5 per skin and 3 skins, level 12 gives 2, the third
								// skin, while level 17 gives 3, wrapped to 0. LevelsPerSkin must
								// be nonzero.
								var skinIndex = levelNumber / LevelsPerSkin;
									skinIndex = (int)Mathf.Repeat(skinIndex, Skins.Count);
								
								return Skins[skinIndex];
							}
							
							public LevelSkin CurrentSkin { get; private set; }
							
							public void ApplySkin(LevelSkin s){
								this.CurrentSkin = s;
								s.Apply(SandMaterial, RockMaterial);
							}
							
							public void UpdateCurrentLevelSkin(){
								ApplySkin(GetSkinForLevel(LevelsController.Instance.CurrentLevelNumber));
							}
							
							public Texture DefaultRockTexture;
							public Texture DefaultSandTexture;
							
							
							public List<LevelExclusiveSkin> LevelsExclusiveSkins;
							
							private void Awake(){
								// Only active children are collected, in hierarchy order, which
								// sets the cycle order; Skins stays null until Awake runs.
								Skins = new List<LevelSkin>(GetComponentsInChildren<LevelSkin>());
								
								GameMessenger.AddEventListener(Level.LevelSetupStartedEN, UpdateCurrentLevelSkin);
							}
			
		}
}
