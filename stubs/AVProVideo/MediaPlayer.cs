// Stand-in for the video player plug-in (RenderHeads.Media.AVProVideo): not its code, written from what
// src/ calls. It decodes nothing: opening checks that the media is there (a file, an entry of the zip that a
// jar:file://X!/assets/Y URL names, or an HTTP URL), and its clock runs over the length the host gives.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None, LoadFailed }

    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType { ReadyToPlay, Started, Error }
    }

    /// <summary>
    /// Control and Info are the player itself. Events are raised from its Update, never inside the
    /// call that caused them.
    /// </summary>
    public class MediaPlayer : MonoBehaviour
    {
        public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

        static readonly HttpClient http = new HttpClient();
        /// <summary>The media's length, given by the host.</summary>
        public float durationMs;
        public MediaPlayerEvent Events = new MediaPlayerEvent();
        Task<bool> opening;
        bool ready, playing, autoPlay, seeking;
        float timeMs, seekMs;

        public MediaPlayer Control => this;
        public MediaPlayer Info => this;

        public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true)
        {
            if (location == FileLocation.RelativeToStreamingAssetsFolder)
                path = Application.streamingAssetsPath + "/" + path;
            CloseVideo();
            this.autoPlay = autoPlay;
            opening = path.StartsWith("http") ? Reachable(path) : Task.FromResult(Exists(path));
            return true;
        }

        static bool Exists(string path)
        {
            const string jar = "jar:file://";
            if (!path.StartsWith(jar))
                return File.Exists(path);
            var parts = path.Substring(jar.Length).Split("!/");
            if (parts.Length != 2 || !File.Exists(parts[0]))
                return false;
            using (var zip = ZipFile.OpenRead(parts[0]))
                return zip.GetEntry(parts[1]) != null;
        }

        static async Task<bool> Reachable(string url)
        {
            try
            {
                using (var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                    return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void Update()
        {
            if (opening != null)
            {
                if (!opening.IsCompleted)
                    return;
                var found = opening.Result;
                opening = null;
                if (!found)
                {
                    Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                    return;
                }
                ready = true;
                Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
                if (autoPlay)
                {
                    playing = true;
                    Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
                }
            }
            else if (seeking)
            {
                seeking = timeMs != seekMs;
                timeMs = seekMs;
            }
            else if (playing)
                timeMs = Math.Min(timeMs + Time.deltaTime * 1000, durationMs);
        }

        /// <summary>Before the media is ready, it plays once it is.</summary>
        public void Play()
        {
            playing = ready;
            autoPlay = true;
        }

        public void Pause() => playing = autoPlay = false;
        public void Stop() => Pause();
        public void Rewind() => timeMs = 0;

        /// <summary>
        /// The player's next Update moves the time; the seek ends at the Update after that, so the
        /// frame's coroutines see it under way.
        /// </summary>
        public void Seek(float ms)
        {
            seekMs = ms;
            seeking = true;
        }

        public bool IsPlaying() => playing;
        public bool IsPaused() => ready && !playing;
        public bool IsSeeking() => seeking;
        public bool IsBuffering() => opening != null && !opening.IsCompleted;
        public float GetCurrentTimeMs() => timeMs;
        public float GetDurationMs() => ready ? durationMs : 0;

        public void CloseVideo()
        {
            opening = null;
            ready = playing = seeking = false;
            timeMs = 0;
        }
    }
}
