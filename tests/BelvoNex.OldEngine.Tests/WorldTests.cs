/*
 * Checks the old engine's sector tree. Entities sit in nodes chosen by their box and by the
 * sector's depth limit, the tree follows their moves, removal works, and frustum queries find the
 * right entities. BoxEntity supplies a unit box around each position. The assembly attribute makes
 * the whole test assembly run serially.
 */
using System.Collections.ObjectModel;
using BelvoNex.Graphics;
using BelvoNex.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

// The engine keeps its services in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelvoNex.OldEngine.Tests
{
    /// <summary>
    /// A 1-unit box.
    /// </summary>
    sealed class BoxEntity : Entity
    {
        /// <summary>
        /// The box spans -0.5 to 0.5 on each axis around the position, with no rotation and unit
        /// scale.
        /// </summary>
        public BoxEntity(Vector3 position)
            : base(position, Vector3.Zero, Vector3.One, new BoundingBox(new Vector3(-0.5f), new Vector3(0.5f)))
        {
        }
    }

    public class WorldTests
    {
        [Fact]
        public void EntitySitsInTheDeepestNodeThatHoldsItWithinTheDepthAndFollowsItsMoves()
        {
            // A 64-unit sector halved at most twice: its smallest nodes are 16 units.
            Sector sector = new Sector(new BoundingBox(new Vector3(-32), new Vector3(32)), 2, Color.Gray);
            // This box spans 4 to 5 on each axis. That fits inside the octant (0..32) and again
            // inside the depth-2 node (0..16).
            BoxEntity small = new BoxEntity(new Vector3(4.5f));
            // This box spans -0.5 to 0.5 and so crosses the root's split planes. It can only stay
            // in the root node.
            BoxEntity straddling = new BoxEntity(Vector3.Zero);
            sector.AddEntity(small);
            sector.AddEntity(straddling);

            Assert.Same(sector, small.Sector);
            Assert.Equal(new BoundingBox(Vector3.Zero, new Vector3(16)), small.Node.Boundary);
            Assert.Equal(sector.Boundary, straddling.Node.Boundary);

            // The new box spans x -21..-20 and y, z 4..5. That lies inside the depth-2 node from
            // (-32, 0, 0) to (-16, 16, 16).
            small.Position = new Vector3(-20.5f, 4.5f, 4.5f);
            Assert.Equal(new BoundingBox(new Vector3(-32, 0, 0), new Vector3(-16, 16, 16)), small.Node.Boundary);

            sector.RemoveEntity(small);
            Assert.Null(small.Sector);
            Assert.Equal(new Entity[] { straddling }, sector.Entities);
        }

        [Fact]
        public void VolumeQueryFindsTheEntitiesTheFrustumReachesAndNotOneMovedOut()
        {
            // The sector is 200 units wide and may be halved up to four times.
            Sector sector = new Sector(new BoundingBox(new Vector3(-100), new Vector3(100)), 4, Color.Gray);
            // From the origin down -Z, seeing 1 to 50 units ahead within 22.5 degrees of the axis
            // (8.3 units aside at 20 ahead).
            Camera camera = new Camera(Vector3.Zero, Vector2.Zero, MathHelper.PiOver4, 1, 1, 50);
            // ahead sits on the view axis, 20 units in.
            BoxEntity ahead = new BoxEntity(new Vector3(0, 0, -20));
            // onEdge's box spans x 7.5 to 8.5. Since 7.5 is below the 8.3 half-width at that
            // depth, the box crosses the side plane and is partly inside.
            BoxEntity onEdge = new BoxEntity(new Vector3(8, 0, -20));
            // These three lie behind the camera, 30 units aside, and past the 50-unit far plane;
            // none of them may be found.
            foreach (Vector3 position in new[] { new Vector3(0, 0, 20), new Vector3(30, 0, -20), new Vector3(0, 0, -70) })
                sector.AddEntity(new BoxEntity(position));
            sector.AddEntity(ahead);
            sector.AddEntity(onEdge);

            Collection<Entity> found = new Collection<Entity>();
            sector.GetEntitiesInVolume(camera.Frustum, found);
            Assert.Equal(2, found.Count);
            Assert.Contains(ahead, found);
            Assert.Contains(onEdge, found);

            // ahead is moved behind the camera, so the second query shows the tree tracks the
            // move.
            ahead.Position = new Vector3(0, 0, 20);
            // found is emptied first, so the assert sees only the second query's result.
            found.Clear();
            sector.GetEntitiesInVolume(camera.Frustum, found);
            Assert.Equal(new Entity[] { onEdge }, found);
        }
    }
}
