// Stand-in for the spatial audio plug-in (namespace TBE): not its code, written from what src/ calls.
// SpatDecoderFile decodes nothing: it opens a file that must exist, and its clock runs over the length the
// host gives. ObbExtractor is a small working replacement: an OBB is a zip, and it really extracts from it.
using System.Collections;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace TBE
{
    public enum ChannelMap { TBE_8_2 }

    public class SpatDecoderFile : MonoBehaviour
    {
        public string file;
        /// <summary>The asset's length, given by the host.</summary>
        public float durationMs;
        readonly AudioSource clock = new AudioSource();
        bool opened;

        public bool open(string path, ChannelMap channelMap)
        {
            opened = File.Exists(path);
            if (!opened)
                Debug.LogError("Can't open " + path);
            return opened;
        }

        public void play()
        {
            if (opened)
                clock.Play();
        }

        public void pause() => clock.Pause();
        public void seekToMs(float ms) => clock.time = ms / 1000;
        public double getElapsedTimeInMs() => clock.time * 1000;
        public double getAssetDurationInMs() => durationMs;
    }

    /// <summary>
    /// Streaming assets are in the OBB when Application.streamingAssetsPath is
    /// jar:file://PATH.obb!/assets; extracted files go to Application.persistentDataPath.
    /// </summary>
    public static class ObbExtractor
    {
        const string Jar = "jar:file://", Assets = "!/assets";

        public static bool streamingAssetsAreInObb() =>
            Application.streamingAssetsPath.StartsWith(Jar) && Application.streamingAssetsPath.EndsWith(".obb" + Assets);

        public static string getStreamingAssetsPath() =>
            streamingAssetsAreInObb() ? Application.persistentDataPath : Application.streamingAssetsPath;

        /// <summary>Copies each assets/FILE out of the OBB, one a frame; a file already there stays unless overwrite.</summary>
        public static IEnumerator extractFromObb(string[] files, bool overwrite)
        {
            var path = Application.streamingAssetsPath;
            using (var obb = ZipFile.OpenRead(path.Substring(Jar.Length, path.Length - Jar.Length - Assets.Length)))
                foreach (var file in files)
                {
                    var entry = obb.GetEntry("assets/" + file);
                    var target = Path.Combine(Application.persistentDataPath, file);
                    if (entry == null)
                        Debug.LogError("Not in the OBB: assets/" + file);
                    else if (overwrite || !File.Exists(target))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                    }
                    yield return null;
                }
        }
    }
}
