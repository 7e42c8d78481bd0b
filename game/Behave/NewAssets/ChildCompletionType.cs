/*
 * Lists which child outcomes count as completion: success, failure, or either.
 */
namespace Behave.NewAssets {

public enum ChildCompletionType
{
  Success,
  Failure,
  SuccessOrFailure
}
}
