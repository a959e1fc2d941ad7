/*
 * Holds the game-wide constants and shared state, and saves or loads the options and high-score
 * list as XML files inside a storage container on the chosen storage device. The load methods fall
 * back to fresh defaults on any failure, including when no device is selected. The save methods
 * ignore failures, so the data in memory stays as it is. LoadOptions needs the content manager,
 * because it reloads the background texture and applies both volume levels after reading.
 * CheckHighScore keeps the list in descending order and capped at MaxHighScoresCount entries, and
 * saves after each change.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;

namespace TorveFen
{
    class Constants
    {
        public const int TrialMovementsLimit = 40;

        public const int GameVersionMajor = 1, GameVersionMinor = 0;
        public const int ScreenWidth = 1280, ScreenHeight = 720, VerticalSafeArea = 60;

        public const int TotalVolumeBars = 30;
        public const float SoundEffectBaseVolume = 0.5f, MediaPlayerBaseVolume = 0.2f;

        public const int MaxHighScoresCount = 10;

        public const int BallColors = 7;

        public const int BoardSize = 9, SquareSize = 64;
        public const int MinBallsPerLine = 5;
        /// <summary>
        /// Centres the board horizontally: (1280 - 9 * 64) / 2 = (1280 - 576) / 2 = 352, so
        /// BoardRight is 352 + 576 = 928.
        /// </summary>
        public const int BoardX = (ScreenWidth - BoardSize * SquareSize) / 2;
        public const int BoardY = 72;
        public const int BoardRight = BoardX + BoardSize * SquareSize;

        public const int DealingFrames = 180;
        public const int BallPixelsPerFrame = 8;

        public const double CursorAnimationAngleVelocity = Math.PI / 60, MenuAnimationAngleVelocity = Math.PI / 20;
        public const double CursorAnimationRadius = 5, MenuAnimationRadius = 2;

        public const int WaitToRepeatKeyShortPause = 15;
        public const int MenuWaitToRepeatKeyLongPause = 25;
        public const int MenuWaitToRepeatKeyShortPause = 5;
    }

    public static class Globals
    {
        public static MyGame GameInstance;

        public static COptions Options;
        public static List<CHighScore> HighScores;

        public static CGameMenu Menu;

        /// <summary>
        /// Read from Guide on every access, which depends on the GamerServicesComponent that MyGame
        /// adds in its constructor.
        /// </summary>
        public static bool IsTrial { get { return Guide.IsTrialMode; } }

        static object SerializeToFileLock = new object();

        public static void SerializeToFile(string FileName, object ObjectToSerialize)
        {
            // Only one save can run at a time, so two saves never create the same file at once.
            lock (SerializeToFileLock)
            {
                // With no device selected the save is skipped without error.
                if (MyStorageDevice.Device == null) return;

                // Storage access can stall the frame, so the elapsed time is reset and the next
                // update does not receive one large time step.
                GameInstance.ResetElapsedTime();

                using (StorageContainer Container = MyStorageDevice.Device.OpenContainer(Texts.GameName))
                {
                    FileName = Path.Combine(Container.Path, FileName);
                    // File.Create replaces any existing file with the same name.
                    using (FileStream ObjectFileStream = File.Create(FileName))
                    {
                        // The serializer is built from the runtime type, so a derived object is
                        // written with all its own fields.
                        XmlSerializer ObjectXMLSerializer = new XmlSerializer(ObjectToSerialize.GetType());
                        ObjectXMLSerializer.Serialize(ObjectFileStream, ObjectToSerialize);
                    }
                }
            }
        }

        public static void DeserializeFromFile<T>(string FileName, out T ObjectToDeserialize)
        {
            GameInstance.ResetElapsedTime();

            // Throwing here sends the Load methods into their catch blocks, where defaults are
            // created.
            if (MyStorageDevice.Device == null) throw new Exception();

            using (StorageContainer Container = MyStorageDevice.Device.OpenContainer(Texts.GameName))
            {
                FileName = Path.Combine(Container.Path, FileName);
                using (FileStream ObjectFileStream = File.OpenRead(FileName))
                {
                    // Reads by the declared type T, which must match the type that was saved to
                    // that file.
                    XmlSerializer ObjectXMLSerializer = new XmlSerializer(typeof(T));
                    ObjectToDeserialize = (T)ObjectXMLSerializer.Deserialize(ObjectFileStream);
                }
            }
        }

        public static void SaveHighScores()
        {
            // Any failure is swallowed, and the list in memory is kept as it was.
            try
            {
                SerializeToFile("HighScores.dat", HighScores);
            }
            catch {}
        }

        public static void SaveOptions()
        {
            try
            {
                SerializeToFile("Options.dat", Options);
            }
            catch {}
        }

        public static void LoadOptions()
        {
            // A missing device, a missing file or unreadable XML all lead to default options.
            try
            {
                DeserializeFromFile("Options.dat", out Options);
            }
            catch
            {
                Options = new COptions();
            }
            // BackgroundTexture is not serialized, so after every load it is rebuilt from the
            // stored file name.
            Options.BackgroundTexture = GameInstance.Content.Load<Texture2D>(Options.BackgroundFileName);
            // Pushes the stored bar counts to the audio engines as scaled volumes.
            SoundEffect.MasterVolume = Options.SoundVolumeFactor;
            MediaPlayer.Volume = Options.MusicVolumeFactor;
        }

        public static void LoadHighScores()
        {
            try
            {
                DeserializeFromFile("HighScores.dat", out HighScores);
            }
            catch
            {
                HighScores = new List<CHighScore>();
            }
        }

        /// <summary>
        /// Returns whether the score would enter the table, and inserts and saves it only when
        /// addAndSave is set. For example, with [500, 300] and a score of 400, the loop stops at
        /// index 1 and the list becomes [500, 400, 300]. A score equal to an existing one goes
        /// after it, because the comparison is strict. Scores of zero or less never qualify.
        /// </summary>
        public static bool CheckHighScore(bool addAndSave, int score, string name)
        {
            if (score <= 0) return false;

            if (name == null) name = "";

            CHighScore HighScore = new CHighScore(score, name);
            for (int i = 0; i < HighScores.Count; i++)
            {
                if (HighScore.Score > HighScores[i].Score)
                {
                    if (addAndSave)
                    {
                        HighScores.Insert(i, HighScore);
                        // Inserting into a full list pushes out the lowest entry, keeping the cap.
                        if (HighScores.Count > Constants.MaxHighScoresCount) HighScores.RemoveAt(HighScores.Count - 1);
                        SaveHighScores();
                    }
                    return true;
                }
            }

            // A score lower than every entry is appended only while the list still has room.
            if (HighScores.Count < Constants.MaxHighScoresCount)
            {
                if (addAndSave)
                {
                    HighScores.Add(HighScore);
                    SaveHighScores();
                }
                return true;
            }

            return false;
        }
    }

    [Serializable]
    public class COptions
    {
        /// <summary>
        /// Textures cannot be written to XML, so this field is skipped and LoadOptions restores it.
        /// </summary>
        [XmlIgnore]
        public Texture2D BackgroundTexture;

        /// <summary>
        /// The cast to float avoids integer division. With 15 bars the sound factor is 0.5 * 15 /
        /// 30 = 0.25, and with 0 bars both factors are 0.
        /// </summary>
        public float SoundVolumeFactor { get { return Constants.SoundEffectBaseVolume * ((float)SoundVolumeBars / Constants.TotalVolumeBars); } }
        public float MusicVolumeFactor { get { return Constants.MediaPlayerBaseVolume * ((float)MusicVolumeBars / Constants.TotalVolumeBars); } }

        public bool ShowHelpBeforeGame = true;
        public bool VibrationEnabled = true;
        public bool CursorAnimationEnabled = true;
        public bool PiecesBalls = true;
        public bool ShowNext = true;
        /// <summary>
        /// Uses the same "Background" + number naming that Textures gives its background grid.
        /// </summary>
        public string BackgroundFileName = "Background18";
        public int SoundVolumeBars = Constants.TotalVolumeBars;
        public int MusicVolumeBars = Constants.TotalVolumeBars;
    }

    [Serializable]
    public class CHighScore
    {
        public int Score;
        public string Name = "";

        /// <summary>
        /// XmlSerializer needs this parameterless constructor when it reads the list.
        /// </summary>
        public CHighScore() { }

        public CHighScore(int score, string name)
        {
            Score = score;
            Name = name;
        }

        /// <summary>
        /// Makes a shallow copy; Name is shared, which is harmless because strings are immutable.
        /// </summary>
        public Object Clone()
        {
            return MemberwiseClone();
        }
    }
}
