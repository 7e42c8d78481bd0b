using UnityEngine;

/// <summary>
/// Feeds an agent's wanted movement to its Mecanim animator, whose root motion then moves the
/// agent: Do passes the forward speed and the turn angle (degrees, local space, positive to the
/// right) as the "Speed" and "Direction" parameters, eased over a short time so the blend tree
/// does not jump; Stop sets both to rest at once.
/// </summary>
public class Locomotion
{
	public float speedDampTime = 0.1f;
	public float directionDampTime = 0.25f;

	private Animator animator;
	private int speedId;
	private int directionId;
	private float speed;
	private float direction;

	public Locomotion(Animator anim)
	{
		animator = anim;
		speedId = Animator.StringToHash("Speed");
		directionId = Animator.StringToHash("Direction");
	}

	public void Do(float newSpeed, float newDirection)
	{
		if (animator == null)
			return;

		speed = Damp(speed, newSpeed, speedDampTime);
		direction = Damp(direction, newDirection, directionDampTime);
		animator.SetFloat(speedId, speed);
		animator.SetFloat(directionId, direction);
	}

	public void Stop()
	{
		speed = 0f;
		direction = 0f;
		if (animator == null)
			return;

		animator.SetFloat(speedId, 0f);
		animator.SetFloat(directionId, 0f);
	}

	/// <summary>
	/// Moves current toward target by the share of the damp time that this frame covers; a damp
	/// time of 0 or a frame longer than it lands on the target.
	/// </summary>
	private static float Damp(float current, float target, float dampTime)
	{
		if (dampTime <= 0f)
			return target;
		return Mathf.Lerp(current, target, Mathf.Clamp01(Time.deltaTime / dampTime));
	}
}
