/// <summary>
/// Callback an additive menu scene calls when it has been displayed or hidden.
/// </summary>
public delegate void AdditiveSceneManagerDelegate();
