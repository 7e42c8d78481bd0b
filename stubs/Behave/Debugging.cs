// Stand-in for the Behave debugger link (Behave.Debugger.Debugging and Interface), written for this
// project. The real link talks to the Behave editor, an outside program that is not here. This one
// takes the registrations the generated trees make and answers as a debugger with no breakpoints and
// no overrides does, so every tree runs on its own. It is compiled into the game project because it
// names the Behave runtime types.
using Behave.Runtime;

namespace Behave.Debugger
{
	public static class Debugging
	{
		// The trees register with the editor and tell it of their active component; no editor listens here.
		public static void Register (Tree tree, IAgent agent)
		{
		}

		/// <summary>Called from tree finalisers, so on the GC thread.</summary>
		public static void Unregister (Tree tree)
		{
		}

		public static void RegisterReferenceTree (Tree tree)
		{
		}

		public static void Update (Tree tree)
		{
		}

		public static bool ShouldBreak (Tree tree, int componentIndex)
		{
			return false;
		}

		public static bool HasOverride (Tree tree, string actionName)
		{
			return false;
		}

		public static BehaveResult GetOverride (Tree tree, string actionName)
		{
			return BehaveResult.Running;
		}
	}

	/// <summary>The editor connection that protocol handlers receive as sender; no connection is made here.</summary>
	public class Interface
	{
	}
}
