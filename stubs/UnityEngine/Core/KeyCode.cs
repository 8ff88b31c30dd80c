// Stand-in for Unity's KeyCode (UnityEngine): the keys the game reads, with Unity's numbers.
namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        P = 112,
        Y = 121,
    }
}
