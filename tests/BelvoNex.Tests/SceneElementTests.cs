using System;
using System.Collections.Generic;
using System.Linq;
using BelvoNex.ContentPipeline.Model;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.Effects;
using BelvoNex.Engine.Graphics.Postprocessing;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.World.Sectors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BelvoNex.Tests
{
    /// <summary>
    /// What the demos put in their scenes: model entities, particle systems, light shafts and filters.
    /// </summary>
    public class SceneElementTests
    {
        /// <summary>
        /// Compares the six bounds as one array, so a failure shows every coordinate at once. Each
        /// pair only has to agree within 1e-4.
        /// </summary>
        static void AssertBox(Vector3 min, Vector3 max, BoundingBox box)
        {
            Assert.Equal(new[] { min.X, min.Y, min.Z, max.X, max.Y, max.Z },
                new[] { box.Min.X, box.Min.Y, box.Min.Z, box.Max.X, box.Max.Y, box.Max.Z }, new FloatComparer());
        }

        sealed class FloatComparer : IEqualityComparer<float>
        {
            public bool Equals(float x, float y) => Math.Abs(x - y) < 1e-4f;

            /// <summary>
            /// A constant hash keeps values that compare equal within the tolerance in the same
            /// bucket; any real hash would split them.
            /// </summary>
            public int GetHashCode(float value) => 0;
        }

        [Fact]
        public void ModelEntityWorldBoundsFollowItsTagAndItsPositionAndOrientation()
        {
            // Builds a box whose tag gives half-extents of 25 in X and Z and 0.5 in Y. The
            // expected values below depend on those sizes.
            ContentPipelineTests.BuildBox("TaggedBox", nameof(BelvoNexModelProcessor));
            ModelEntity entity = null;
            // Only one frame is run. The assertions read the entity's WorldBoundary afterwards,
            // outside the game loop.
            GameRunner.Run(new SceneGame(scene => entity = new ModelEntity("TaggedBox", new ContentManager(scene.Services, "TestContent"),
                scene.Renderer, new Vector3(10, 0, 0), Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver4), true)), 1);

            // The tag's slab turned 45 degrees about Y reaches half its diagonal along X and Z.
            float halfDiagonal = 25 * (float)Math.Sqrt(2);
            // The rotated X extent is 25·cos45° + 25·sin45° = 25·√2 ≈ 35.36, centred on x = 10.
            // The thin Y extent is unchanged by a turn about Y.
            AssertBox(new Vector3(10 - halfDiagonal, -0.5f, -halfDiagonal), new Vector3(10 + halfDiagonal, 0.5f, halfDiagonal), entity.WorldBoundary);

            // Setting Position and Orientation must be enough for WorldBoundary to be recomputed.
            // No update or draw runs between these lines.
            entity.Position = new Vector3(0, 5, 0);
            entity.Orientation = Quaternion.Identity;
            AssertBox(new Vector3(-25, 4.5f, -25), new Vector3(25, 5.5f, 25), entity.WorldBoundary);
        }

        [Fact]
        public void ModelWithoutTagIsBoundedByItsMeshSpheres()
        {
            ContentPipelineTests.BuildBox("PlainBox", "ModelProcessor");
            MeshEntity entity = null;
            GameRunner.Run(new SceneGame(scene => entity = new MeshEntity("PlainBox", new ContentManager(scene.Services, "TestContent"),
                scene.Services, new Vector3(0, 0, -3), Quaternion.Identity)), 1);

            // The mesh's sphere passes through the box's corners.
            float radius = (float)Math.Sqrt(1250.25);
            Assert.Null(entity.Model.Tag);
            // The radius is √(25² + 0.5² + 25²) = √1250.25 ≈ 35.36, the distance from the centre
            // to a corner. The sphere's bounding box is centred on the entity's z of -3.
            AssertBox(new Vector3(-radius, -radius, -3 - radius), new Vector3(radius, radius, -3 + radius), entity.WorldBoundary);
        }

        [Fact]
        public void ParticleSystemEmitsAtItsRateFollowsItsPositionAndRetiresParticlesAfterTheirLifetime()
        {
            var drawn = new List<(int Count, ParticleVertex[] Live, float Now)>();
            bool originLeftBehind = true;
            GameRunner.Run(new SceneGame(scene =>
            {
                var settings = new ParticleSystemSettings { MaxParticles = 100, LifeTime = 1, ParticlesPerSecond = 20, MinStartVelocity = Vector3.Up, MaxStartVelocity = Vector3.Up };
                var system = new ParticleSystem(Vector3.Zero, settings, new SinglePointEmitter(), scene.Renderer);
                var context = new RenderPassContext(scene.Viewer, new List<Entity>(), new List<VisualEffect> { system }, scene.Sector);
                // The drawn particles are the youngest of those uploaded, which their velocity marks.
                scene.Device.DrawCallMade += call =>
                {
                    if (call.PrimitiveType == PrimitiveType.PointList)
                    {
                        // Holds all MaxParticles slots, because the buffer may contain slots
                        // beyond those drawn.
                        var slots = new ParticleVertex[settings.MaxParticles];
                        call.VertexBuffer.GetData(slots);
                        // Slots never filled have zero velocity, so filtering on Vector3.Up drops
                        // them. Ordering by creation time and taking PrimitiveCount leaves the
                        // particles actually drawn.
                        drawn.Add((call.PrimitiveCount, slots.Where(p => p.Velocity == Vector3.Up).OrderByDescending(p => p.CreationTime).Take(call.PrimitiveCount).ToArray(),
                            (float)call.Effect.Parameters["CurrentTime"].Value));
                    }
                };

                // Drawn at 0.5 s and 1.5 s at the origin, then at 3 s, 1.5 s after a move.
                TimeSpan step = TimeSpan.FromSeconds(0.02), total = TimeSpan.Zero;
                // At 0.02 s per update, the 25, 50 and 75 steps end at 0.5 s, 1.5 s and 3 s. One
                // transparent pass runs at each of those times.
                foreach (int steps in new[] { 25, 50, 75 })
                {
                    if (steps == 75)
                    {
                        // The move happens at 1.5 s, so every particle alive at 3 s (born after 2
                        // s) was emitted at (5, 0, 0).
                        system.Position = new Vector3(5, 0, 0);
                    }

                    for (int i = 0; i < steps; i++)
                    {
                        total += step;
                        system.Update(new GameTime(total, step, total, step));
                    }

                    scene.Renderer.TransparentPassProvider.Perform(context);
                }

                // One particle each 2.5 s, living 1 s: with none left (at 3.5 s) the clock restarts, and the
                // origin, left at 4 s, is out of the system's bounds once the last particle from it has died.
                var sparse = new ParticleSystem(Vector3.Zero, new ParticleSystemSettings { MaxParticles = 10, LifeTime = 1, ParticlesPerSecond = 0.4f },
                    new SinglePointEmitter(), scene.Renderer);
                step = TimeSpan.FromSeconds(0.1);
                // TimeSpan sums whole ticks, so 0.1 s steps reach 5.5 s exactly. The bound of 5.55
                // makes that last step run, for 55 updates in all.
                for (total = step; total.TotalSeconds < 5.55; total += step)
                {
                    sparse.Position = total.TotalSeconds < 4 ? Vector3.Zero : new Vector3(50, 0, 0);
                    sparse.Update(new GameTime(total, step, total, step));
                }
                // Asks whether the system still covers a unit sphere at its old position.
                originLeftBehind = sparse.AffectsVolume(new BoundingSphere(Vector3.Zero, 1));
            }), 1);

            // 20 a second: 10 after half a second, then the 20 of the last second, older ones retired.
            Assert.Equal(3, drawn.Count);
            // Each count allows one less than the ideal, since emission at 20 per second may fall
            // one short at a step boundary.
            Assert.InRange(drawn[0].Count, 9, 10);
            Assert.InRange(drawn[1].Count, 19, 20);
            Assert.InRange(drawn[2].Count, 19, 20);
            Assert.All(drawn[0].Live.Concat(drawn[1].Live), p => Assert.Equal(Vector3.Zero, p.Position));
            Assert.All(drawn[2].Live, p => Assert.Equal(new Vector3(5, 0, 0), p.Position));
            // Every drawn particle must have been born within one lifetime of the effect's
            // CurrentTime. That confirms older particles were retired.
            Assert.All(drawn, d => Assert.All(d.Live, p => Assert.InRange(d.Now - p.CreationTime, 0, 1)));
            Assert.False(originLeftBehind);
        }

        [Theory]
        [InlineData(0, 5, 0, true)]
        [InlineData(5, 5, 0, false)]
        public void LightShaftAffectsTheBoundsOfItsSpot(float x, float y, float z, bool affected)
        {
            using (var game = new Game())
            {
                // Down from (0, 10, 0), 1 to 10 units, 45 degrees wide: it reaches 4.14 from the axis at y = 0.
                var spot = new Spot(new Vector3(0, 10, 0), Vector3.Down, MathHelper.PiOver4, 1, 10);
                // The sector is large enough to contain both the original and the moved test
                // volume.
                var sector = new SimpleSector(new BoundingBox(new Vector3(-100), new Vector3(100)));
                sector.VisualEffects.Add(new LightShaft(new Renderer(game), spot));
                var center = new Vector3(x, y, z);
                var effects = new List<VisualEffect>();

                // The same 0.5-unit volume is tried as a box, then as a sphere. For (0, 5, 0),
                // which lies on the axis, the shaft should match. For (5, 5, 0) it should not,
                // since the cone's radius at y = 5 is only about 2.07.
                sector.GetVisualEffectsAffectingVolume(new BoundingBox(center - new Vector3(0.25f), center + new Vector3(0.25f)), effects);
                Assert.Equal(affected, effects.Count == 1);
                sector.GetVisualEffectsAffectingVolume(new BoundingSphere(center, 0.25f), effects);
                Assert.Equal(affected, effects.Count == 1);

                // The shaft follows its spot; seen through a frustum around the moved centre.
                spot.Position += new Vector3(20, 0, 0);
                center += new Vector3(20, 0, 0);
                // The eye is one unit behind the centre, with an orthographic range of ±0.25 and
                // depths 0.75 to 1.25. That makes the frustum a 0.5-unit cube around the moved
                // centre, like the box and sphere.
                sector.GetVisualEffectsAffectingVolume(new BoundingFrustum(Matrix.CreateLookAt(center + Vector3.Backward, center, Vector3.Up)
                    * Matrix.CreateOrthographicOffCenter(-0.25f, 0.25f, -0.25f, 0.25f, 0.75f, 1.25f)), effects);
                Assert.Equal(affected, effects.Count == 1);
            }
        }

        [Fact]
        public void FilterChainRunsOnlyTheEnabledFiltersInOrder()
        {
            var applied = new List<string>();
            float[] blurWeights = null;
            GameRunner.Run(new SceneGame(scene =>
            {
                var filters = new PostprocessFilter[] { new BloomFilter(scene.Renderer), new ColorToGrayScaleFilter(scene.Renderer), new RadialBlurFilter(scene.Renderer),
                    new HorizontalGaussianBlurFilter(scene.Renderer), new VerticalGaussianBlurFilter(scene.Renderer) { BlurAmount = 0 } };
                // Disables grayscale and horizontal blur. The test expects only bloom, radial and
                // vertical, still in list order.
                filters[1].Enabled = filters[3].Enabled = false;
                foreach (PostprocessFilter filter in filters)
                {
                    scene.View.PostprocessingFilters.Add(filter);
                }

                // A filter's result is drawn into the view's target; a blur's offsets tell its direction.
                RenderTarget2D viewTarget = ((RenderTarget2DHolder)scene.View.RenderTarget).Target;
                scene.Device.DrawCallMade += call =>
                {
                    if (call.RenderTarget == viewTarget && call.Technique == PostprocessFilter.RenderResultsTechniqueName)
                    {
                        EffectParameterCollection parameters = call.Effect.Parameters;
                        // Each filter is identified by the parameters its effect exposes. For the
                        // Gaussian blurs, a zero X in the second offset means the samples step
                        // along Y.
                        applied.Add(parameters["BrightPassResult"] != null ? "bloom" : parameters["BlurStep"] != null ? "radial"
                            : parameters["Offsets"] == null ? "grayscale" : ((Vector2[])parameters["Offsets"].Value)[1].X == 0 ? "vertical" : "horizontal");
                        // Keeps the last non-null weights seen. Only the vertical blur is enabled,
                        // so these are its weights.
                        blurWeights = (float[])parameters["Weights"]?.Value ?? blurWeights;
                    }
                };
            }), 1);

            // The order of entries follows the order of draw calls into the view target.
            Assert.Equal(new[] { "bloom", "radial", "vertical" }, applied);
            // A blur amount of 0 leaves the image as it is: all the weight on the centre sample.
            Assert.Equal(new float[] { 1 }.Concat(new float[14]), blurWeights);
        }
    }
}
