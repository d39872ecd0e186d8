using System;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// One video file: its frame size, frame rate, duration and the position chosen in it, in
    /// seconds.
    /// </summary>
    public class VideoInfo
    {
        public string videoFilePath = "";
        public int videoImageSourceWidth;
        public int videoImageSourceHeight;
        public double videoEncodedFrameRate;
        public double videoCurrentPosition;
        public double videoDuration;
    }
}
