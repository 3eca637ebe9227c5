using System.Text;
using System.IO;

public static class CSStringHelper
{
	public static byte[] ToUTF8WithBOMBytes(this string str)
	{
		using (var memoryStream = new MemoryStream())
		{
			using (var binaryWriter = new BinaryWriter(memoryStream, Encoding.UTF8))
			{
				// Writes the three-byte UTF-8 mark first, so "A" yields four bytes.
				binaryWriter.Write(Encoding.UTF8.GetPreamble());
				binaryWriter.Write(Encoding.UTF8.GetBytes(str));
			}

			return memoryStream.ToArray();
		}
	}
}
