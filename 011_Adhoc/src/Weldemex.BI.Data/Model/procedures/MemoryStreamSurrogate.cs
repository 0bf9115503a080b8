using System.IO;
using System.Runtime.Serialization;

namespace Weldemex.BI.Data.Model
{
	/// <summary>
	/// MemoryStream is not serializable on .NET (it was on .NET Framework): the layouts of a CubeFormat are written as the fields
	/// .NET Framework wrote (_buffer, _origin, _length), so analyses saved by either are read back.
	/// </summary>
	public sealed class MemoryStreamSurrogate : ISerializationSurrogate
	{
		public static ISurrogateSelector Selector
		{
			get
			{
				var selector = new SurrogateSelector();
				selector.AddSurrogate(typeof(MemoryStream), new StreamingContext(StreamingContextStates.All), new MemoryStreamSurrogate());
				return selector;
			}
		}

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			var stream = (MemoryStream)obj;
			info.AddValue("_buffer", stream.ToArray());
			info.AddValue("_origin", 0);
			info.AddValue("_length", (int)stream.Length);
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			var buffer = (byte[])info.GetValue("_buffer", typeof(byte[]));
			int origin = info.GetInt32("_origin");
			var stream = new MemoryStream();
			stream.Write(buffer, origin, info.GetInt32("_length") - origin);
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}
	}
}
