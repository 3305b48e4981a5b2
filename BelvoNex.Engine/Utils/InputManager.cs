/*
 * Polls the keyboard once per Update and turns changes between two snapshots into events: KeyDown
 * for keys that have just gone down, and KeyUp followed by KeyPressed for keys that have just been
 * released. pressedKeys holds the current snapshot and lastPressedKeys the previous one.
 * Initialize fills the previous snapshot. Handler add and remove are synchronized on the instance,
 * and each raise copies the delegate to a local before calling it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BelvoNex.Engine.Utils
{
    public sealed class InputManager : GameComponent
    {
        public delegate void KeyEventHandler(Keys key);
        public event KeyEventHandler KeyDown
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                keyDown += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                keyDown -= value;
            }
        }

        public event KeyEventHandler KeyUp
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                keyUp += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                keyUp -= value;
            }
        }

        public event KeyEventHandler KeyPressed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                keyPressed += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                keyPressed -= value;
            }
        }

        /// <summary>
        /// Backing delegates for the three events; the custom accessors above combine and remove
        /// handlers on these fields.
        /// </summary>
        private KeyEventHandler keyDown;
        private KeyEventHandler keyUp;
        private KeyEventHandler keyPressed;

        /// <summary>
        /// Both lists are readonly and reused every frame, cleared and refilled in place rather
        /// than replaced.
        /// </summary>
        private readonly List<Keys> lastPressedKeys = new List<Keys>();
        private readonly List<Keys> pressedKeys = new List<Keys>();

        public InputManager(Game game) :
            base(game)
        {
        }

        public override void Initialize()
        {
            // Seeds the baseline so keys held at startup do not raise KeyDown on the first Update.
            LoadPressedKeys();
            lastPressedKeys.AddRange(pressedKeys);
        }

        public override void Update(GameTime gameTime)
        {
            LoadPressedKeys();

            foreach (Keys key in pressedKeys)
            {
                // A key is in the current snapshot but not in the previous one; for example,
                // previous {A} and current {A, B} raise KeyDown(B) only.
                if (!lastPressedKeys.Contains(key))
                {
                    // Copying the delegate to a local means that a handler removed on another
                    // thread between the check and the call cannot leave a null delegate to
                    // invoke.
                    KeyEventHandler keyEventHandler = keyDown;

                    if (keyEventHandler != null)
                    {
                        keyEventHandler(key);
                    }
                }
            }

            foreach (Keys key in lastPressedKeys)
            {
                // A key in the previous snapshot but not in the current one has been released this
                // frame.
                if (!pressedKeys.Contains(key))
                {
                    KeyEventHandler keyEventHandler = keyUp;

                    if (keyEventHandler != null)
                    {
                        keyEventHandler(key);
                    }

                    // KeyPressed is raised after KeyUp, so it fires once per full press, on the
                    // frame the key is let go.
                    keyEventHandler = keyPressed;

                    if (keyEventHandler != null)
                    {
                        keyEventHandler(key);
                    }
                }
            }

            // Copies the current snapshot into lastPressedKeys so the next Update compares against
            // this frame.
            lastPressedKeys.Clear();
            lastPressedKeys.AddRange(pressedKeys);
        }

        private void LoadPressedKeys()
        {
            pressedKeys.Clear();
            pressedKeys.AddRange(Keyboard.GetState().GetPressedKeys());
        }
    }
}
