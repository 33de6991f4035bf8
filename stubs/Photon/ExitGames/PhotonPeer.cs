// Stand-in for the Photon client library (ExitGames.Client.Photon): PhotonPeer.RegisterType, the
// table of custom types with their byte code and their stream serializer and deserializer.
using System;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
	public delegate short SerializeStreamMethod(MemoryStream outStream, object customObject);
	public delegate object DeserializeStreamMethod(MemoryStream inStream, short length);

	public class PhotonPeer
	{
		sealed class CustomType
		{
			public Type type;
			public byte code;
			public SerializeStreamMethod serialize;
			public DeserializeStreamMethod deserialize;
		}

		// Registrations are made from the registered types' static constructors, which run once per
		// process, so the table lives as long as the process (StandIn.Reset keeps it).
		static readonly Dictionary<Type, CustomType> s_byType = new Dictionary<Type, CustomType>();
		static readonly Dictionary<byte, CustomType> s_byCode = new Dictionary<byte, CustomType>();

		// False when the type or the code is taken already.
		public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
		{
			if (customType == null || serializeMethod == null || constructor == null) return false;
			lock (s_byType)
			{
				if (s_byType.ContainsKey(customType) || s_byCode.ContainsKey(code)) return false;
				var entry = new CustomType { type = customType, code = code, serialize = serializeMethod, deserialize = constructor };
				s_byType[customType] = entry;
				s_byCode[code] = entry;
				return true;
			}
		}
	}
}
