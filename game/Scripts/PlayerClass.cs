/// <summary>
/// Player rank class, from lowest to highest. The int value is used as a rank counter and in the
/// localisation key "Class" + value, and stage data stores it as an int, so the order F &lt; E &lt; D
/// &lt; C &lt; B &lt; A &lt; S must stay.
/// </summary>
public enum PlayerClass
{
	F,
	E,
	D,
	C,
	B,
	A,
	S
}
