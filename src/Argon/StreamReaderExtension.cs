namespace Argon;

public static class StreamReaderExtension
{
    /// <summary>
    /// Reads the stream to its end into a new array.
    /// </summary>
    public static async Task<byte[]> GetByteData(Stream stream)
    {
        using var buffer = new MemoryStream();
        await stream.CopyToAsync(buffer);
        return buffer.ToArray();
    }
}
