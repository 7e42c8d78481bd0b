/*
 * Road edge geometry. The owner-to-destination centre line is offset by edgeWidth to each side in
 * the XZ plane to form a quad. GetCoreRoadRectangle moves each corner to where the quad's sides
 * cross the sides of neighbouring edges at each end, and can then even out the two sides. Width,
 * lanes, sidewalk width and genFlag sync to the mirror edge like the base properties.
 */
using UnityEngine;
using System;

[Serializable]
public class GraphEdge_Road : GraphEdge {

	#region Local Property backing
	[HideInInspector] public bool _genFlag;
	[HideInInspector] public float _edgeWidth;
	[HideInInspector] public float _edgeSidewalkWidth;
	[HideInInspector] public int _edgeLanes;

	#endregion
    
	#region Edge-state Value Proxies

	public float edgeWidth {
		get {
			return _edgeWidth;
		}
		set {
			if (value == _edgeWidth) {
				return;
			}

			_edgeWidth = value;


			OnPropertyValChanged();
		}
	}

	public float edgeSidewalkWidth {
		get {
			return _edgeSidewalkWidth;
		}
		set {
			if (value == _edgeSidewalkWidth) {
				return;
			}

			_edgeSidewalkWidth = value;


			OnPropertyValChanged();
		}
	}

	public int edgeLanes {
		get {
			return _edgeLanes;
		}
		set {
			if (value == _edgeLanes) {
				return;
			}

			_edgeLanes = value;


			OnPropertyValChanged();
		}
	}

	public bool genFlag {
		get {
			return _genFlag;
		}
		set {
			if (value == _genFlag) {
				return;
			}

			_genFlag = value;


			OnPropertyValChanged();
		}
	}

	#endregion

	/// <summary>
	/// Road fields are copied only from an exact GraphEdge_Road, into backing fields, so no sync is
	/// sent back.
	/// </summary>
	public override void Sync(GraphEdge conn) {
		base.Sync(conn);

		if (conn.GetType() == typeof(GraphEdge_Road)) {
			_genFlag = ((GraphEdge_Road)conn).genFlag;
		
			_edgeWidth = ((GraphEdge_Road)conn).edgeWidth;
			_edgeLanes = ((GraphEdge_Road)conn).edgeLanes;
			_edgeSidewalkWidth = ((GraphEdge_Road)conn).edgeSidewalkWidth;
		}
	}

	/// <summary>
	/// Gets the road quad of this edge before any intersection trimming.
	/// </summary>
	/// <returns>
	/// start = outbound
	/// end = inbound
	/// </returns>
	public RoadQuad GetUnmodifiedRoadQuad() {

		var r = new RoadQuad();

		// Origin-side points fill the in fields and destination-side points fill the out fields.
		GetRoadEdge_CCWSide (out r.inCCW, out r.outCCW);
		GetRoadEdge_CWSide (out r.inCW, out r.outCW);

		return r;
	}

