// Stand-in for the engine's UnityEngine.AddComponentMenu attribute: the editor menu path of a
// component. It has no effect here.
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
