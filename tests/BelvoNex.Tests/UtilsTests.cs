/*
 * Checks MathUtils and Spot against hand-worked geometry: a rotated and moved box, the up vector
 * picked for a direction, a scissor rectangle clamped to a viewport, and a spot frustum whose
 * fields change between assertions.
 */
using System;
using BelvoNex.Engine.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BelvoNex.Tests
{
    public class UtilsTests
    {
        /// <summary>
        /// A point counts as seen when a 0.01-radius sphere around it touches the frustum, so
        /// points lying exactly on a plane count too.
        /// </summary>
        static bool Sees(Spot spot, Vector3 point)
        {
            return spot.Frustum.Intersects(new BoundingSphere(point, 0.01f));
        }

        [Fact]
        public void TransformBoundingBoxEnclosesTheRotatedAndMovedCorners()
        {
            var box = new BoundingBox(new Vector3(-1, -2, -1), new Vector3(1, 2, 1));
            var transform = Matrix.CreateRotationY(MathHelper.PiOver4) * Matrix.CreateTranslation(10, 0, 0);

            BoundingBox result = MathUtils.TransformBoundingBox(box, transform);

            // A 45 degree turn about Y puts the corners (±1, ±1) of the X-Z square onto the axes
            // at distance √2, then X shifts by 10; Y stays at ±2.
            float half = (float)Math.Sqrt(2);
            Assert.Equal(10 - half, result.Min.X, 4);
            Assert.Equal(10 + half, result.Max.X, 4);
            Assert.Equal(-2, result.Min.Y, 4);
            Assert.Equal(2, result.Max.Y, 4);
            Assert.Equal(-half, result.Min.Z, 4);
            Assert.Equal(half, result.Max.Z, 4);
        }

        [Fact]
        public void UpVectorIsUpUnlessTheDirectionIsVertical()
        {
            Assert.Equal(Vector3.Up, MathUtils.GetUpVectorForDirection(new Vector3(1, -1, 0)));
            // Down is parallel to Vector3.Up, so Backward is expected instead.
            Assert.Equal(Vector3.Backward, MathUtils.GetUpVectorForDirection(Vector3.Down));
            Assert.Throws<ArgumentException>(() => MathUtils.GetUpVectorForDirection(Vector3.Zero));
        }

        [Fact]
        public void ScissorRectangleIsClampedToTheViewport()
        {
            // At distance 10 a 90 degree view spans -10..10, so -5..5 maps to pixels 50..150
            // across the width of 200 and 25..75 across the height of 100.
            Matrix viewProjection = Matrix.CreateLookAt(new Vector3(0, 0, 10), Vector3.Zero, Vector3.Up) *
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1, 1, 100);
            var viewport = new Viewport();
            viewport.Width = 200;
            viewport.Height = 100;

            Rectangle inside = MathUtils.CalculateScissorRectangle(
                new[] { new Vector3(-5, -5, 0), new Vector3(5, 5, 0) }, viewProjection, viewport);
            Rectangle beyond = MathUtils.CalculateScissorRectangle(
                new[] { new Vector3(-50, -50, 0), new Vector3(50, 50, 0) }, viewProjection, viewport);
            Rectangle leftOff = MathUtils.CalculateScissorRectangle(
                new[] { new Vector3(-50, -5, 0), new Vector3(5, 5, 0) }, viewProjection, viewport);

            Assert.Equal(new Rectangle(50, 25, 100, 50), inside);
            // Corners at ±50 project past every edge and clamp to the whole viewport; with only
            // the left edge off, X runs 0..150.
            Assert.Equal(new Rectangle(0, 0, 200, 100), beyond);
            Assert.Equal(new Rectangle(0, 25, 150, 50), leftOff);
        }

        [Fact]
        public void SpotFrustumFollowsPositionDirectionAngleAndDistances()
        {
            var spot = new Spot(Vector3.Zero, Vector3.Forward, MathHelper.PiOver4, 1, 10);
            Assert.True(Sees(spot, new Vector3(0, 0, -5)));
            Assert.False(Sees(spot, new Vector3(0, 0, -0.5f)));
            Assert.False(Sees(spot, new Vector3(0, 0, -11)));
            // Angle acts as the whole opening: π/4 allows 22.5 degrees off axis, and (3, 0, -5)
            // sits atan(3/5), about 31 degrees, off axis, so it is outside now and inside at π/2.
            Assert.False(Sees(spot, new Vector3(3, 0, -5)));

            spot.Angle = MathHelper.PiOver2;
            Assert.True(Sees(spot, new Vector3(3, 0, -5)));

            spot.Position = new Vector3(0, 0, 20);
            // From z = 20 looking down -Z, z = -5 is 25 ahead, past the 10-unit limit, while z =
            // 15 is only 5 ahead.
            Assert.False(Sees(spot, new Vector3(0, 0, -5)));
            Assert.True(Sees(spot, new Vector3(0, 0, 15)));

            spot.Direction = Vector3.Down;
            Assert.True(Sees(spot, new Vector3(0, -5, 20)));
            Assert.False(Sees(spot, new Vector3(0, 0, 15)));

            spot.MaxDistance = 20;
            // 15 units below lies beyond the old limit of 10.
            Assert.True(Sees(spot, new Vector3(0, -15, 20)));
        }
    }
}
