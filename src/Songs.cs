/*
 * Loads Song1 to Song3 into Playlist and resets the index; MyGame plays the songs and moves
 * through them in a loop.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace TorveFen
{
    static class Songs
    {
        public static int CurrentSongIndex;
        public static List<Song> Playlist;

        public static void LoadContent(ContentManager contentManager)
        {
            CurrentSongIndex = 0;
            Playlist = new List<Song>();
            for (int i = 1; i <= 3; i++)
                Playlist.Add(contentManager.Load<Song>("Song" + i));
        }
    }
}
