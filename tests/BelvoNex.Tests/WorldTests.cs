/*
 * Exercises sectors through BoxEntity, a unit-box entity: frustum queries on a simple and an
 * octree sector, the rules for registering an entity, and which lights reach a small volume.
 * Queries use UnitVolumeAt, a camera one unit behind the center with an orthographic box ±0.5 wide
 * and 0.5 to 1.5 deep, which is a unit cube around the center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Lighting;
using BelvoNex.Engine.World.Sectors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BelvoNex.Tests
{
    /// <summary>
    /// A unit box; with an effect it has one batch, drawn from its own vertex buffer.
    /// </summary>
    sealed class BoxEntity : Entity
    {
        /// <summary>
        /// Stays empty when no effect is given, as in every test here, so those boxes carry no
        /// batches.
        /// </summary>
        readonly GeometryBatchCollection batches = new GeometryBatchCollection();

        public BoxEntity(Vector3 position, Effect effect = null, bool castsShadow = false)
            : base(position, Quaternion.Identity, Vector3.One, new BoundingBox(new Vector3(-0.5f), new Vector3(0.5f)), castsShadow)
        {
            if (effect != null)
            {
                GraphicsDevice device = effect.GraphicsDevice;
                VertexBuffer = new VertexBuffer(device, typeof(VertexPosition), 3, ResourceUsage.None);
                var geometry = new GeometryPack(VertexBuffer, new VertexDeclaration(device, VertexPosition.VertexElements),
                    WorldMatrix, 0, 12, 0, 1, PrimitiveType.TriangleList);
                batches.Add(new GeometryBatch(effect, geometry, position));
            }
        }

        public VertexBuffer VertexBuffer { get; }

        /// <summary>
        /// Wraps the same collection on every call.
        /// </summary>
        public override GeometryBatchReadOnlyCollection GetBatches(RenderPassContext context) => new GeometryBatchReadOnlyCollection(batches);
    }

    public class WorldTests
    {
        /// <summary>
        /// Shared ±100 box; the frustum test later moves an entity past it.
        /// </summary>
        static readonly BoundingBox SectorBounds = new BoundingBox(new Vector3(-100), new Vector3(100));

        /// <summary>
        /// The frustum of a 1-unit box around <paramref name="center"/>.
        /// </summary>
        static BoundingFrustum UnitVolumeAt(Vector3 center) =>
            new BoundingFrustum(Matrix.CreateLookAt(center + Vector3.Backward, center, Vector3.Up)
                * Matrix.CreateOrthographicOffCenter(-0.5f, 0.5f, -0.5f, 0.5f, 0.5f, 1.5f));

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FrustumQueryReturnsExactlyTheEntitiesInsideAndNotOneMovedOut(bool octree)
        {
            // Both sector kinds must pass the same assertions.
            Sector sector = octree ? new OctreeSector(SectorBounds, 4) : (Sector)new SimpleSector(SectorBounds);
            // From the origin down -Z, seeing 1 to 50 units ahead within 22.5 degrees of the axis.
            var viewer = new SimpleViewer(Matrix.CreateLookAt(Vector3.Zero, Vector3.Forward, Vector3.Up),
                Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 50));
            var near = new BoxEntity(new Vector3(0, 0, -10));
            var far = new BoxEntity(new Vector3(3, 2, -40));
            // These miss the view in three ways: behind the camera, atan(20/10), about 63 degrees,
            // off axis, and 70 ahead, past the far plane at 50; far sits only about 4 degrees off
            // axis.
            var outside = new[] { new BoxEntity(new Vector3(0, 0, 10)), new BoxEntity(new Vector3(20, 0, -10)), new BoxEntity(new Vector3(0, 0, -70)) };
            foreach (Entity entity in outside.Concat(new[] { near, far }))
            {
                sector.RegisterEntity(entity);
            }

            var visible = new List<Entity>();
            sector.GetEntitiesInVolume(viewer.Frustum, visible);
            // Compared as sets, since the test does not fix the order of results.
            Assert.True(new HashSet<Entity> { near, far }.SetEquals(visible), "visible: " + visible.Count);

            near.Position = new Vector3(0, 0, 30);
            // The list is reused without clearing, so this assertion requires the query to replace
            // its contents; near now lies behind the camera.
            sector.GetEntitiesInVolume(viewer.Frustum, visible);
            Assert.Equal(new Entity[] { far }, visible);

            // Moved out of the sector's box, it is still found where it went.
            near.Position = new Vector3(0, 0, 150);
            // The cube around the new position is small enough that only near can be in it.
            sector.GetEntitiesInVolume(UnitVolumeAt(near.Position), visible);
            Assert.Equal(new Entity[] { near }, visible);
        }

        [Fact]
        public void RegisteringWithAnotherSectorsManagerOrTwiceFails()
        {
            var sector = new SimpleSector(SectorBounds);
            var other = new SimpleSector(SectorBounds);
            var entity = new BoxEntity(Vector3.Zero);

            // A manager belonging to another sector is refused, and the failed call leaves that
            // sector with no entities.
            Assert.Throws<InvalidOperationException>(() => sector.RegisterEntity(entity, other.DefaultSpatialManager));
            Assert.Empty(other.Entities);

            sector.RegisterEntity(entity);
            // A second registration throws and leaves a single entry.
            Assert.Throws<InvalidOperationException>(() => sector.RegisterEntity(entity));
            Assert.Equal(new Entity[] { entity }, sector.Entities);
        }

        [Theory]
        [InlineData(0, -10, 0, "spot")]
        [InlineData(0, -35, 0, "")]
        [InlineData(53, 0, 0, "point")]
        [InlineData(57, 0, 0, "")]
        public void LightsLightTheVolumesTheyReachAndNoneBeyond(float x, float y, float z, string expected)
        {
            var sector = new SimpleSector(SectorBounds);
            // Down from the origin, 1 to 30 units, in a 45 degree cone; and a 5-unit sphere at (50, 0, 0).
            var spot = new SpotLight(new Spot(Vector3.Zero, Vector3.Down, MathHelper.PiOver4, 1, 30), Color.White, 1, 0, false);
            var point = new PointLight(new Vector3(50, 0, 0), 1, 5, Color.White, 1, 0, false);
            sector.Lights.Add(spot);
            sector.Lights.Add(point);

            var lights = new List<Light>();
            // The cube at y = -10 sits within the spot's 30-unit reach, while at y = -35 it spans
            // -34.5 to -35.5, past it; at x = 53 it spans 52.5 to 53.5, within 5 of the point
            // light, while at x = 57 its nearest face is 6.5 away.
            sector.GetLightsLightingVolume(UnitVolumeAt(new Vector3(x, y, z)), lights);

            // Labels each light found; an empty string means no light reaches the volume.
            Assert.Equal(expected, string.Join(",", lights.Select(l => l == spot ? "spot" : "point")));
        }
    }
}
