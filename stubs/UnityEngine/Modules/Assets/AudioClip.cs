// Stand-in for Unity's AudioClip (UnityEngine): a sound known by its name and length in
// seconds (the asset loader reads the length from the .clip file).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }
}
