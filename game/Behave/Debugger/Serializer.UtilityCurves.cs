/*
 * Serializes and deserializes a set of behaviour-asset types with protobuf-net: operator and gate
 * nodes, connections, curve keys, debugger settings, fields, records, utility curves and utility
 * graphs. Each Write first rejects any object whose runtime type is not exactly the declared one,
 * then writes only non-default members under fixed field numbers. Each Read loops over field
 * headers, creates its object on first need and registers it with the reader, and skips unknown
 * fields. Links between objects go through BclHelpers net-objects with AsReference, so a node
 * reached twice is written once and read back as one shared instance. Record dispatches to its
 * three subtypes through fields 101–103.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Behave.Debugger
{
	internal sealed partial class Serializer : ProtoBuf.Meta.TypeModel
	{
		/// <summary>
		/// Rebuilds an OperatorNode from field 1 (child nodes, repeated) and field 2 (operator
		/// type). If c is non-null, fields are merged into that instance rather than a fresh one,
		/// and fields may arrive in any order.
		/// </summary>
		private static Behave.NewAssets.OperatorNode Read(Behave.NewAssets.OperatorNode c, ProtoBuf.ProtoReader e)
		{
			// Declared outside the loop so the last mapped value persists across iterations; it is
			// only ever assigned from a recognised wire value.
			Behave.NewAssets.OperatorType operatorType = default(Behave.NewAssets.OperatorType);
			int num;
			// ReadFieldHeader returns 0 at the end of the current message or sub-item, which ends
			// the loop.
			while ((num = e.ReadFieldHeader()) > 0)
			{
				List<Behave.NewAssets.GraphNode> mChildren;
				if (num != 1)
				{
					if (num != 2)
					{
						// Even an unknown field forces the instance into existence, so the
						// returned object is the same one already registered with the reader.
						if (c == null)
						{
							c = new Behave.NewAssets.OperatorNode();
							// Registering the new object before any nested field is read lets a
							// nested reference that points back to this node resolve to this same
							// instance.
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						e.SkipField();
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.OperatorNode();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						// Wire values map to the enum by position, not by the enum's numeric
						// values: 0 is Addition, 1 Subtraction, 2 Multiplication, 3 Division. A
						// stream holding 2 therefore sets m_Type to Multiplication.
						int num2 = e.ReadInt32();
						if (num2 == 0)
						{
							operatorType = Behave.NewAssets.OperatorType.Addition;
						}
						else if (num2 == 1)
						{
							operatorType = Behave.NewAssets.OperatorType.Subtraction;
						}
						else if (num2 == 2)
						{
							operatorType = Behave.NewAssets.OperatorType.Multiplication;
						}
						else if (num2 == 3)
						{
							operatorType = Behave.NewAssets.OperatorType.Division;
						}
						else
						{
							// Any other wire value, such as 4 or -1, throws, so m_Type is never
							// set to an unmapped value.
							e.ThrowEnumException(typeof(Behave.NewAssets.OperatorType), num2);
						}
						c.m_Type = operatorType;
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.OperatorNode();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					List<Behave.NewAssets.GraphNode> children;
					// An existing list is appended to rather than replaced, so children already
					// present on a reused instance are kept and the new ones follow them.
					List<Behave.NewAssets.GraphNode> existingChildren = children = c.m_Children;
					if (children == null)
					{
						children = new List<Behave.NewAssets.GraphNode>();
					}
					List<Behave.NewAssets.GraphNode> target = children;
					// Remembered so the loop below can consume a run of consecutive entries that
					// share this field number.
					int fieldNumber = e.FieldNumber;
					do
					{
						// Each child is read as a reference-tracked net object. Passing null as
						// the existing value means each entry yields its own object, unless the
						// reference was already seen, in which case the earlier instance is added.
						target.Add((Behave.NewAssets.GraphNode)ProtoBuf.BclHelpers.ReadNetObject(null, e, 32, typeof(Behave.NewAssets.GraphNode), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
					}
					while (e.TryReadFieldHeader(fieldNumber));
					// The field is assigned only when a new list was created. Appending to the
					// existing list already changed it in place.
					if ((mChildren = (existingChildren != children) ? children : null) != null)
					{
						c.m_Children = mChildren;
					}
				}
			}
			// An empty message still returns a registered, default-constructed node instead of
			// null.
			if (c == null)
			{
				c = new Behave.NewAssets.OperatorNode();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// Writes a GateNode as field 1 (children), field 2 (gate type) and field 3 (precision).
		/// Each of these fields is omitted when it holds its default, so the matching Read leaves
		/// it as the constructor set it.
		/// </summary>
		private static void Write(Behave.NewAssets.GateNode c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			// Only the exact type is accepted. A subclass instance throws instead of being
			// silently written with only the base members.
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.GateNode)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.GateNode), type);
			}
			List<Behave.NewAssets.GraphNode> children;
			// A null list and an empty list both write nothing, so after a round trip the reader
			// cannot tell them apart.
			if ((children = c.m_Children) != null)
			{
				List<Behave.NewAssets.GraphNode>.Enumerator enumerator = children.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Behave.NewAssets.GraphNode current = enumerator.Current;
						// Each child gets its own field-1 header and a length-delimited net-object
						// body. The list is unpacked, and the reader's do/while consumes exactly
						// this repeated layout.
						ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, e);
						// The key must equal the one Read passes for GraphNode, or the two sides
						// would use different serializers for the same entries.
						ProtoBuf.BclHelpers.WriteNetObject(current, e, 32, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
					}
				}
				finally
				{
					enumerator.Dispose();
				}
			}
			Behave.NewAssets.GateType mType = c.m_Type;
			// A type equal to default(GateType) is not written at all. The reader then keeps its
			// own initial m_Type for that case.
			if (mType != default(Behave.NewAssets.GateType))
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, e);
				Behave.NewAssets.GateType gateType = mType;
				// Wire numbering is positional: Largest 0, Smallest 1, Equal 2. The Read below
				// inverts exactly this table, so the two must be changed together.
				if (gateType == Behave.NewAssets.GateType.Largest)
				{
					ProtoBuf.ProtoWriter.WriteInt32(0, e);
				}
				else if (gateType == Behave.NewAssets.GateType.Smallest)
				{
					ProtoBuf.ProtoWriter.WriteInt32(1, e);
				}
				else if (gateType == Behave.NewAssets.GateType.Equal)
				{
					ProtoBuf.ProtoWriter.WriteInt32(2, e);
				}
				else
				{
					// Any enum value outside the three mapped members throws rather than writing
					// an undefined number.
					ProtoBuf.ProtoWriter.ThrowEnumException(e, gateType);
				}
			}
			int precision = c.m_Precision;
			// Zero precision is skipped. Negative values are written, as a ten-byte varint under
			// the library's int32 encoding.
			if (precision != 0)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.Variant, e);
				ProtoBuf.ProtoWriter.WriteInt32(precision, e);
			}
		}

		/// <summary>
		/// Inverse of the GateNode Write: field 1 appends children, field 2 maps 0/1/2 back to
		/// Largest/Smallest/Equal, and field 3 sets precision.
		/// </summary>
		private static Behave.NewAssets.GateNode Read(Behave.NewAssets.GateNode c, ProtoBuf.ProtoReader e)
		{
			Behave.NewAssets.GateType gateType = default(Behave.NewAssets.GateType);
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				List<Behave.NewAssets.GraphNode> mChildren;
				if (num != 1)
				{
					if (num != 2)
					{
						if (num != 3)
						{
							if (c == null)
							{
								c = new Behave.NewAssets.GateNode();
								ProtoBuf.ProtoReader.NoteObject(c, e);
							}
							e.SkipField();
						}
						else
						{
							if (c == null)
							{
								c = new Behave.NewAssets.GateNode();
								ProtoBuf.ProtoReader.NoteObject(c, e);
							}
							// Overwrites any earlier value. If field 3 appears twice, the last one
							// wins.
							c.m_Precision = e.ReadInt32();
						}
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.GateNode();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						// Same positional table as Write; a 3 read from the stream throws instead
						// of producing a GateType.
						int num2 = e.ReadInt32();
						if (num2 == 0)
						{
							gateType = Behave.NewAssets.GateType.Largest;
						}
						else if (num2 == 1)
						{
							gateType = Behave.NewAssets.GateType.Smallest;
						}
						else if (num2 == 2)
						{
							gateType = Behave.NewAssets.GateType.Equal;
						}
						else
						{
							e.ThrowEnumException(typeof(Behave.NewAssets.GateType), num2);
						}
						c.m_Type = gateType;
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.GateNode();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					List<Behave.NewAssets.GraphNode> children;
					// Same reuse rule as for OperatorNode: children append to a list already
					// present on c.
					List<Behave.NewAssets.GraphNode> existingChildren = children = c.m_Children;
					if (children == null)
					{
						children = new List<Behave.NewAssets.GraphNode>();
					}
					List<Behave.NewAssets.GraphNode> target = children;
					int fieldNumber = e.FieldNumber;
					do
					{
						target.Add((Behave.NewAssets.GraphNode)ProtoBuf.BclHelpers.ReadNetObject(null, e, 32, typeof(Behave.NewAssets.GraphNode), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
					}
					while (e.TryReadFieldHeader(fieldNumber));
					if ((mChildren = (existingChildren != children) ? children : null) != null)
					{
						c.m_Children = mChildren;
					}
				}
			}
			// A message with no fields still produces a registered GateNode.
			if (c == null)
			{
				c = new Behave.NewAssets.GateNode();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// Writes a Connection's two endpoints as reference-tracked objects (fields 1 and 2) and
		/// its control flag (field 3).
		/// </summary>
		private static void Write(Behave.NewAssets.Connection c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.Connection)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Connection), type);
			}
			Behave.NewAssets.OutputComponent from;
			if ((from = c.m_From) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, e);
				// From and To share one key. Because of AsReference, a component already written
				// elsewhere in the stream is emitted only as a reference to it.
				ProtoBuf.BclHelpers.WriteNetObject(from, e, 22, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
			}
			Behave.NewAssets.Component to;
			if ((to = c.m_To) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.String, e);
				ProtoBuf.BclHelpers.WriteNetObject(to, e, 22, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
			}
			// Only true is written. A false flag is absent from the stream and reads back as
			// whatever the constructor gives.
			bool control = c.m_Control;
			if (control)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.Variant, e);
				ProtoBuf.ProtoWriter.WriteBoolean(control, e);
			}
		}

		/// <summary>
		/// Field 1 reads the From endpoint, field 2 the To endpoint, and field 3 the control flag,
		/// merging into c when one is passed.
		/// </summary>
		private static Behave.NewAssets.Connection Read(Behave.NewAssets.Connection c, ProtoBuf.ProtoReader e)
		{
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				if (num != 1)
				{
					if (num != 2)
					{
						if (num != 3)
						{
							if (c == null)
							{
								c = new Behave.NewAssets.Connection();
								ProtoBuf.ProtoReader.NoteObject(c, e);
							}
							e.SkipField();
						}
						else
						{
							if (c == null)
							{
								c = new Behave.NewAssets.Connection();
								ProtoBuf.ProtoReader.NoteObject(c, e);
							}
							// Reads the flag written only when it was true.
							c.m_Control = e.ReadBoolean();
						}
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.Connection();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						Behave.NewAssets.Connection connection = c;
						// The current m_To is passed as the existing value, so the library may
						// fill that instance instead of creating a new one.
						Behave.NewAssets.Component to = (Behave.NewAssets.Component)ProtoBuf.BclHelpers.ReadNetObject(c.m_To, e, 22, typeof(Behave.NewAssets.Component), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
						// A null result leaves the field as it was instead of clearing it.
						if (to != null)
						{
							connection.m_To = to;
						}
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.Connection();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					Behave.NewAssets.Connection connection = c;
					// The cast to OutputComponent throws if the stream resolves this reference to
					// some other Component type.
					Behave.NewAssets.OutputComponent from = (Behave.NewAssets.OutputComponent)ProtoBuf.BclHelpers.ReadNetObject(c.m_From, e, 22, typeof(Behave.NewAssets.OutputComponent), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
					if (from != null)
					{
						connection.m_From = from;
					}
				}
			}
			if (c == null)
			{
				c = new Behave.NewAssets.Connection();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// Writes a curve point's two floats as fixed 32-bit fields: index under 1 and value under
		/// 2.
		/// </summary>
		private static void Write(Behave.NewAssets.CurveKey c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.CurveKey)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.CurveKey), type);
			}
			float index = c.m_Index;
			// Both 0f and -0f compare equal to 0f and are skipped, so a key at -0f reads back with
			// its constructor's index. NaN is not equal to 0f and is written.
			if (index != 0f)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.Fixed32, e);
				ProtoBuf.ProtoWriter.WriteSingle(index, e);
			}
			float value = c.m_Value;
			if (value != 0f)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, e);
				ProtoBuf.ProtoWriter.WriteSingle(value, e);
			}
		}

		/// <summary>
		/// Reads index (1) and value (2) as raw singles. A key with both at 0 arrives as an empty
		/// sub-message and keeps its constructed values.
		/// </summary>
		private static Behave.NewAssets.CurveKey Read(Behave.NewAssets.CurveKey c, ProtoBuf.ProtoReader e)
		{
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				if (num != 1)
				{
					if (num != 2)
					{
						if (c == null)
						{
							c = new Behave.NewAssets.CurveKey();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						e.SkipField();
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.CurveKey();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						c.m_Value = e.ReadSingle();
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.CurveKey();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					c.m_Index = e.ReadSingle();
				}
			}
			if (c == null)
			{
				c = new Behave.NewAssets.CurveKey();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// Writes the auto-launch flag (field 1, only when true) and the default frequency (field
		/// 2, only when non-zero).
		/// </summary>
		private static void Write(Behave.NewAssets.DebuggerSettings c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.DebuggerSettings)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.DebuggerSettings), type);
			}
			bool autoLaunch = c.m_AutoLaunch;
			if (autoLaunch)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.Variant, e);
				ProtoBuf.ProtoWriter.WriteBoolean(autoLaunch, e);
			}
			int defaultFrequency = c.m_DefaultFrequency;
			if (defaultFrequency != 0)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.Variant, e);
				ProtoBuf.ProtoWriter.WriteInt32(defaultFrequency, e);
			}
		}

		/// <summary>
		/// Mirror of the Write above. Absent fields leave the constructor's values, so a stored
		/// false or 0 cannot override a different constructor default.
		/// </summary>
		private static Behave.NewAssets.DebuggerSettings Read(Behave.NewAssets.DebuggerSettings c, ProtoBuf.ProtoReader e)
		{
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				if (num != 1)
				{
					if (num != 2)
					{
						if (c == null)
						{
							c = new Behave.NewAssets.DebuggerSettings();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						e.SkipField();
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.DebuggerSettings();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						c.m_DefaultFrequency = e.ReadInt32();
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.DebuggerSettings();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					c.m_AutoLaunch = e.ReadBoolean();
				}
			}
			if (c == null)
			{
				c = new Behave.NewAssets.DebuggerSettings();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// A Field contributes only its default value, under field 1, inside the field-101 sub-item
		/// that the Record Write opens.
		/// </summary>
		private static void Write(Behave.NewAssets.Field c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.Field)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Field), type);
			}
			float defaultValue = c.m_DefaultValue;
			if (defaultValue != 0f)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.Fixed32, e);
				ProtoBuf.ProtoWriter.WriteSingle(defaultValue, e);
			}
		}

		/// <summary>
		/// Reads field 1 into m_DefaultValue and skips everything else. It is called with the
		/// Record reader's sub-item open, so the loop ends at that sub-item's boundary.
		/// </summary>
		private static Behave.NewAssets.Field Read(Behave.NewAssets.Field c, ProtoBuf.ProtoReader e)
		{
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				if (num != 1)
				{
					if (c == null)
					{
						c = new Behave.NewAssets.Field();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					e.SkipField();
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.Field();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					c.m_DefaultValue = e.ReadSingle();
				}
			}
			if (c == null)
			{
				c = new Behave.NewAssets.Field();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// Writes a Record's subtype part first, as a length-delimited sub-item (101 Field, 102
		/// UtilityGraph, 103 UtilityCurve), then the shared fields 1–3. The subtype Writes check
		/// for their exact type, so a deeper subclass throws there.
		/// </summary>
		private static void Write(Behave.NewAssets.Record c, ProtoBuf.ProtoWriter e)
		{
			Behave.NewAssets.Record record = c;
			// The hook runs before any byte for this record is written, so state it prepares is
			// seen by the UtilityCurve Write called further down.
			object curveObject = record as Behave.NewAssets.UtilityCurve;
			if (record is Behave.NewAssets.UtilityCurve)
			{
				((Behave.NewAssets.UtilityCurve)curveObject).OnPreSerialization();
			}
			Behave.NewAssets.Field field = c as Behave.NewAssets.Field;
			if (record is Behave.NewAssets.Field)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(101, WireType.String, e);
				// StartSubItem and EndSubItem wrap the subtype's fields in one length-prefixed
				// field-101 value, so the reader can scope its nested Read to exactly those bytes.
				SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(null, e);
				Serializer.Write(field, e);
				ProtoBuf.ProtoWriter.EndSubItem(token, e);
			}
			else
			{
				Behave.NewAssets.UtilityGraph graph = c as Behave.NewAssets.UtilityGraph;
				if (record is Behave.NewAssets.UtilityGraph)
				{
					ProtoBuf.ProtoWriter.WriteFieldHeader(102, WireType.String, e);
					SubItemToken token2 = ProtoBuf.ProtoWriter.StartSubItem(null, e);
					Serializer.Write(graph, e);
					ProtoBuf.ProtoWriter.EndSubItem(token2, e);
				}
				else
				{
					Behave.NewAssets.UtilityCurve curve = c as Behave.NewAssets.UtilityCurve;
					if (record is Behave.NewAssets.UtilityCurve)
					{
						ProtoBuf.ProtoWriter.WriteFieldHeader(103, WireType.String, e);
						SubItemToken token3 = ProtoBuf.ProtoWriter.StartSubItem(null, e);
						Serializer.Write(curve, e);
						ProtoBuf.ProtoWriter.EndSubItem(token3, e);
					}
					else
					{
						// Reached only for records that are none of the three subtypes. Anything
						// but a plain Record is rejected.
						Type type = record.GetType();
						if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.Record)))
						{
							ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.Record), type);
						}
					}
				}
			}
			// Base fields follow the subtype block. The reader accepts them in either order.
			Behave.NewAssets.Library library;
			if ((library = c.m_Library) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, e);
				// The library is written by reference, so several records that share one Library
				// store it once.
				ProtoBuf.BclHelpers.WriteNetObject(library, e, 38, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
			}
			string name;
			if ((name = c.m_Name) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.String, e);
				// Null strings are skipped and read back as the constructor's value. Empty strings
				// are still written.
				ProtoBuf.ProtoWriter.WriteString(name, e);
			}
			string comment;
			if ((comment = c.m_Comment) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(3, WireType.String, e);
				ProtoBuf.ProtoWriter.WriteString(comment, e);
			}
		}

		/// <summary>
		/// Reads a Record of any of its subtypes. Fields 101–103 decide the concrete type, fields
		/// 1–3 fill the shared members, and a UtilityGraph gets OnDeserialized once the whole
		/// message is consumed.
		/// </summary>
		private static Behave.NewAssets.Record Read(Behave.NewAssets.Record c, ProtoBuf.ProtoReader e)
		{
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				if (num != 1)
				{
					if (num != 2)
					{
						if (num != 3)
						{
							if (num == 101)
							{
								// If base fields arrived first and c was created as a plain
								// Record, or c was passed in as another type, a subtype instance
								// is created and registered. Merge then carries the state held so
								// far into it, so earlier name or comment values are not lost.
								if (c != null && !(c is Behave.NewAssets.Field))
								{
									Behave.NewAssets.Record existing = c;
									Behave.NewAssets.Field created = new Behave.NewAssets.Field();
									ProtoBuf.ProtoReader.NoteObject(created, e);
									c = (Behave.NewAssets.Record)ProtoBuf.ProtoReader.Merge(e, existing, created);
								}
								// When c is still null, this cast yields null and the subtype Read
								// creates the instance itself.
								Behave.NewAssets.Field target = (Behave.NewAssets.Field)c;
								SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(e);
								Behave.NewAssets.Field result = Serializer.Read(target, e);
								ProtoBuf.ProtoReader.EndSubItem(token, e);
								// From here on the subtype instance stands in for the record, so
								// later base fields land on it.
								c = result;
							}
							else if (num == 102)
							{
								if (c != null && !(c is Behave.NewAssets.UtilityGraph))
								{
									Behave.NewAssets.Record existing = c;
									Behave.NewAssets.UtilityGraph created = new Behave.NewAssets.UtilityGraph();
									ProtoBuf.ProtoReader.NoteObject(created, e);
									c = (Behave.NewAssets.Record)ProtoBuf.ProtoReader.Merge(e, existing, created);
								}
								Behave.NewAssets.UtilityGraph target = (Behave.NewAssets.UtilityGraph)c;
								SubItemToken token2 = ProtoBuf.ProtoReader.StartSubItem(e);
								Behave.NewAssets.UtilityGraph result = Serializer.Read(target, e);
								ProtoBuf.ProtoReader.EndSubItem(token2, e);
								c = result;
							}
							else if (num == 103)
							{
								if (c != null && !(c is Behave.NewAssets.UtilityCurve))
								{
									Behave.NewAssets.Record existing = c;
									Behave.NewAssets.UtilityCurve created = new Behave.NewAssets.UtilityCurve();
									ProtoBuf.ProtoReader.NoteObject(created, e);
									c = (Behave.NewAssets.Record)ProtoBuf.ProtoReader.Merge(e, existing, created);
								}
								Behave.NewAssets.UtilityCurve target = (Behave.NewAssets.UtilityCurve)c;
								SubItemToken token3 = ProtoBuf.ProtoReader.StartSubItem(e);
								Behave.NewAssets.UtilityCurve result = Serializer.Read(target, e);
								ProtoBuf.ProtoReader.EndSubItem(token3, e);
								c = result;
							}
							else
							{
								// Unknown field numbers, including any other subtype number, are
								// skipped after the record exists.
								if (c == null)
								{
									c = new Behave.NewAssets.Record();
									ProtoBuf.ProtoReader.NoteObject(c, e);
								}
								e.SkipField();
							}
						}
						else
						{
							if (c == null)
							{
								c = new Behave.NewAssets.Record();
								ProtoBuf.ProtoReader.NoteObject(c, e);
							}
							Behave.NewAssets.Record record = c;
							// Name and comment are assigned only when the read string is non-null,
							// so an existing value is never cleared here.
							string comment = e.ReadString();
							if (comment != null)
							{
								record.m_Comment = comment;
							}
						}
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.Record();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						Behave.NewAssets.Record record = c;
						string name = e.ReadString();
						if (name != null)
						{
							record.m_Name = name;
						}
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.Record();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					Behave.NewAssets.Record record = c;
					// The current library is passed as the existing value, and a null result
					// leaves m_Library unchanged.
					Behave.NewAssets.Library library = (Behave.NewAssets.Library)ProtoBuf.BclHelpers.ReadNetObject(c.m_Library, e, 38, typeof(Behave.NewAssets.Library), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
					if (library != null)
					{
						record.m_Library = library;
					}
				}
			}
			if (c == null)
			{
				c = new Behave.NewAssets.Record();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			// The hook runs after the subtype sub-item and every base field have been applied,
			// whatever order they arrived in.
			Behave.NewAssets.Record finished = c;
			object finishedGraph = finished as Behave.NewAssets.UtilityGraph;
			if (finished is Behave.NewAssets.UtilityGraph)
			{
				((Behave.NewAssets.UtilityGraph)finishedGraph).OnDeserialized();
			}
			return c;
		}

		/// <summary>
		/// Writes the curve's driver record (field 1) and its keys (field 2, one header per key).
		/// The Record Write calls this inside the field-103 sub-item, after OnPreSerialization.
		/// </summary>
		private static void Write(Behave.NewAssets.UtilityCurve c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.UtilityCurve)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.UtilityCurve), type);
			}
			Behave.NewAssets.Record driver;
			if ((driver = c.m_Driver) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, e);
				// The driver is written through the Record path, so it may itself be a Field,
				// UtilityGraph or UtilityCurve, and a record already in the stream becomes a
				// reference.
				ProtoBuf.BclHelpers.WriteNetObject(driver, e, 36, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
			}
			List<Behave.NewAssets.CurveKey> keys;
			if ((keys = c.m_Keys) != null)
			{
				// Keys are written in list order. Read appends them in that same order, so their
				// order survives the round trip.
				List<Behave.NewAssets.CurveKey>.Enumerator enumerator = keys.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Behave.NewAssets.CurveKey current = enumerator.Current;
						ProtoBuf.ProtoWriter.WriteFieldHeader(2, WireType.String, e);
						ProtoBuf.BclHelpers.WriteNetObject(current, e, 34, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
					}
				}
				finally
				{
					enumerator.Dispose();
				}
			}
		}

		/// <summary>
		/// Reads driver (1) and keys (2) into c or a new curve. As with node children, keys are
		/// appended to an existing list.
		/// </summary>
		private static Behave.NewAssets.UtilityCurve Read(Behave.NewAssets.UtilityCurve c, ProtoBuf.ProtoReader e)
		{
			int num;
			while ((num = e.ReadFieldHeader()) > 0)
			{
				if (num != 1)
				{
					if (num != 2)
					{
						if (c == null)
						{
							c = new Behave.NewAssets.UtilityCurve();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						e.SkipField();
					}
					else
					{
						if (c == null)
						{
							c = new Behave.NewAssets.UtilityCurve();
							ProtoBuf.ProtoReader.NoteObject(c, e);
						}
						List<Behave.NewAssets.CurveKey> keys;
						List<Behave.NewAssets.CurveKey> existingKeys = keys = c.m_Keys;
						if (keys == null)
						{
							keys = new List<Behave.NewAssets.CurveKey>();
						}
						List<Behave.NewAssets.CurveKey> target = keys;
						int fieldNumber = e.FieldNumber;
						do
						{
							// Each key is reference-tracked. A key that appears twice in the list
							// is read back as one shared CurveKey object in both positions.
							target.Add((Behave.NewAssets.CurveKey)ProtoBuf.BclHelpers.ReadNetObject(null, e, 34, typeof(Behave.NewAssets.CurveKey), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor));
						}
						while (e.TryReadFieldHeader(fieldNumber));
						List<Behave.NewAssets.CurveKey> newKeys;
						if ((newKeys = ((existingKeys != keys) ? keys : null)) != null)
						{
							c.m_Keys = newKeys;
						}
					}
				}
				else
				{
					if (c == null)
					{
						c = new Behave.NewAssets.UtilityCurve();
						ProtoBuf.ProtoReader.NoteObject(c, e);
					}
					Behave.NewAssets.UtilityCurve curve = c;
					// Read as a Record with key 36, matching the Write, so the driver's concrete
					// subtype is restored through the Record dispatch above.
					Behave.NewAssets.Record driver = (Behave.NewAssets.Record)ProtoBuf.BclHelpers.ReadNetObject(c.m_Driver, e, 36, typeof(Behave.NewAssets.Record), ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
					if (driver != null)
					{
						curve.m_Driver = driver;
					}
				}
			}
			if (c == null)
			{
				c = new Behave.NewAssets.UtilityCurve();
				ProtoBuf.ProtoReader.NoteObject(c, e);
			}
			return c;
		}

		/// <summary>
		/// Writes only the graph's root node under field 1. Nodes below it are reached through the
		/// root's own child lists.
		/// </summary>
		private static void Write(Behave.NewAssets.UtilityGraph c, ProtoBuf.ProtoWriter e)
		{
			Type type = c.GetType();
			if (!object.ReferenceEquals(type, typeof(Behave.NewAssets.UtilityGraph)))
			{
				ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(Behave.NewAssets.UtilityGraph), type);
			}
			Behave.NewAssets.GraphNode root;
			if ((root = c.m_Root) != null)
			{
				ProtoBuf.ProtoWriter.WriteFieldHeader(1, WireType.String, e);
				// Uses the same GraphNode key as node children, so a root that also appears as a
				// child is stored once and shared on reading.
				ProtoBuf.BclHelpers.WriteNetObject(root, e, 32, ProtoBuf.BclHelpers.NetObjectOptions.AsReference | ProtoBuf.BclHelpers.NetObjectOptions.UseConstructor);
			}
		}
	}
}
