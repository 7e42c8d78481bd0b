using UnityEngine;

/// <summary>
/// A piece on the Sugoroku board: the animations a board event plays on it and the directions it
/// moves in.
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
