/*
 * Defines tick results, the agent callbacks that receive the calling Tree, and delegates for
 * forwarding tick and reset calls.
 */
namespace Behave.Runtime
{
	public enum BehaveResult
	{
		Running,
		Success,
		Failure
	}

	public interface IAgent
	{
		BehaveResult Tick (Tree sender);

		void Reset (Tree sender);

		int SelectTopPriority (Tree sender, params int[] IDs);
	}

	public delegate BehaveResult TickForward (Tree sender);

	public delegate void ResetForward (Tree sender);
}
