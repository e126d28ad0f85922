// Stand-in for the Java base types of the Android binding (Mono.Android): the managed base class that
// Android objects (contexts, services, system services) derive from. Nothing of Java runs here.
namespace Java.Lang
{
    public class Object
    {
    }
}
