// Stand-in for YouTube's stream resolver (YoutubeStreamManager): serves <id>_<quality>.mp4 from the folder named by YOUTUBE_VIDEO_DIR.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public class YoutubeVideo : MonoBehaviour
{
    public static YoutubeVideo Instance;
    public Texture2D backgroundImage;
    public Texture2D ytBadLink;
    public Texture2D ytNetConn;

    void Awake()
    {
        Instance = this;
    }

    public string RequestVideo(string idOrUrl, int quality)
    {
        Match address = Regex.Match(idOrUrl, @"(?:[?&]v=|youtu\.be/|/embed/|/shorts/)([\w-]+)");
        string id = address.Success ? address.Groups[1].Value : idOrUrl;
        return Path.Combine(Environment.GetEnvironmentVariable("YOUTUBE_VIDEO_DIR") ?? ".", id + "_" + quality + ".mp4");
    }
}