	public RoadQuad GetCoreRoadRectangle(bool performTrimming, bool allowIntersectionFiltering=true) {
		var r = GetUnmodifiedRoadQuad ();
		// The weld limit is the cube of the quad's diagonal, compared against squared distances; a
		// 10-unit diagonal allows corners within about 31.6 units (sqrt of 1000).
		var maxWeld = Mathf.Pow(Vector3.Distance(r.outCW, r.inCCW), 3); 

		var mirrorEdge = this.GetMirrorEdge () as GraphEdge_Road;
 
		RoadQuad ccwRd, cwRd, ccwRd_m, cwRd_m;

		if (allowIntersectionFiltering) {
			ccwRd = 	(owner.GetClockwiseEdge_Filter (this, null) as GraphEdge_Road).GetUnmodifiedRoadQuad();
			cwRd = (owner.GetCounterClockwiseEdge_Filter (this, null) as GraphEdge_Road).GetUnmodifiedRoadQuad ();

			ccwRd_m = 	(destination.GetCounterClockwiseEdge_Filter (mirrorEdge, null) as GraphEdge_Road).GetUnmodifiedRoadQuad();
			cwRd_m = (destination.GetClockwiseEdge_Filter (mirrorEdge, null) as GraphEdge_Road).GetUnmodifiedRoadQuad ();
		} else {
			ccwRd = (owner.GetClockwiseEdge (this) as GraphEdge_Road).GetUnmodifiedRoadQuad ();
			cwRd = (owner.GetCounterClockwiseEdge (this) as GraphEdge_Road).GetUnmodifiedRoadQuad ();

			ccwRd_m = (destination.GetCounterClockwiseEdge (mirrorEdge) as GraphEdge_Road).GetUnmodifiedRoadQuad ();
			cwRd_m = (destination.GetClockwiseEdge (mirrorEdge) as GraphEdge_Road).GetUnmodifiedRoadQuad ();
		}

		var mod = new RoadQuad ();
		// Each corner becomes the crossing of one side of this quad with the facing side of a
		// neighbouring quad. If the lines are parallel or the crossing is past the weld limit, the
		// unmodified corner is kept.
		if (!GetIntersectionPoint (r.outCW, r.inCW, ccwRd.inCCW, ccwRd.outCCW, maxWeld, out mod.inCW)) {
			mod.inCW = r.inCW;
		}
		if (!GetIntersectionPoint (r.outCCW, r.inCCW, cwRd.inCW, cwRd.outCW, maxWeld, out mod.inCCW)) {
			mod.inCCW = r.inCCW;
		}

		if (!GetIntersectionPoint (r.inCW, r.outCW, ccwRd_m.inCW, ccwRd_m.outCW, maxWeld, out mod.outCW)) {
			mod.outCW = r.outCW;
		}

		if (!GetIntersectionPoint (r.inCCW, r.outCCW, cwRd_m.inCCW, cwRd_m.outCCW, maxWeld, out mod.outCCW)) {
			mod.outCCW = r.outCCW;
		}	

		if (!performTrimming) {
			return mod;
		}

		var distCW = Vector3.Distance (r.outCW, mod.inCW);
		var distCCWI = Vector3.Distance (r.outCCW, mod.inCCW);

		var distCW_m = Vector3.Distance (r.inCW, mod.outCW);
		var distCCW_m = Vector3.Distance (r.inCCW, mod.outCCW);

		// The longer side is pulled back along its line to the shorter length, so both corners at
		// this end sit the same distance from the far end. With 8 and 12, the 12 side is cut to 8.
		if (distCW < distCCWI) {
			mod.inCCW = Vector3.MoveTowards (r.outCCW, mod.inCCW, distCW);
		} else if (distCCWI < distCW) {
			mod.inCW = Vector3.MoveTowards (r.outCW, mod.inCW, distCCWI);
		}

		if (distCW_m < distCCW_m) {
			mod.outCCW = Vector3.MoveTowards (r.inCCW, mod.outCCW, distCW_m);
		} else if (distCCW_m < distCW_m) {
			mod.outCW = Vector3.MoveTowards (r.inCW, mod.outCW, distCCW_m);
		}

		return mod;
	}

	/// <summary>
	/// Gets the clockwise side of the road, offset from origin and destination by the edge width.
	/// </summary>
	/// <param name="originPt">Road side point at the origin.</param>
	/// <param name="destPt">Road side point at the destination.</param>
	public void GetRoadEdge_CWSide(out Vector3 originPt, out Vector3 destPt) {
		var dest = destination.position;
		var owner = this.owner.position;
		var dir = dest - owner;
		// (dz, 0, -dx) turns the direction 90° clockwise seen from above, and the reversed
		// direction is turned the other way, so both points land on the same side. Owner (0,0,0),
		// destination (0,0,10) and width 5 give (5,0,0) and (5,0,10).
		var normDir = new Vector3(dir.z, 0, -dir.x);
		normDir.Normalize();
		normDir *= this.edgeWidth;

		var backwardDir = owner - dest;
		var revNormDir = new Vector3(-backwardDir.z, 0, backwardDir.x);
		revNormDir.Normalize();
		revNormDir *= this.edgeWidth;

		originPt = owner + normDir;
		destPt = dest + revNormDir;

	}

