/*
 * Serializes a format version number, which defaults to 2 for new instances.
 */
namespace Behave.NewAssets
{
	using ProtoBuf;

	[ProtoContract(Name = @"VersionContainer")]
	class VersionContainer {
		const int kSerializationVersion = 2;
		[ProtoMember(1, Name = @"Version")]
		internal int m_Version = kSerializationVersion;
	}
}
