/*
 * Abstract runtime tree that ticks and resets on behalf of an owning IAgent. Subclasses supply the
 * Tick, Reset, TickAgent and ResetAgent logic and store the per-ID init, tick and reset forwards.
 * ReflectForwards fills those forwards by finding methods on a target object whose names are Init,
 * Tick or Reset followed by a postfix. Owner must be set through Init before Tick, ForceTick or
 * Reset passes it on.
 */
using System;
using System.Collections;
using Behave.NewAssets;

namespace Behave.Runtime
{
	public abstract class Tree
	{
		#region Core Runtime Implementation

		protected Tree ()
		{
		}

		/// <summary>
		/// Private, and only Init sets it, so subclasses must call Init with their agent.
		/// </summary>
		IAgent Owner { get; set; }

		protected void Init (IAgent owner)
		{
			Owner = owner;
		}

		public int ID { get; set; }

		public BehaveResult Tick ()
		{
			// The base Plugged is always true, so Tick returns Running without ticking only when a
			// subclass overrides Plugged.
			if (Plugged)
				return ForceTick ();

			return BehaveResult.Running;
		}

		public BehaveResult ForceTick ()
		{
			// Passes this tree as the sender and null data to the subclass implementation.
			return Tick (Owner, this, null);
		}

		public void Reset ()
		{
			Reset (Owner, this, null);
		}

		#endregion

		#region Data Construction

		public abstract bool SetInitForward (int id, TickForward init);

		public abstract bool SetTickForward (int id, TickForward tick);

		public abstract bool SetResetForward (int id, ResetForward reset);

		public abstract void ReflectForwards (object target);

		public bool TickActive { get; protected set; }

		int m_ActiveContext;

		int m_ActiveID;

		string m_ActiveStringParameter;

		protected int ActiveID { set { m_ActiveID = value; } }

		protected string ActiveStringParameter { set { m_ActiveStringParameter = value; } }

		public float ActiveFloatParameter { get; protected set; }

		public int ActiveContext { set { m_ActiveContext = value; } }

		public IAgent ActiveAgent { get; protected set; }

		public object ActiveData { get; protected set; }

		ICollection m_ActiveCollection;

		public ICollection ActiveCollection { set { m_ActiveCollection = value; } }

		int m_LastTickedID;

		int m_LastTickedActionID;

		int m_LastTickedDecoratorID;

		float m_LastTickTime;

		protected int LastTicked { set { m_LastTickedID = value; } }

		public int LastTickedAction { set { m_LastTickedActionID = value; } }

		public int LastTickedDecorator { set { m_LastTickedDecoratorID = value; } }

		protected float LastTickTime { set { m_LastTickTime = value; } }

		public virtual int ActiveComponent { get; protected set; }

		/// <summary>
		/// The base version ignores assignments and always reports true.
		/// </summary>
		public virtual bool Plugged {
			get { return true; }
			set { }
		}

		public abstract string Name { get; }

		public abstract BehaveResult Tick (IAgent agent, Tree sender, object data);

		public abstract void Reset (IAgent agent, Tree sender, object data);

		public abstract BehaveResult TickAgent (int id, bool init, Tree sender, string stringParameter, float floatParameter);

		public abstract void ResetAgent (int id, Tree sender, string stringParameter, float floatParameter);

		public abstract Type LibraryActions { get; }

		public virtual string[] LibraryActionNames {
			// Returns the names of the enum type given by LibraryActions; Enum.GetNames throws if
			// that type is not an enum.
			get { return Enum.GetNames (LibraryActions); }
		}

		public virtual Tree ActiveReferenceTree { get; protected set; }

		public virtual byte[] AssetData {
			get { return null; }
		}

		protected void ReflectForwards (object target, int id, string postfix)
		{
			// Returns with no change for a null target or an empty postfix, leaving existing
			// forwards as they were.
			if (target == null || string.IsNullOrEmpty (postfix))
				return;

			// All three lookups need a single Tree parameter; postfix "Walk" binds InitWalk(Tree)
			// and TickWalk(Tree) returning BehaveResult, and ResetWalk(Tree) returning void.
			var parameters = new Type[] { typeof(Tree) };

			TickForward init = (TickForward)Resources.ReflectForward (target, "Init" + postfix, typeof(TickForward), parameters,
				                   typeof(BehaveResult));
			TickForward tick = (TickForward)Resources.ReflectForward (target, "Tick" + postfix, typeof(TickForward), parameters,
				                   typeof(BehaveResult));
			ResetForward reset = (ResetForward)Resources.ReflectForward (target, "Reset" + postfix, typeof(ResetForward), parameters);

			// Each forward is set only if it was found, so a target may provide any subset of the
			// three.
			if (init != null)
				SetInitForward (id, init);
			if (tick != null)
				SetTickForward (id, tick);
			if (reset != null)
				SetResetForward (id, reset);
		}

		protected bool TickInit { set { m_TickInit = value; } }

		bool m_TickInit;

		protected bool ResetRequest { get; set; }

		#endregion
	}

	/// <summary>
	/// Inside this namespace this name takes precedence over System.Collections.ICollection
	/// imported above, so ActiveCollection uses this interface: one float value per integer ID.
	/// </summary>
	public interface ICollection
	{
		float Get (int id);
	}

	/// <summary>
	/// Extends ICollection with a name, asset bytes, and arrays of record IDs and record names.
	/// </summary>
	public interface IDebugCollection : ICollection
	{
		string Name { get; }

		byte[] AssetData { get; }

		int[] RecordIDs { get; }

		string[] RecordNames { get; }
	}
}
