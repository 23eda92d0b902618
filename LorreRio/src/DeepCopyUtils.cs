/*
 * Deep-copies an object by writing it with DataContractSerializer into a memory stream and reading
 * a new instance back.
 */
using System.IO;
using System.Runtime.Serialization;

namespace LorreRio
{
	static class DeepCopyUtils
	{
		public static object DeepCopy(this object target)
		{
			DataContractSerializer serializer = new DataContractSerializer(target.GetType());
			var ms = new MemoryStream();

			try
			{
				serializer.WriteObject(ms, target);
				// Rewind so ReadObject starts at the beginning of the data just written.
				ms.Position = 0;
				return serializer.ReadObject(ms);
			}
			finally
			{
				ms.Close();
			}
		}
	}
}
