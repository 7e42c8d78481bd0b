// Stand-in for the Behave debugger link (Behave.Debugger.Debugging and Interface), written for this
// project. The real link talks to the Behave editor, an outside program that is not here. This one
// keeps the registrations the generated trees make and answers as a debugger with no breakpoints and
// no overrides does, so every tree runs on its own. It is compiled into the game project because it
// names the Behave runtime types.
using System.Collections.Generic;
using Behave.Runtime;

namespace Behave.Debugger
{
	public static class Debugging
	{
		static readonly object s_Lock = new object ();
		static readonly Dictionary<Tree, IAgent> s_Trees = new Dictionary<Tree, IAgent> ();
		static readonly HashSet<Tree> s_ReferenceTrees = new HashSet<Tree> ();

		public static void Register (Tree tree, IAgent agent)
		{
			lock (s_Lock)
				s_Trees[tree] = agent;
		}

		/// <summary>Called from tree finalisers, so on the GC thread.</summary>
		public static void Unregister (Tree tree)
		{
			lock (s_Lock) {
				s_Trees.Remove (tree);
				s_ReferenceTrees.Remove (tree);
			}
		}

		public static void RegisterReferenceTree (Tree tree)
		{
			if (tree == null)
				return;
			lock (s_Lock)
				s_ReferenceTrees.Add (tree);
		}

		/// <summary>The active component changed; no editor listens here.</summary>
		public static void Update (Tree tree)
		{
		}

		public static bool IsRegistered (Tree tree)
		{
			lock (s_Lock)
				return s_Trees.ContainsKey (tree) || s_ReferenceTrees.Contains (tree);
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
