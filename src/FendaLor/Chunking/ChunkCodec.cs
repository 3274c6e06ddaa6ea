/*
 * Defines two private one-byte format tags: raw as 0, gzip as 1.
 */
namespace FendaLor.Chunking;

using System.IO.Compression;

public static class  ChunkCodec
{
    private const byte Raw  = 0;
    private const byte Gzip = 1;
}
