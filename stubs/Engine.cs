// Stand-in for UnityEngine's rendering, audio, time, scene and logging surface: SpriteRenderer, Sprite,
// Texture2D, Camera (orthographic, 1920x1080 screen), AudioSource and AudioClip, Time, Debug,
// Application and SceneManager. Nothing is drawn or heard: the start prints what these hold.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture2D : Object { }
    public class AudioClip : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class Camera : Behaviour
    {
        public const float ScreenWidth = 1920, ScreenHeight = 1080;
        public float orthographicSize = 5f;
        public float aspect => ScreenWidth / ScreenHeight;

        public static Camera main
        {
            get
            {
                foreach (var o in Host.objects)
                    if (o.activeInHierarchy && o.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            return new Vector3(
                p.x + (screen.x / ScreenWidth - 0.5f) * 2 * orthographicSize * aspect,
                p.y + (screen.y / ScreenHeight - 0.5f) * 2 * orthographicSize,
                p.z + screen.z);
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null) Host.ClipsPlayed.Add(clip.name);
        }
    }

    public static class Time
    {
        public static float time => (float)Host.time;
        public static float deltaTime => Host.FrameTime * Host.timeScale;
        public static float unscaledTime => (float)Host.unscaledTime;
        public static float unscaledDeltaTime => Host.FrameTime;
        public static float timeScale { get => Host.timeScale; set => Host.timeScale = value; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static void Quit() => Host.QuitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.RequestScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Host.ActiveScene };
    }
}
