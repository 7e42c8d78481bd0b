/*
 * Writes Behave libraries and protocol messages to a memory stream with Serializer and reads them
 * back as the declared type. The tests check that values survive and that shared object links come
 * back as the same objects.
 */
using System.IO;
using Behave.Debugger;
using Behave.NewAssets;
using Xunit;

public class BehaveSerializerTests
{
	static Library RoundTrip (Library library)
	{
		var model = new Serializer ();
		using var stream = new MemoryStream ();
		model.Serialize (stream, library);
		// Serialize leaves the stream at its end, and reading starts at the current position, so
		// it is rewound first.
		stream.Position = 0;
		return (Library)model.Deserialize (stream, null, typeof(Library));
	}

	[Fact]
	public void LibraryWithConnectedTreeReadsBackWhole ()
	{
		var library = new Library ();
		library.m_MandatoryActions.Add ("Chase");
		// The tree points back at its library, one of the links the round trip must restore as the
		// same object.
		var tree = new Tree { m_Library = library, m_Name = "Hunting/Chase", m_Frequency = 5f };
		library.m_Trees.Add (tree);
		var sequence = new Sequence { m_Position = new Point { m_X = 10f, m_Y = 70f } };
		var chase = new Behave.NewAssets.Action { m_Name = "Chase", m_FloatParameter = 2.5f };
		var parallel = new Parallel { m_ComponentCompletion = ComponentCompletionType.All, m_ChildCompletion = ChildCompletionType.Failure };
		tree.m_Components.AddRange (new Component[] { sequence, chase, parallel });
		// Each connection is held twice, in the sequence's outputs and in the child's input, so
		// the graph has shared references.
		var toChase = new Connection { m_From = sequence, m_To = chase };
		var toParallel = new Connection { m_From = sequence, m_To = parallel };
		sequence.m_Output.Add (toChase);
		sequence.m_Output.Add (toParallel);
		chase.m_Input = toChase;
		parallel.m_Input = toParallel;
		var parameter = new Parameter { m_Name = "target", m_Type = ParameterType.String };
		chase.m_Parameters.Add (parameter);
		// The parameter links back to its component, closing a cycle.
		parameter.m_Component = chase;

		var back = RoundTrip (library);

		Assert.Equal (new[] { "Chase" }, back.m_MandatoryActions);
		var backTree = Assert.Single (back.m_Trees);
		// Same, not Equal: the tree's library must be the read library object itself, not a copy.
		Assert.Same (back, backTree.m_Library);
		Assert.Equal ("Hunting/Chase", backTree.m_Name);
		Assert.Equal (3, backTree.m_Components.Count);
		var backSequence = Assert.IsType<Sequence> (backTree.m_Components[0]);
		var backChase = Assert.IsType<Behave.NewAssets.Action> (backTree.m_Components[1]);
		var backParallel = Assert.IsType<Parallel> (backTree.m_Components[2]);
		Assert.Equal (10f, backSequence.m_Position.m_X);
		Assert.Equal (70f, backSequence.m_Position.m_Y);
		Assert.Equal (2, backSequence.m_Output.Count);
		// The connections come back as the objects the components' inputs hold.
		Assert.Same (backSequence.m_Output[0], backChase.m_Input);
		Assert.Same (backSequence.m_Output[1], backParallel.m_Input);
		Assert.Same (backSequence, backChase.m_Input.m_From);
		Assert.Same (backChase, backSequence.m_Output[0].m_To);
		Assert.Equal (ComponentCompletionType.All, backParallel.m_ComponentCompletion);
		Assert.Equal (ChildCompletionType.Failure, backParallel.m_ChildCompletion);
		Assert.Equal (2.5f, backChase.m_FloatParameter);
		// Parameters are written packed and linked to their component again after reading.
		var backParameter = Assert.Single (backChase.m_Parameters);
		Assert.Equal ("target", backParameter.m_Name);
		Assert.Same (backChase, backParameter.m_Component);
		// The original chase never had m_Tree assigned, yet after reading it points at its tree.
		Assert.Same (backTree, backChase.m_Tree);
		// Writing leaves the written library linked as it was.
		Assert.Same (chase, parameter.m_Component);
	}

	[Fact]
	public void ProtocolMessageCarriesItsPayload ()
	{
		var model = new Serializer ();
		using var stream = new MemoryStream ();
		// Only the Ping payload is set, and the Ticks value is arbitrary.
		model.Serialize (stream, new MessageContainer { Type = MessageType.Ping, Ping = new Ping { Ticks = 638000000000L } });
		stream.Position = 0;
		var back = (MessageContainer)model.Deserialize (stream, null, typeof(MessageContainer));
		Assert.Equal (MessageType.Ping, back.Type);
		Assert.Equal (638000000000L, back.Ping.Ticks);
		// An unset payload must come back null rather than as an empty object.
		Assert.Null (back.AddTree);
	}
}
