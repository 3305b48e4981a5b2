/*
 * Checks the old engine's HDR processor and matrix view. One test covers which surface formats the
 * processor's constructor accepts. Another recovers the viewer position from a look-at matrix. The
 * last starts a device and the engine services, captures the effect of the last draw call the
 * processor makes, then sets HDR properties and reads them back as effect parameters.
 */
using System;
using BelvoNex.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BelvoNex.OldEngine.Tests
{
    public class GraphicsTests
    {
        [Fact]
        public void HDRProcessorRefusesAFormatThatIsNotFloatingPoint()
        {
            // Color must throw ArgumentException, while HalfVector4 must be accepted and reported
            // back by the SurfaceFormat property.
            Assert.Throws<ArgumentException>(() => new HDRProcessor(SurfaceFormat.Color));
            Assert.Equal(SurfaceFormat.HalfVector4, new HDRProcessor(SurfaceFormat.HalfVector4).SurfaceFormat);
        }

        [Fact]
        public void MatrixViewPutsTheViewerAtTheEyeOfARotatedView()
        {
            // The eye (3, 4, 5) lies off every axis, so the view matrix carries a real rotation.
            // Negating its translation row would not give the eye back; the view has to undo the
            // rotation as well.
            Vector3 eye = new Vector3(3, 4, 5);
            SimpleMatrixView view = new SimpleMatrixView(Matrix.CreateLookAt(eye, Vector3.Zero, Vector3.Up), Matrix.CreatePerspectiveFieldOfView(1, 1, 1, 10));
            // The 1e-4 tolerance allows for float rounding when the rotation is undone.
            Assert.InRange((eye - view.ViewerPosition).Length(), 0, 1e-4f);
        }

        [Fact]
        public void HDRValuesSetWhileRunningReachTheEffect()
        {
            using (Game game = new Game())
            {
                GraphicsDeviceManager graphics = new GraphicsDeviceManager(game);
                graphics.CreateDevice();
                Engine.StartServices(game, 0);
                Effect effect = null;
                // The handler overwrites effect on every draw, so after processing it holds the
                // effect of the last draw call made.
                graphics.GraphicsDevice.DrawCallMade += call => effect = call.Effect;
                HDRProcessor processor = new HDRProcessor(SurfaceFormat.HalfVector4);
                // One processing call is needed so that an effect exists to capture; the target
                // matches the processor's HalfVector4 format.
                processor.ProcessWithAdaptation(new RenderTarget2D(graphics.GraphicsDevice, 64, 64, 1, SurfaceFormat.HalfVector4), 0, 0.1f);

                // These properties are set after processing, and no further Process call follows.
                // The asserts therefore show that setting a property writes straight into the
                // captured effect.
                processor.Exposure = 1.5f;
                processor.GaussianScalar = 0.3f;
                processor.BloomIntensity = 2;
                processor.UseBlueShift = true;

                Assert.Equal(1.5f, effect.Parameters["fExposure"].Value);
                Assert.Equal(0.3f, effect.Parameters["fGaussianScalar"].Value);
                Assert.Equal(2f, effect.Parameters["fBloomIntensity"].Value);
                Assert.Equal(true, effect.Parameters["bUseBlueShift"].Value);
                Engine.StopServices();

                // Disposed, it makes nothing again for a new device (the engine's content is gone).
                processor.Dispose();
                graphics.Dispose();
                // The test passes only if recreating the device after the processor is disposed
                // throws nothing.
                graphics.CreateDevice();
            }
        }
    }
}
