// Stand-in for UnityEngine.Application (Unity engine): the save folder and the frame-rate setting.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder named by GAME_DATA, else "saves" in the working directory (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "saves");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool isFocused => true;

        public static int targetFrameRate { get; set; } = -1;
    }
}
