using System;
using UnityEngine;

namespace Classes.Core.Utils.Voxels
{
	/// <summary>
	/// One sample of a voxel map: filled (sand) or empty, at a position in the map's local space.
	/// xEdge and yEdge tell where the outline crosses the edge to the next voxel to the right (an x
	/// coordinate) and the next one up (a y coordinate); they only mean something while the two ends
	/// of that edge differ in state.
	/// </summary>
	[Serializable]
	public class Voxel
	{
		public bool state;
		public Vector2 position;
		public float xEdge;
		public float yEdge;

		/// <summary>A filled voxel with no crossing on its edges.</summary>
		public Voxel(Vector2 position)
		{
			state = true;
			this.position = position;
			xEdge = position.x;
			yEdge = position.y;
		}

		public void CopyFrom(Voxel other)
		{
			state = other.state;
			position = other.position;
			xEdge = other.xEdge;
			yEdge = other.yEdge;
		}
	}
}
