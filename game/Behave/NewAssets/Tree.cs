/*
 * Serializable tree asset holding a library link, name, component list, base connection, frequency
 * and comment. Each component has an m_Tree back-pointer to its tree. Serialization hooks clear
 * that pointer before writing and set it again after writing and after reading. Pack and Unpack
 * follow the same pattern around each component's own packing.
 */
namespace Behave.NewAssets {
using ProtoBuf;
using System.Collections.Generic;
using Behave.Runtime;
using System.Collections.ObjectModel;

[ProtoContract(Name = @"Tree")]
internal class Tree : Asset {
  private const string kParameterNamePrefix =
    "NewParameter";

  [ProtoMember(1, AsReference=true, Name = @"Library", DataFormat = DataFormat.Default)]
  internal Library m_Library;

  [ProtoMember(2, Name = @"Name", DataFormat = DataFormat.Default)]
  internal string m_Name = "NewTree";

  [ProtoMember(3, AsReference=true, Name = @"Components", DataFormat = DataFormat.Default)]
  internal List<Component> m_Components =
    new List<Component> () ;

  [ProtoMember(4, AsReference=true, Name = @"BaseConnection", DataFormat = DataFormat.Default)]
  internal Connection m_BaseConnection;

  [ProtoMember(5, Name = @"Frequency", DataFormat = DataFormat.Default)]
  internal float m_Frequency = 1.0f;

  [ProtoMember(6, Name = @"Comment", DataFormat = DataFormat.Default)]
  internal string m_Comment = string.Empty;

  /// <summary>
  /// These have no ProtoMember attribute, so they are not serialized.
  /// </summary>
  private Component m_SelectedComponent;

  private Component m_ActiveComponent;

  private Parameter m_SelectedParameter;

  internal Tree ()
  {
  }

  internal void Pack ()
  {
    foreach (var component in m_Components) {
      component.Pack ();
      // Cleared after the component packs; Unpack sets it again before unpacking.
      component.m_Tree = null;
    }
  }

  internal void Unpack ()
  {
    foreach (var component in m_Components) {
      // Set first so the component can reach its tree while it unpacks.
      component.m_Tree = this;
      component.Unpack ();
    }
  }

  [ProtoAfterDeserialization]
  internal void OnDeserialized ()
  {
    foreach (var component in m_Components)
      component.m_Tree = this;
  }

  [ProtoBeforeSerialization]
  internal void OnPreSerialization ()
  {
    foreach (var component in m_Components) {
      component.m_Tree = null;
    }
  }

  [ProtoAfterSerialization]
  internal void OnPostSerialisation ()
  {
    // Writing left the back-pointers null, so they are reattached the same way as after reading.
    OnDeserialized ();
  }

  public ReadOnlyCollection<Component> Components {
    get { return m_Components.AsReadOnly (); }
  }

  public override string ToString ()
  {
    return m_Name;
  }
}

}
