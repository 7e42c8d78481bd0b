using Behave.Runtime;

/// <summary>
/// The "HuntingSet/HuntRunner" tree (BLHunter.TreeType.HuntingSet_HuntRunner), which the game never
/// selects; it runs the nodes of its successor, HuntingSet/HuntRunner_new (BTHunterT1), under its
/// own name.
/// </summary>
public class BTHunterT0 : BTHunterT1
{
  internal BTHunterT0(IAgent agent, ICollection collection)
    : base(agent, collection)
  {
  }

  public override string Name
  {
    get
    {
      return "HuntingSet/HuntRunner";
    }
  }
}
