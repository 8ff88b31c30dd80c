// Stand-in for Unity's Screen (UnityEngine): the size of the simulated screen, a portrait phone
// (1080 x 1920).
namespace UnityEngine
{
    public static class Screen
    {
        static int s_width = 1080;
        static int s_height = 1920;

        public static int width => s_width;

        public static int height => s_height;
    }
}
