namespace Behave.NewAssets
{
    /// <summary>
    /// Editor-only state attached to an asset; never serialized.
    /// </summary>
    internal interface IEditorData
    {
    }
}
