/*
 * A menu entry with text, a disabled flag and an event of handlers. Execute plays the select sound
 * and then calls the handlers, but only when the entry is enabled and has at least one handler.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;

namespace TorveFen
{
    class SMenuItem
    {
        public string Text;
        public bool Disabled;
        public event ExecuteEventHandler ExecuteEvent;

        public delegate void ExecuteEventHandler();

        public void Execute()
        {
            if (Disabled) return;

            if (ExecuteEvent != null)
            {
                // The sound instance is stored in CGameMenu.LastPlayingSound, where the menu can
                // reach it later.
                CGameMenu.LastPlayingSound = Sounds.MenuSelect.CreateInstance();
                CGameMenu.LastPlayingSound.Play();
                ExecuteEvent();
            }
        }

        public static SMenuItem CreateNew(string Text, ExecuteEventHandler ExecuteMethod, bool Disabled)
        {
            SMenuItem MyInstance = new SMenuItem();
            MyInstance.Text = Text;
            MyInstance.Disabled = Disabled;
            // A null method leaves the item without handlers, so Execute does nothing and plays no
            // sound.
            if (ExecuteMethod != null) MyInstance.ExecuteEvent += ExecuteMethod;
            return MyInstance;
        }
    }
}
