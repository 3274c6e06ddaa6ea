using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using FendaLor;

namespace FendaLor.Manifests;

public static class GalralorJson
{
    public static JsonSerializerOptions Default { get; } = new()
    {
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };
}
