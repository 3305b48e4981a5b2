/*
 * Names the two axes a Gaussian blur pass can run along.
 */
namespace BelvoNex.Engine.Graphics.Postprocessing
{
    public enum GaussianBlurDirection { Horizontal, Vertical };
}
