using System.IO;

/// <summary>
/// Turns the SybeDor protobuf messages into bytes through the precompiled model CymeLix.
/// </summary>
public static class RFMProtoLoader
{
	private static CymeLix _model;

	private static CymeLix model
	{
		get
		{
			if (_model == null)
				_model = new CymeLix();
			return _model;
		}
	}

	public static byte[] serializeProtoObject<T>(T obj)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			model.Serialize(stream, obj);
			return stream.ToArray();
		}
	}
}
