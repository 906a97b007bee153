// Stand-in for the Unity engine: Time, Screen, Application, SystemInfo, Debug and the inspector attributes.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This advances only as the host steps frames, the same as unscaledTime, while Unity reads
        /// a real clock that also moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            frameCount++;
        }

        internal static void reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isWebPlayer => false;
        public static string persistentDataPath { get; internal set; }     // set by Engine.setDataPath

        public static void Quit() => Engine.quit = true;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is fixed at 50 here, while Unity reports the level of the actual graphics device.
        /// </summary>
        public static int graphicsShaderLevel => 50;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.log("Debug: " + message);
        public static void LogWarning(object message) => Engine.log("Warning: " + message);
        public static void LogError(object message) => Engine.log("Error: " + message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}
