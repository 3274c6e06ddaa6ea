// Stand-in for Mac Catalyst's Foundation binding (Microsoft.MacCatalyst): only RegisterAttribute, which names a class to
// the Objective-C runtime there. Here it only records the name.
namespace Foundation;

[AttributeUsage(AttributeTargets.Class)]
public sealed class RegisterAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
