// Stand-in for the custom camera plugin (the camera is a device): the members CameraPageRenderer calls.
// TakePicture writes a blank image at the save path and calls back with that path.
using System;
using System.Collections.Generic;
using System.IO;
using Plugin.CustomCamera.Abstractions;

namespace Plugin.CustomCamera.Abstractions
{
    public enum CameraSelection { Front, Rear }
}

namespace Plugin.CustomCamera
{
    public static class CrossCustomCamera
    {
        public static CustomCamera Current { get; } = new CustomCamera();
    }

    public class CustomCamera
    {
        public CustomCameraView CustomCameraView { get; } = new CustomCameraView();
    }

    public class CustomCameraView
    {
        static readonly byte[] Blank = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");
        string savePath;

        public CameraSelection SelectedCamera { get; set; }
        public bool Started { get; private set; }
        /// <summary>Every picture taken, in order.</summary>
        public readonly List<string> Pictures = new List<string>();

        public void Start(CameraSelection selection)
        {
            SelectedCamera = selection;
            Started = true;
        }

        public void SetSavePath(string path) => savePath = path;

        public void TakePicture(Action<string> path)
        {
            var file = savePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Blank);
            lock (Pictures) Pictures.Add(file);
            path?.Invoke(file);
        }

        public void Reset() => savePath = null;
    }
}
