/*
 * Averages the positions of up to three or four feature points, counting only inputs marked as
 * existing; the result exists only if at least one input does.
 */
using UnityEngine;


namespace Classes.Impl.Voxels.Core {
public struct FeaturePoint {

	public static FeaturePoint Average (FeaturePoint a, FeaturePoint b, FeaturePoint c) {
		FeaturePoint f;
		f.position = Vector2.zero;
		float n = 0f;
		if (a.exists) {
			f.position += a.position;
			n += 1f;
		}
		if (b.exists) {
			f.position += b.position;
			n += 1f;
		}
		if (c.exists) {
			f.position += c.position;
			n += 1f;
		}
		// For example, with a at (0,0) and c at (2,4) existing and b not, the sum is (2,4) and n
		// is 2, giving (1,2). With no existing inputs, position stays zero.
		if (n > 0f) {
			f.position /= n;
			f.exists = true;
		}
		else {
			f.exists = false;
		}
		return f;
	}

	public static FeaturePoint Average (
		FeaturePoint a, FeaturePoint b, FeaturePoint c, FeaturePoint d
	) {
		FeaturePoint f;
		f.position = Vector2.zero;
		float n = 0f;
		if (a.exists) {
			f.position += a.position;
			n += 1f;
		}
		if (b.exists) {
			f.position += b.position;
			n += 1f;
		}
		if (c.exists) {
			f.position += c.position;
			n += 1f;
		}
		if (d.exists) {
			f.position += d.position;
			n += 1f;
		}
		if (n > 0f) {
			f.position /= n;
			f.exists = true;
		}
		else {
			f.exists = false;
		}
		return f;
	}

	
	public Vector2 position;
	public bool exists;
}

}