	/// <summary>
	/// Gets the counter-clockwise side of the road, offset from origin and destination by the edge width.
	/// </summary>
	/// <param name="originPt">Road side point at the origin.</param>
	/// <param name="destPt">Road side point at the destination.</param>
	public void GetRoadEdge_CCWSide(out Vector3 originPt, out Vector3 destPt) {
		var dest = destination.position;
		var owner = this.owner.position;
		var dir = dest - owner;
		// Mirror of the clockwise side; the same example gives (-5,0,0) and (-5,0,10), so the road
		// spans twice edgeWidth.
		var normDir = new Vector3(-dir.z, 0, dir.x);
		normDir.Normalize();
		normDir *= this.edgeWidth;

		var backwardDir = owner - dest;
		var revNormDir = new Vector3(backwardDir.z, 0, -backwardDir.x);
		revNormDir.Normalize();
		revNormDir *= this.edgeWidth;

		originPt = owner + normDir;
		destPt = dest + revNormDir;

	}

	/// <summary>
	/// Gets the road edge given a center and a target.
	/// Resulting |rightCWPt| and |leftCCWPt| are CW normal and CCW normal.
	/// </summary>
	/// <param name="center">Center.</param>
	/// <param name="target">Target.</param>
	/// <param name="edgeWidth">Edge width.</param>
	/// <param name="leftCCWPt">Left CCW pt.</param>
	/// <param name="rightCWPt">Right CW pt.</param>
	public static void GetRoadEdges(Vector3 center, Vector3 target, float edgeWidth, out Vector3 leftCCWPt, out Vector3 rightCWPt) {
		// Same offsets as the side methods, both taken at center; center (0,0,0), target (0,0,10)
		// and width 5 give right (5,0,0) and left (-5,0,0).
		var dir = target - center;
		var normDir = new Vector3 (dir.z, 0, -dir.x);
		normDir.Normalize ();

		normDir *= edgeWidth;

		var normDir2 = new Vector3 (-dir.z, 0, dir.x);
		normDir2.Normalize ();

		normDir2 *= edgeWidth;

		rightCWPt = center + normDir;
		leftCCWPt = center + normDir2;
	}

	bool GetIntersectionPoint(Vector3 line1_out, Vector3 line1_in, Vector3 line2_in, Vector3 line2_out, float maxWeld, out Vector3 intersection) {

		Vector3 a;
		Vector3 b;
		Vector3 c;
		Vector3 d;

		a = line1_out;
		b = line1_in;
		c = line2_in;
		d = line2_out;

		intersection = Vector3.zero;

		// Intersects the infinite lines a–b and c–d in XZ, keeping a.y as height; the denominator
		// is zero for parallel lines.
		float denominator = ((d.z - c.z) * (b.x - a.x) - (d.x - c.x) * (b.z - a.z));
		if (denominator == 0) {
			return false;
		}

		// t1 is the position along a to b. For a (0,0), b (10,0), c (5,-5) and d (5,5) in XZ, the
		// denominator is 100, t1 is 0.5 and the crossing is (5,0).
		float t1 = ((d.x - c.x) * (a.z - c.z) - (d.z - c.z) * (a.x - c.x)) / denominator;

		Vector3 inter;
		inter.x = (a.x + t1 * (b.x - a.x));
		inter.z = (a.z + t1 * (b.z - a.z));
		inter.y = a.y;

		// Rejects crossings whose squared distance from line1_in exceeds maxWeld; the crossing in
		// the example is at 25.
		if ((inter - b).sqrMagnitude > maxWeld) {
			return false;
		}

		intersection = inter;
		return true;
	}


}
