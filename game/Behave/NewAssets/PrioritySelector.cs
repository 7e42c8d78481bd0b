using System.Collections.Generic;

using ProtoBuf;

namespace Behave.NewAssets
{
    [ProtoContract(Name = "PrioritySelector")]
    internal class PrioritySelector : OutputComponent
    {
        /// <summary>
        /// One name per output, in output order.
        /// </summary>
        [ProtoMember(1, Name = "OutputNames")]
        internal List<string> m_OutputNames = new List<string>();
        [ProtoMember(2, Name = "Type")]
        internal PrioritySelectorType m_Type;
        /// <summary>
        /// With the Record type, the record that ranks each output.
        /// </summary>
        [ProtoMember(3, AsReference = true, Name = "OutputRecords")]
        internal List<Record> m_OutputRecords = new List<Record>();

        internal PrioritySelector() { }

        /// <summary>
        /// Data written with fewer names than outputs gets an empty name for each output left
        /// without one, so names and outputs line up by index.
        /// </summary>
        internal void OnDeserialized()
        {
            while (m_OutputNames.Count < m_Output.Count)
                m_OutputNames.Add(string.Empty);
        }
    }
}
