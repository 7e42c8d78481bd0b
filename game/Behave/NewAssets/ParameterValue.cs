using ProtoBuf;

namespace Behave.NewAssets
{
    /// <summary>
    /// The value a reference gives one parameter of its target tree.
    /// </summary>
    [ProtoContract(Name = "ParameterValue")]
    internal class ParameterValue
    {
        [ProtoMember(1, AsReference = true, Name = "Parameter")]
        internal Parameter m_Parameter;
        [ProtoMember(2, Name = "StringValue")]
        internal string m_StringValue = string.Empty;
        [ProtoMember(3, Name = "FloatValue")]
        internal float m_FloatValue;

        internal ParameterValue() { }
    }
}
