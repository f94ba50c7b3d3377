// Stand-in for UnityEngine.Collider2D (Unity engine): a 2D collider (there is no physics here).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }
}
