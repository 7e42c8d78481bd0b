/*
 * Enumerates the kinds of protocol message, covering agents, trees, collections, overrides,
 * breakpoints, ticking, resetting and ping; declaration order sets each value.
 */
namespace Behave.NewAssets {

public enum MessageType
{
  BroadcastAvailable,
  InitialStateEnd,
  AddAgent,
  AddTree,
  AddAgentTrees,
  AddCollection,
  UpdateTree,
  UpdateCollection,
  SetTreePlugged,
  TickTree,
  ResetTree,
  AddOverride,
  RemoveOverride,
  UpdateOverride,
  RemoveTree,
  RemoveAgent,
  RemoveCollection,
  AddBreakPoint,
  RemoveBreakPoint,
  UpdateBreakPoint,
  Ping,
}
}
