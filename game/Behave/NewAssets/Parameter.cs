using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// A named parameter of a component. The component link is cleared by Pack and restored by
    /// Unpack.
    /// </summary>
    [ProtoContract(Name = "Parameter")]
    internal class Parameter
    {
        [ProtoMember(1, AsReference = true, Name = "Component")]
        internal Component m_Component;
        [ProtoMember(2, Name = "Type")]
        internal ParameterType m_Type;
        [ProtoMember(3, Name = "Name")]
        internal string m_Name = string.Empty;

        internal Parameter() { }
    }
}
