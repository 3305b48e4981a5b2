// Stand-in for XNA 1.0's Microsoft.Xna.Framework.GameWindow (see README.md): a WinForms window.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        internal GameWindow()
        {
            this.Form = new GameForm();
            // The window itself is made now, while the game holds the window lock.
            _ = this.Form.Handle;
        }

        internal GameForm Form { get; }

        /// <summary>The client area, in screen coordinates.</summary>
        public Rectangle ClientBounds
        {
            get
            {
                Point origin = this.Form.PointToScreen(Point.Empty);
                Size size = this.Form.ClientSize;
                return new Rectangle(origin.X, origin.Y, size.Width, size.Height);
            }
        }

        public IntPtr Handle => this.Form.Handle;

        public string Title
        {
            get { return this.Form.Text; }
            set { this.Form.Text = value; }
        }
    }

    /// <summary>
    /// Shows the presented back buffer and feeds its key events to <see cref="Input.Keyboard"/>.
    /// </summary>
    internal sealed class GameForm : Form
    {
        private Graphics.Surface presented;
        private System.Drawing.Graphics screen;

        public GameForm()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = Point.Empty;
            this.ClientSize = new Size(800, 600);
            this.KeyPreview = true;
        }

        /// <summary>True while this window has the focus.</summary>
        public bool IsActive => !this.IsDisposed && (Form.ActiveForm == this || this.ContainsFocus);

        /// <summary>Paints the back buffer onto the window.</summary>
        public void Present(Graphics.Surface backBuffer)
        {
            this.presented = backBuffer;
            if (!this.IsDisposed && this.Visible)
            {
                // One Graphics is kept for the window: creating one per frame makes Mono's
                // message pump slow down.
                if (this.screen == null)
                {
                    this.screen = this.CreateGraphics();
                }
                this.DrawPresented(this.screen);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.presented != null)
            {
                this.DrawPresented(e.Graphics);
            }
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            this.ReleaseScreen();
            base.OnClientSizeChanged(e);
        }

        protected override bool IsInputKey(Keys keyData) => true;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Input.Keyboard.SetKeyDown(ToXna(e.KeyCode), true);
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            Input.Keyboard.SetKeyDown(ToXna(e.KeyCode), false);
            base.OnKeyUp(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            Input.Keyboard.ReleaseAll();
            base.OnDeactivate(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseScreen();
            }
            base.Dispose(disposing);
        }

        private void DrawPresented(System.Drawing.Graphics graphics)
            => this.presented.DrawOn(graphics, new System.Drawing.Rectangle(0, 0, this.presented.Width, this.presented.Height), Graphics.Color.White);

        private void ReleaseScreen()
        {
            if (this.screen != null)
            {
                this.screen.Dispose();
                this.screen = null;
            }
        }

        /// <summary>XNA's key values are the Windows key codes; WinForms reports the modifier keys
        /// without their side.</summary>
        private static Input.Keys ToXna(System.Windows.Forms.Keys code)
        {
            switch (code)
            {
                case System.Windows.Forms.Keys.ShiftKey:
                    return Input.Keys.LeftShift;
                case System.Windows.Forms.Keys.ControlKey:
                    return Input.Keys.LeftControl;
                case System.Windows.Forms.Keys.Menu:
                    return Input.Keys.LeftAlt;
                default:
                    return (Input.Keys)(int)code;
            }
        }
    }
}
