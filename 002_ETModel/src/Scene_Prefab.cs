/*
 * Startup guard: the first instance to start sets IsLoaded and loads the BootStrap scene, while
 * any later instance destroys itself. Two inspector buttons save screenshots as numbered PNG files
 * in StreamingAssets.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using System.IO;

namespace ETModel
{
    public class Scene_Prefab : MonoBehaviour
    {
        public static bool IsLoaded;

        /// <summary>
        /// Numbers the screenshot files; CaptureScreen builds the path before incrementing it, so
        /// its first file is ScreenShot_0.png.
        /// </summary>
        public int screenCounter = 0;

        private void Start()
        {
            if (IsLoaded)
            {
                Destroy(gameObject);
                return;
            }

            IsLoaded = true;

            SceneManager.LoadScene("BootStrap");
        }

        [Button("截图1")]
        public Texture2D CaptureScreen()
        {
            // Reads a 1024×1024 region starting at the bottom-left of the active render target
            // into an RGB24 texture without mipmaps.
            Rect rect = new Rect(0, 0, 1024, 1024);
            Texture2D texture2D = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
            texture2D.ReadPixels(rect,0, 0);
            texture2D.Apply();
            string path = Application.streamingAssetsPath + $"/ScreenShot_{screenCounter}.png";
            screenCounter++;
            byte[] bytes = texture2D.EncodeToPNG();
            File.WriteAllBytes(path, bytes);
            return texture2D;
        }

        [Button("截图2")]
        public void CapruerScreen()
        {
            string path = Application.streamingAssetsPath + $"/ScreenShot_{screenCounter}.png";
            ScreenCapture.CaptureScreenshot(path);
        }
    }
}
