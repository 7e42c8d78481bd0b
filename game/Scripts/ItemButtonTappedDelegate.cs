/// <summary>
/// Called after an item button of the HUD weapon panel has equipped its item.
/// </summary>
public delegate void ItemButtonTappedDelegate();
