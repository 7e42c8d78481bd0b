/*
 * Record holding a driver Record and a list of curve keys; the keys are sorted by Index before
 * each serialization.
 */
using ProtoBuf;
using System.Collections.Generic;
using System;

namespace Behave.NewAssets {

[ProtoContract(Name = @"UtilityCurve")]
internal class UtilityCurve : Record {

  [ProtoMember(1, AsReference=true, Name = @"Driver", DataFormat = DataFormat.Default)]
  internal Record m_Driver;

  [global::ProtoBuf.ProtoMember(2, AsReference=true, Name = @"Keys", DataFormat = global::ProtoBuf.DataFormat.Default)]
  internal List<CurveKey> m_Keys = new List<CurveKey> ();

  private CurveKey m_SelectedKey;

  internal UtilityCurve ()
  {
  }

  [global::ProtoBuf.ProtoBeforeSerialization]
  internal void OnPreSerialization ()
  {
    Sort ();
  }

  private void Sort ()
  {
    // For example, keys with Index 3, 1, 2 are written in the order 1, 2, 3; List.Sort is not
    // stable, so keys with equal indexes may swap.
    m_Keys.Sort (delegate (CurveKey x, CurveKey y)
    {
      return x.Index.CompareTo (y.Index);
    });
  }
}
}
