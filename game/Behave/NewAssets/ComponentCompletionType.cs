/*
 * Values One and All start at 1, so zero matches neither.
 */
namespace Behave.NewAssets {

public enum ComponentCompletionType
{
  One = 1,
  All = 2,
}
}
