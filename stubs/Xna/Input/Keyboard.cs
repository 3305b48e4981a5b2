// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Input.Keyboard and KeyboardState (see README.md): keys held in the game window.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        private static readonly HashSet<Keys> held = new HashSet<Keys>();

        public static KeyboardState GetState()
        {
            lock (held)
            {
                return new KeyboardState(held.ToArray());
            }
        }

        /// <summary>Presses or releases a key, as the game window's key events do.</summary>
        internal static void SetKeyDown(Keys key, bool down)
        {
            lock (held)
            {
                if (down)
                {
                    held.Add(key);
                }
                else
                {
                    held.Remove(key);
                }
            }
        }

        /// <summary>Releases every key (the window lost the focus or closed).</summary>
        internal static void ReleaseAll()
        {
            lock (held)
            {
                held.Clear();
            }
        }
    }

    public struct KeyboardState
    {
        private readonly Keys[] pressed;

        public KeyboardState(params Keys[] keys)
        {
            this.pressed = keys == null ? new Keys[0] : keys.Distinct().OrderBy(k => k).ToArray();
        }

        public bool IsKeyDown(Keys key) => this.pressed != null && Array.IndexOf(this.pressed, key) >= 0;

        /// <summary>The held keys in ascending order.</summary>
        public Keys[] GetPressedKeys() => this.pressed == null ? new Keys[0] : (Keys[])this.pressed.Clone();
    }
}
