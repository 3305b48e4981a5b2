// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.SpriteBatch (see README.md): draws into the current target's pixels with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// Each sprite and string is drawn when called, in call order, into the device's current
    /// target (the back buffer or a render target's texture); a cube target gets nothing.
    /// </summary>
    public class SpriteBatch : GraphicsResource
    {
        private SpriteBlendMode blendMode;
        private StateBlock savedState;
        private Surface surface;
        private Bitmap bitmap;
        private System.Drawing.Graphics graphics;
        private bool begun;

        public SpriteBatch(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }

        /// <summary>Sets the device's blend states for the mode; SaveState: End puts the render
        /// state back.</summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (this.begun)
            {
                throw new InvalidOperationException("End must be called before Begin is called again.");
            }
            // sortMode is ignored: sprites are drawn as they are called, whereas XNA keeps them
            // until End and sorts them there, unless the mode is Immediate.
            this.begun = true;
            this.blendMode = blendMode;
            RenderState renderState = this.GraphicsDevice.RenderState;
            this.savedState = stateMode == SaveStateMode.SaveState ? new StateBlock(this.GraphicsDevice) : null;
            // Only these three blend states are set, while XNA's Begin also sets states such as
            // culling, depth buffering and alpha testing for sprites.
            renderState.AlphaBlendEnable = blendMode != SpriteBlendMode.None;
            renderState.SourceBlend = blendMode == SpriteBlendMode.None ? Blend.One : Blend.SourceAlpha;
            renderState.DestinationBlend = blendMode == SpriteBlendMode.AlphaBlend ? Blend.InverseSourceAlpha
                : blendMode == SpriteBlendMode.Additive ? Blend.One : Blend.Zero;
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
            => this.Draw(texture, new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height), color);

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
            System.Drawing.Graphics target = this.Target();
            if (target != null && texture.Surface != this.surface)
            {
                texture.Surface.DrawOn(target, new System.Drawing.Rectangle(destinationRectangle.X, destinationRectangle.Y, destinationRectangle.Width, destinationRectangle.Height), color);
            }
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
            System.Drawing.Graphics target = this.Target();
            if (target != null)
            {
                using (SolidBrush brush = new SolidBrush(Surface.ToDrawing(color)))
                {
                    target.DrawString(text, spriteFont.Font, brush, position.X, position.Y, StringFormat.GenericTypographic);
                }
            }
        }

        public void End()
        {
            if (!this.begun)
            {
                throw new InvalidOperationException("Begin must be called before End.");
            }
            this.begun = false;
            this.Release();
            this.savedState?.Apply();
        }

        protected override void Dispose(bool disposing)
        {
            this.Release();
        }

        private System.Drawing.Graphics Target()
        {
            if (!this.begun)
            {
                throw new InvalidOperationException("Begin must be called before drawing.");
            }
            Surface surface = this.GraphicsDevice.Target;
            Bitmap bitmap = surface?.Bitmap;
            if (bitmap != this.bitmap)
            {
                this.Release();
                if (bitmap != null)
                {
                    this.surface = surface;
                    this.bitmap = bitmap;
                    this.graphics = System.Drawing.Graphics.FromImage(bitmap);
                    // Additive draws as ordinary alpha blending here, because GDI+ offers only
                    // SourceCopy and SourceOver; XNA adds the source colours to the target.
                    this.graphics.CompositingMode = this.blendMode == SpriteBlendMode.None ? CompositingMode.SourceCopy : CompositingMode.SourceOver;
                    this.graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                    this.graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                    this.graphics.PixelOffsetMode = PixelOffsetMode.Half;
                }
            }
            return this.graphics;
        }

        private void Release()
        {
            if (this.graphics != null)
            {
                this.graphics.Dispose();
                this.graphics = null;
                this.surface = null;
                this.bitmap = null;
            }
        }
    }
}
