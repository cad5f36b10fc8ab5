using UnityEngine;

namespace Classes.Impl.Voxels.Core {
	/// <summary>
	/// The shape VoxelMap.EditVoxels applies: stencil 0 is a circle of the given radius (touch digging),
	/// stencil 1 a square whose half side is the radius (explosions).
	/// </summary>
	public struct VoxelStencil {
		public Vector2 center;
		public float radius;
		public bool isSquare;

		public VoxelStencil (Vector2 center, float radius, int index) {
			this.center = center;
			this.radius = radius;
			isSquare = index == 1;
		}

		public bool Covers (Vector2 p) {
			float dx = p.x - center.x, dy = p.y - center.y;
			return isSquare ? Mathf.Abs(dx) <= radius && Mathf.Abs(dy) <= radius : dx * dx + dy * dy <= radius * radius;
		}

		/// <summary>
		/// Where the stencil's border crosses an edge running along one axis from a covered end (inside) to an
		/// uncovered one (outside); centre is the stencil centre on that axis, offset the edge's distance from
		/// the centre across it. E.g. a circle of radius 0.5 at 0 crosses the edge from 0 to 1 at 0.5.
		/// </summary>
		public float Crossing (float inside, float outside, float centre, float offset) {
			float half = isSquare ? radius : Mathf.Sqrt(Mathf.Max(0f, radius * radius - offset * offset));
			return Mathf.Clamp(outside > inside ? centre + half : centre - half, Mathf.Min(inside, outside), Mathf.Max(inside, outside));
		}
	}
}
