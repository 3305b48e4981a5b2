// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Input.Mouse and MouseState (see README.md): the real pointer.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    public static class Mouse
    {
        /// <summary>The window whose client area positions are relative to; zero means the game
        /// window.</summary>
        public static IntPtr WindowHandle { get; set; }

        /// <summary>The window of the game constructed or run last.</summary>
        internal static Control GameWindow { get; set; }

        public static MouseState GetState()
        {
            Control window = Window();
            Point position = Control.MousePosition;
            if (window != null)
            {
                position = window.PointToClient(position);
            }
            return new MouseState(position.X, position.Y);
        }

        /// <summary>Moves the pointer to a position in the window's client area.</summary>
        public static void SetPosition(int x, int y)
        {
            Control window = Window();
            Point position = new Point(x, y);
            Cursor.Position = window != null ? window.PointToScreen(position) : position;
        }

        private static Control Window()
        {
            Control window = WindowHandle != IntPtr.Zero ? Control.FromHandle(WindowHandle) : null;
            if (window == null || window.IsDisposed)
            {
                window = GameWindow;
            }
            return window == null || window.IsDisposed ? null : window;
        }
    }

    public struct MouseState
    {
        internal MouseState(int x, int y)
        {
            this.X = x;
            this.Y = y;
        }

        public int X { get; }

        public int Y { get; }
    }
}
