/*
 * Stand-in for Unity's runtime services (not the real engine): Input fed by the host, Debug to
 * standard output, Application, Screen, SystemInfo, SceneManager and the pointer event interface.
 */
using System;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Space = 32, A = 97, E = 101, Z = 122 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.PressedKeys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { Android = 11, IPhonePlayer = 8 }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.PersistentDataPath);
                return Host.PersistentDataPath;
            }
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2 }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
        public static bool supportsComputeShaders => true;
        public static int graphicsShaderLevel => 50;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene the host registered under that name at the end of the frame; an unknown name logs an error.</summary>
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
