/*
 * Turns the keyboard's pressed-key list into events by comparing each frame's snapshot with the
 * previous one. Newly pressed keys raise KeyDown; released keys raise KeyUp and then KeyPressed.
 */
#region Using directives
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace BelvoNex.Utils
{
    public sealed class InputManager : GameComponent
    {
        public delegate void KeyEventHandler(Keys in_Key);

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyEventHandler KeyPressed;

        public InputManager(Game in_Game)
            : base(in_Game)
        {
        }

        public override void Initialize()
        {
            // Seeding the snapshot here keeps keys already held at startup from raising KeyDown on
            // the first Update. Update before Initialize would dereference a null list.
            m_lLastPressedKeys = new List<Keys>(Keyboard.GetState().GetPressedKeys());
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            List<Keys> CurrKeys = new List<Keys>(Keyboard.GetState().GetPressedKeys());
            foreach(Keys k in CurrKeys) {
                // Example: previous {A}, current {A, B} raises KeyDown(B) only.
                if(!m_lLastPressedKeys.Contains(k)) {
                    if(KeyDown != null)
                        KeyDown(k);
                }
            }
            foreach(Keys k in m_lLastPressedKeys) {
                if(!CurrKeys.Contains(k)) {
                    if(KeyUp != null)
                        KeyUp(k);
                    // KeyPressed fires on release, right after KeyUp for the same key, so one
                    // press-and-release raises it once.
                    if(KeyPressed != null)
                        KeyPressed(k);
                }
            }
            m_lLastPressedKeys = CurrKeys;
            base.Update(gameTime);
        }

        List<Keys> m_lLastPressedKeys;
    }
}
