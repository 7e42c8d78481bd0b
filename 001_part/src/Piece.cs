using UnityEngine;

/// <summary>
/// A piece on the Sugoroku board. Only its enums are named outside the board scene, whose code is
/// not part of this build.
/// </summary>
public class Piece : MonoBehaviour
{
	/// <summary>
	/// Animation a board event plays on the piece; saved as an int with the event.
	/// </summary>
	public enum AnimationType
	{
		None = 0
	}

	public enum MoveDirection
	{
		Up,
		Down,
		Left,
		Right
	}
}
