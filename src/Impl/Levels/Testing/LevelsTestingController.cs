/*
 * Holds inspector settings for testing levels: a god-mode flag, a test mode, a single chunk and a
 * chunk sequence.
 */
namespace Classes.Impl.Levels.Testing {
	using UnityEngine;
	using Classes.Core;
	using Classes.Impl.Levels.Chunks;
	using System.Collections.Generic;
	
	
	public class LevelsTestingController : SingletonBehaviour<LevelsTestingController> {
		public bool IsGodModeEnabled;
		
		
		public LevelTestMode TestMode;
		
		
		public Chunk SingleChunk;
		
		
		public List<Chunk> ChunksSequence;
		
		
		
	}
}
