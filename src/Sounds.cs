/*
 * Loads the game's sound effects once at startup. Menu sounds are public and played directly by
 * menu code; gameplay sounds are private and played through the Play methods, so extra feedback
 * can be added in one place.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace TorveFen
{
    static class Sounds
    {

        static SoundEffect InvalidAction, SelectBall, DeselectBall, BallsGrowing, BallsShrinking;
        static public SoundEffect MenuSelect, MenuMove, Congratulations;

        static public void LoadContent(ContentManager contentManager)
        {
            InvalidAction = contentManager.Load<SoundEffect>("Error");
            SelectBall = contentManager.Load<SoundEffect>("[M]UI_Clicks01");
            DeselectBall = contentManager.Load<SoundEffect>("[M]UI_Clicks02");
            MenuMove = contentManager.Load<SoundEffect>("TALSATOR_MenuMove");
            MenuSelect = contentManager.Load<SoundEffect>("TALSATOR_MenuSelect");
            Congratulations = contentManager.Load<SoundEffect>("[M]big applause 2");
            BallsGrowing = contentManager.Load<SoundEffect>("[M]pickup_15");
            BallsShrinking = contentManager.Load<SoundEffect>("[M]space_fx_pickup_6");
        }

        /// <summary>
        /// An invalid action is signalled by both sound and controller vibration.
        /// </summary>
        static public void PlayInvalidAction()
        {
            InvalidAction.Play();
            Vibration.CreateDamageVibration();
        }

        static public void PlaySelectBall()
        {
            SelectBall.Play();
        }

        static public void PlayDeselectBall()
        {
            DeselectBall.Play();
        }

        static public void PlayBallsGrowing() 
        {
            BallsGrowing.Play();
        }

        static public void PlayBallsShrinking()
        {
            BallsShrinking.Play();
        }
    }
}
