// Stand-in for Unity's ScreenCapture (UnityEngine): writes the screen, which draws nothing, as a
// PNG of Screen.width x Screen.height opaque black pixels. A relative path is taken from
// Application.persistentDataPath.
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            var screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllBytes(path, screen.EncodeToPNG());
        }
    }
}
