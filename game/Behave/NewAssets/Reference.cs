/*
 * Component pointing at another Tree and carrying a list of parameter values; both the target and
 * the values are serialized by reference.
 */
namespace Behave.NewAssets {

using ProtoBuf;
using System.Collections.Generic;
using Behave.Runtime;
using System.Linq;

[ProtoContract(Name = @"Reference")]
internal class Reference : Component {
  [ProtoMember(1, AsReference=true, Name = @"Target", DataFormat = DataFormat.Default)]
  internal Tree m_Target;

  [ProtoMember(2, AsReference=true, Name = @"ParameterValues", DataFormat = DataFormat.Default)]
  internal List<ParameterValue> m_ParameterValues = new List<ParameterValue> ();
  
  /// <summary>
  /// Has no ProtoMember attribute, so it is not serialized.
  /// </summary>
  private IEnumerable<IGrouping<Parameter, ParameterValue>> m_GroupedParameterValues;

  internal Reference ()
  {
  }
}
}
