// Stand-in for the SocialConnector share plugin: there is no share sheet, so the share is printed.
using System;

namespace SocialConnector
{
    public class SocialConnector
    {
        public static void Share(string text, string url, string textureUrl)
        {
            Console.WriteLine("[Share] " + text + " " + url + " image " + textureUrl);
        }
    }
}
