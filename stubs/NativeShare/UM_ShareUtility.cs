// Stand-in for the native share sheet plugin (global class UM_ShareUtility): each share is reported
// as a "[share] ..." line with its text and the image's name and size.
using System;
using UnityEngine;

public static class UM_ShareUtility
{
    public static void InstagramShare(string text, Texture2D texture)
    {
        var image = texture == null ? "none" : texture.name + " " + texture.width + "x" + texture.height;
        Console.WriteLine("[share] instagram text=\"" + text + "\" image=" + image);
    }

    public static void ShareMedia(string caption, string message)
    {
        Console.WriteLine("[share] media caption=\"" + caption + "\" text=\"" + message + "\"");
    }
}
