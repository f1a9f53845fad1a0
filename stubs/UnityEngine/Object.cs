// Stand-in for UnityEngine.Object: the base of everything the engine hands out.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public override string ToString() { return name; }
    }
}
