using UnityEngine;

/// <summary>
/// Corners of one road edge's lane area. in* lie at the edge's start, out* at its end; CCW and CW
/// are the counter-clockwise and clockwise sides of the road.
/// </summary>
public class RoadQuad
{
	public Vector3 inCCW;
	public Vector3 outCCW;
	public Vector3 inCW;
	public Vector3 outCW;
}
