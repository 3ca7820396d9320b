/*
 * One download: source Uri, target path, extra info and received and total byte counts.
 */
using System;

namespace evranex.com.magic.vo
{
    public class DownloadParams
    {
        public Uri Uri { get; set; }
        public string Path { get; set; }
        public string ExtraInfo { get; set; }
        public long TotalByte { get; set; }
        public long ReceivedByte { get; set; }
    }
}
