/*
 * Simulates a particle effect as a ring of point-sprite vertices and tracks the region those
 * particles can cover, for culling and sorting. Update advances a local clock, extends a trail of
 * past system positions, retires expired particles, frees slots retired at least three frames ago,
 * and spawns new ones at a fixed rate from the emitter. Render, reached through the single Batch
 * and only in transparent passes, uploads particles not yet sent to the vertex buffer and draws
 * the live range. The effect receives the settings, the clock and the viewport height. Each trail
 * block's box is the particle reach box moved to each recorded position, and their union answers
 * AffectsVolume.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics.PassAlgorithmProviders;
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics.Effects
{
    public class ParticleSystem : VisualEffect
    {
        /// <summary>
        /// Maximum number of trail positions per boundary block, also used as the vertex-buffer
        /// size multiplier and as the stride passed to SetData and SetSource.
        /// </summary>
        private const int BoundaryEntriesInList = 32;
        private const string ParticleEffectResourceName = @"Shaders/Particles";
        private Random random = new Random();
        private ParticleSystemSettings settings;
        private ParticleEmitter emitter;
        #region Particle Array/VertexBuffer
        /// <summary>
        /// Ring buffer of particles; the index fields below split it into consecutive segments that
        /// wrap around the array end.
        /// </summary>
        private ParticleVertex[] particles;
        /// <summary>
        /// Renderer frame number at which each slot was retired, read by FreeRetiredParticles.
        /// </summary>
        private Decimal[] particleFrameNumbers;
        /// <summary>
        /// Segments: [firstRetired, firstActive) retired but held back, [firstActive, firstNew)
        /// live and uploaded, [firstNew, firstFree) live but not yet uploaded, [firstFree,
        /// firstRetired) free.
        /// </summary>
        private int firstActiveParticle;
        private int firstNewParticle;
        private int firstFreeParticle;
        private int firstRetiredParticle;
        #endregion
        #region Time Drive
        /// <summary>
        /// Seconds since construction or since the last reset in Update when no particle was alive;
        /// creation times and trail times use this clock.
        /// </summary>
        private float currentTime;
        /// <summary>
        /// Reciprocal of ParticlesPerSecond, e.g. 20 per second gives 0.05 seconds.
        /// </summary>
        private float timeBetweenParticles;
        /// <summary>
        /// Unspent spawn time carried from one AddNewParticles call into the next.
        /// </summary>
        private float timeLeftOver;
        #endregion
        /// <summary>
        /// Holds the one Batch that forwards rendering here; emptyBatchCollection is handed out for
        /// every non-transparent pass.
        /// </summary>
        private VirtualBatchCollection batchCollection = new VirtualBatchCollection();
        private VirtualBatchReadOnlyCollection batchReadOnlyCollection;
        private VirtualBatchCollection emptyBatchCollection = new VirtualBatchCollection();
        private VirtualBatchReadOnlyCollection emptyBatchReadOnlyCollection;
        /// <summary>
        /// Pure translation to position; emitter positions are local and pass through it in
        /// AddNewParticles.
        /// </summary>
        private Matrix transformation;
        private Vector3 position;
        /// <summary>
        /// Trail blocks, newest first; inside each block entries are also newest first, so the
        /// oldest entry is always at the tail of the last block.
        /// </summary>
        private LinkedList<BoundaryBlockEntry> boundaryBlockList = new LinkedList<BoundaryBlockEntry>();
        /// <summary>
        /// Box, relative to the system origin, that one particle can reach over its lifetime,
        /// including the emitter's own boundary.
        /// </summary>
        private BoundingBox originBoundary;
        /// <summary>
        /// Union of all block boundaries; a cheap first test in AffectsVolume and the source of the
        /// sort origin.
        /// </summary>
        private BoundingBox totalBoundary;
        #region Graphics Part
        private VertexBuffer vertexBuffer;
        private VertexDeclaration vertexDeclaration;
        private Effect effect;
        private Texture2D texture;
        private EffectParameter viewportHeightEffectParameter;
        private EffectParameter timeEffectParameter;
        /// <summary>
        /// Captures device state before drawing so Render can restore it afterwards.
        /// </summary>
        private StateBlock savedState;
        #endregion
        #region Public Interface
        /// <summary>
        /// Only transparent passes receive the particle batch; any other pass gets an empty
        /// collection, so particles are drawn once per frame.
        /// </summary>
        public override VirtualBatchReadOnlyCollection GetVirtualBatchesForPass(RenderPassAlgorithmProvider pass)
        {
            // Transparent pass
            if (pass is TransparentPassProviderBase)
            {
                // Moves the sort origin to the center of the current trail box each time, so depth
                // sorting follows the moving system.
                batchCollection[0].SortOrigin = MathUtils.GetBoundingBoxCenter(totalBoundary);
                return batchReadOnlyCollection;
            }
            return emptyBatchReadOnlyCollection;
        }
        public Vector3 MinStartVelocity
        {
            get
            {
                return settings.MinStartVelocity;
            }
            set
            {
                // An unchanged value returns before validation and before any recalculation.
                if (value != settings.MinStartVelocity)
                {
                    // Each component is checked separately, so min may equal max but may not
                    // exceed it on any axis.
                    if (value.X > settings.MaxStartVelocity.X || value.Y > settings.MaxStartVelocity.Y
                        || value.Z > settings.MaxStartVelocity.Z)
                        throw new ArgumentException("Value shouldn't be greater then max start velocity.",
                            "value");
                    settings.MinStartVelocity = value;
                    // Start velocity changes the reach box, so the origin boundary and every trail
                    // block are rebuilt.
                    RecalculateOriginBoundary();
                }
            }
        }
        public Vector3 MaxStartVelocity
        {
            get
            {
                return settings.MaxStartVelocity;
            }
            set
            {
                if (value != settings.MaxStartVelocity)
                {
                    if (value.X < settings.MinStartVelocity.X || value.Y < settings.MinStartVelocity.Y
                        || value.Z < settings.MinStartVelocity.Z)
                        throw new ArgumentException("Value shouldn't be lesser then min start velocity.",
                            "value");
                    settings.MaxStartVelocity = value;
                    RecalculateOriginBoundary();
                }
            }
        }
        public float EndVelocity
        {
            get
            {
                return settings.EndVelocity;
            }
            set
            {
                if (value != settings.EndVelocity)
                {
                    // End velocity changes both the shader input and the deceleration used for the
                    // reach box, so both are refreshed.
                    settings.EndVelocity = value;
                    ResetChangebleParameters();
                    RecalculateOriginBoundary();
                }
            }
        }
        public float MinRotationSpeed
        {
            get
            {
                return settings.MinRotationSpeed;
            }
            set
            {
                if (value != settings.MinRotationSpeed)
                {
                    // Checked against the current max through the property, so to widen a range
                    // upwards set the max first, then the min.
                    if (value > MaxRotationSpeed)
                        throw new ArgumentException("Value shouldn't be greater then max rotation speed.",
                            "value");
                    settings.MinRotationSpeed = value;
                    // Rotation speed only reaches the shader; the reach box does not depend on it.
                    ResetChangebleParameters();
                }
            }
        }
        public float MaxRotationSpeed
        {
            get
            {
                return settings.MaxRotationSpeed;
            }
            set
            {
                if (value != settings.MaxRotationSpeed)
                {
                    if (value < MinRotationSpeed)
                        throw new ArgumentException("Value shouldn't be lesser then min rotation speed.",
                            "value");
                    settings.MaxRotationSpeed = value;
                    ResetChangebleParameters();
                }
            }
        }
        public float MinStartSize
        {
            get
            {
                return settings.MinStartSize;
            }
            set
            {
                if (value != settings.MinStartSize)
                {
                    // Sizes do not enter the reach box, so only the shader parameters are
                    // refreshed.
                    if (value > MaxStartSize)
                        throw new ArgumentException("Value shouldn't be greater then max start size.",
                            "value");
                    settings.MinStartSize = value;
                    ResetChangebleParameters();
                }
            }
        }
        public float MaxStartSize
        {
            get
            {
                return settings.MaxStartSize;
            }
            set
            {
                if (value != settings.MaxStartSize)
                {
                    if (value < MinStartSize)
                        throw new ArgumentException("Value shouldn't be lesser then min start size.",
                            "value");
                    settings.MaxStartSize = value;
                    ResetChangebleParameters();
                }
            }
        }
        public float MinEndSize
        {
            get
            {
                return settings.MinEndSize;
            }
            set
            {
                if (value != settings.MinEndSize)
                {
                    if (value > MaxEndSize)
                        throw new ArgumentException("Value shouldn't be greater then max end size.",
                            "value");
                    settings.MinEndSize = value;
                    ResetChangebleParameters();
                }
            }
        }
        public float MaxEndSize
        {
            get
            {
                return settings.MaxEndSize;
            }
            set
            {
                if (value != settings.MaxEndSize)
                {
                    if (value < MinEndSize)
                        throw new ArgumentException("Value shouldn't be lesser then min end size.",
                            "value");
                    settings.MaxEndSize = value;
                    ResetChangebleParameters();
                }
            }
        }
        public Vector3 GlobalForce
        {
            get
            {
                return settings.GlobalForce;
            }
            set
            {
                if (value != settings.GlobalForce)
                {
                    settings.GlobalForce = value;
                    ResetChangebleParameters();
                    // The global force enters the per-axis acceleration in
                    // GetMovementPositionExtremum, so the boundary is rebuilt too.
                    RecalculateOriginBoundary();
                }
            }
        }
        public float ParticlesPerSecond
        {
            get
            {
                return settings.ParticlesPerSecond;
            }
            set
            {
                // Zero or negative rates are rejected because the next line divides by the rate.
                if (value <= 0.0f)
                    throw new ArgumentOutOfRangeException("value",
                        "Value should be negative greater than zero.");
                settings.ParticlesPerSecond = value;
                timeBetweenParticles = 1.0f / settings.ParticlesPerSecond;
            }
        }
        public Color MinColor
        {
            get
            {
                return settings.MinColor;
            }
            set
            {
                if (value != settings.MinColor)
                {
                    // Compared per byte channel; for example MinColor.R 200 with MaxColor.R 100
                    // throws.
                    if (value.R > MaxColor.R || value.G > MaxColor.G
                        || value.B > MaxColor.B || value.A > MaxColor.A)
                        throw new ArgumentException("Value shouldn't be greater then max color.",
                            "value");
                    settings.MinColor = value;
                    // Color ranges go only to the shader.
                    ResetChangebleParameters();
                }
            }
        }
        public Color MaxColor
        {
            get
            {
                return settings.MaxColor;
            }
            set
            {
                if (value != settings.MaxColor)
                {
                    if (value.R < MinColor.R || value.G < MinColor.G
                        || value.B < MinColor.B || value.A < MinColor.A)
                        throw new ArgumentException("Value shouldn't be lesser then min color.",
                            "value");
                    settings.MaxColor = value;
                    ResetChangebleParameters();
                }
            }
        }
        private void RecalculateTransformation()
        {
            transformation = Matrix.CreateTranslation(position);
        }
        public Vector3 Position
        {
            get
            {
                return position;
            }
            set
            {
                // Moving the system records a new trail position at once instead of waiting for
                // the next Update.
                position = value;
                RecalculateTransformation();
                RecalculateBoundary(false);
            }
        }
        public override bool AffectsVolume(BoundingFrustum volume)
        {
            // Only the frustum overload checks for null, since BoundingBox and BoundingSphere are
            // value types.
            if (volume == null)
                throw new ArgumentNullException("volume");

            // The total box rejects most volumes quickly; the per-block loop then checks the
            // tighter boxes of the trail.
            if (!totalBoundary.Intersects(volume))
                return false;

            foreach (BoundaryBlockEntry entry in boundaryBlockList)
            {
                if (entry.Boundary.Intersects(volume))
                    return true;
            }

            return false;
        }
        public override bool AffectsVolume(BoundingBox volume)
        {
            if (!totalBoundary.Intersects(volume))
                return false;

            foreach (BoundaryBlockEntry entry in boundaryBlockList)
            {
                if (entry.Boundary.Intersects(volume))
                    return true;
            }

            return false;
        }
        public override bool AffectsVolume(BoundingSphere volume)
        {
            if (!totalBoundary.Intersects(volume))
                return false;

            foreach (BoundaryBlockEntry entry in boundaryBlockList)
            {
                if (entry.Boundary.Intersects(volume))
                    return true;
            }

            return false;
        }
        #endregion
        /// <summary>
        /// Keeps the trail: with originBoundaryChanges it first rebuilds every block from its
        /// entries, then drops entries older than LifeTime, adds the current position and rebuilds
        /// the total box.
        /// </summary>
        private void RecalculateBoundary(bool originBoundaryChanges)
        {
            if (originBoundaryChanges)
            {
                // Used after originBoundary changes, since each block box is built from
                // originBoundary.
                foreach (BoundaryBlockEntry entry in boundaryBlockList)
                    CalculateBoundaryForBlock(entry);
            }

            // Check first entry is not equal to current position.
            if (boundaryBlockList.Count > 0 && boundaryBlockList.First.Value.Entries.Count > 0)
            {
                // Position setter and Update can both run in one frame; the same position at the
                // same time adds no duplicate entry, unless the blocks were rebuilt and the total
                // boundary has to follow them.
                BoundaryEntry firstEntry = boundaryBlockList.First.Value.Entries.First.Value;
                if (firstEntry.Position == position && firstEntry.Time == currentTime && !originBoundaryChanges)
                    return;
            }

            // Delete old entries
            bool again = true;
            // Works from the last block, where the oldest entries are; the loop goes on to the
            // next older block only when a block was emptied and removed.
            while (again && boundaryBlockList.Count > 0)
            {
                again = false;
                bool calculateBoundary = false;
                BoundaryBlockEntry blockEntry = boundaryBlockList.Last.Value;
                // Entries are removed from the tail while their age exceeds LifeTime; with
                // LifeTime 2 and currentTime 5, an entry at time 2.5 goes and one at 3.5 stays.
                while (blockEntry.Entries.Count > 0
                    && currentTime - blockEntry.Entries.Last.Value.Time > settings.LifeTime)
                {
                    calculateBoundary = true;
                    blockEntry.Entries.RemoveLast();
                }
                if (blockEntry.Entries.Count > 0)
                {
                    // A trimmed block that still has entries must be rebuilt, because a box cannot
                    // shrink by merging.
                    if (calculateBoundary)
                        CalculateBoundaryForBlock(blockEntry);
                }
                else
                {
                    again = true;
                    boundaryBlockList.RemoveLast();
                }
            }
            {
                // Add new
                bool firstCalculated = false;
                // A new block starts when there is none or the newest one already holds 32
                // entries, so the 33rd position opens a second block.
                if (boundaryBlockList.Count == 0 || boundaryBlockList.First.Value.Entries.Count == BoundaryEntriesInList)
                {
                    boundaryBlockList.AddFirst(new BoundaryBlockEntry());
                    firstCalculated = true;
                }
                boundaryBlockList.First.Value.Entries.AddFirst(new BoundaryEntry(position, currentTime));
                // A new block has no valid box yet and is built from scratch; an existing block
                // only grows by merging the new position's box.
                if (firstCalculated)
                    CalculateBoundaryForBlock(boundaryBlockList.First.Value);
                else
                    OnAddPositionToBlock(boundaryBlockList.First.Value);

                // Update total boundary
                totalBoundary = new BoundingBox();
                // The first block seeds the union so the default empty BoundingBox never takes
                // part in it.
                bool isFirst = true;
                foreach (BoundaryBlockEntry entry in boundaryBlockList)
                {
                    if (isFirst)
                    {
                        totalBoundary = entry.Boundary;
                        isFirst = false;
                    }
                    else
                        BoundingBox.CreateMerged(ref totalBoundary, ref entry.Boundary, out totalBoundary);
                }
            }
        }
        /// <summary>
        /// Grows the block box with the reach box moved to the block's newest position, the one
        /// just added at the head.
        /// </summary>
        private void OnAddPositionToBlock(BoundaryBlockEntry block)
        {
            Vector3 pos = block.Entries.First.Value.Position;
            Matrix trans;
            Matrix.CreateTranslation(ref pos, out trans);
            BoundingBox transformedOriginalBoundaryShifted;
            MathUtils.TransformBoundingBox(ref originBoundary, ref trans, out transformedOriginalBoundaryShifted);
            BoundingBox.CreateMerged(ref block.Boundary, ref transformedOriginalBoundaryShifted, out block.Boundary);
        }
        /// <summary>
        /// Rebuilds the block box as the union of the reach box moved to every entry's position; a
        /// block without entries keeps its old box.
        /// </summary>
        private void CalculateBoundaryForBlock(BoundaryBlockEntry block)
        {
            bool first = true;
            foreach (BoundaryEntry entry in block.Entries)
            {
                Matrix trans = Matrix.CreateTranslation(entry.Position);
                BoundingBox transformedOriginalBoundaryShifted;
                MathUtils.TransformBoundingBox(ref originBoundary, ref trans, out transformedOriginalBoundaryShifted);
                if (first)
                {
                    block.Boundary = transformedOriginalBoundaryShifted;
                    first = false;
                }
                else
                    BoundingBox.CreateMerged(ref block.Boundary, ref transformedOriginalBoundaryShifted, out block.Boundary);
            }
        }
        /// <summary>
        /// Displacement under constant acceleration: v*t + a*t*t/2, e.g. v 2, a -2, t 1 gives 1.
        /// </summary>
        private static float GetMovementPosition(float velocity, float acceleration, float time)
        {
            return velocity * time + acceleration * time * time * 0.5f;
        }
        /// <summary>
        /// For one axis, with velocityRange as (min, max) start velocity, returns (lowest, highest)
        /// displacement a particle can reach within time.
        /// </summary>
        private static Vector2 GetMovementPositionExtremum(Vector2 velocityRange,
            float time,
            float endVelocity, float externalForce)
        {
            Vector2 reach;
            // Acceleration that takes velocity v to v*endVelocity linearly over time, plus the
            // force; e.g. v 2, endVelocity 0.5, time 2 gives -0.5 per second squared from
            // deceleration.
            Vector2 acceleration = new Vector2(externalForce) + velocityRange * (endVelocity - 1.0f) / time;

            // Time at which velocity reaches zero, the turning point of the path; only used when
            // the acceleration is not near zero.
            Vector2 extremumPositionTime = -velocityRange / acceleration;
            reach = velocityRange * time + acceleration * time * time * 0.5f;
            // Uses the end displacement of the min velocity for the low bound and of the max
            // velocity for the high bound, and keeps 0 inside so the start point is covered.
            reach = new Vector2(Math.Min(reach.X, 0.0f), Math.Max(reach.Y, 0.0f));

            // A turning point inside (0, time) can lie beyond both ends; e.g. v 2, a -2, time 2
            // ends at 0 but peaks at 1 when t is 1, giving (0, 1).
            if (Math.Abs(acceleration.X) > float.Epsilon && extremumPositionTime.X > 0.0f && extremumPositionTime.X < time)
            {
                float extremum = GetMovementPosition(velocityRange.X, acceleration.X, extremumPositionTime.X);
                reach = new Vector2(Math.Min(reach.X, extremum), Math.Max(reach.Y, extremum));
            }
            if (Math.Abs(acceleration.Y) > float.Epsilon && extremumPositionTime.Y > 0.0f && extremumPositionTime.Y < time)
            {
                float extremum = GetMovementPosition(velocityRange.Y, acceleration.Y, extremumPositionTime.Y);
                reach = new Vector2(Math.Min(reach.X, extremum), Math.Max(reach.Y, extremum));
            }

            return reach;
        }
        private void RecalculateOriginBoundary()
        {
            // Each axis is solved on its own with LifeTime as the horizon; LifeTime is positive,
            // so the division in GetMovementPositionExtremum is defined.
            Vector2 x = GetMovementPositionExtremum(new Vector2(settings.MinStartVelocity.X, settings.MaxStartVelocity.X),
                settings.LifeTime, settings.EndVelocity, settings.GlobalForce.X);
            Vector2 y = GetMovementPositionExtremum(new Vector2(settings.MinStartVelocity.Y, settings.MaxStartVelocity.Y),
                settings.LifeTime, settings.EndVelocity, settings.GlobalForce.Y);
            Vector2 z = GetMovementPositionExtremum(new Vector2(settings.MinStartVelocity.Z, settings.MaxStartVelocity.Z),
                settings.LifeTime, settings.EndVelocity, settings.GlobalForce.Z);
            // Adds the displacement range to the emitter box, so particles spawned anywhere inside
            // the emitter stay within the result.
            originBoundary = new BoundingBox(
                new Vector3(x.X + emitter.Boundary.Min.X, y.X + emitter.Boundary.Min.Y, z.X + emitter.Boundary.Min.Z),
                new Vector3(x.Y + emitter.Boundary.Max.X, y.Y + emitter.Boundary.Max.Y, z.Y + emitter.Boundary.Max.Z));
            // Every block depends on originBoundary, so all are rebuilt.
            RecalculateBoundary(true);
        }
        #region Graphics Part
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                // A full load clones the shared effect, so parameters set here belong to this
                // system only.
                effect = this.Renderer.EngineContentManager.Load<Effect>(ParticleEffectResourceName).Clone(this.Renderer.Device);
                // Binds the technique and parameter handles, then pushes every setting that
                // setters could not apply while the effect was null.
                OnEffectReload();
                vertexDeclaration = new VertexDeclaration(this.Renderer.Device,
                    ParticleVertex.VertexElements);
            }
            // Create the vertex buffer.
            int vertexBufferSize = settings.MaxParticles * BoundaryEntriesInList;
            // The vertex buffer is created on every load, full or not, and filled from the
            // particle array.
            vertexBuffer = new VertexBuffer(this.Renderer.Device, vertexBufferSize,
                ResourceUsage.Dynamic | ResourceUsage.WriteOnly | ResourceUsage.Points,
                ResourceManagementMode.Manual);
            vertexBuffer.SetData(particles);
            // Save state.
            savedState = new StateBlock(Renderer.Device);
        }
        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                vertexDeclaration.Dispose();
                effect.Dispose();
            }
            vertexBuffer.Dispose();
            savedState.Dispose();
        }
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
                // Before the effect is loaded the texture is only stored; ResetChangebleParameters
                // applies it at load.
                if (effect != null)
                    EffectParameterUtils.SetParameterByName(effect, "Texture", texture, true);
            }
        }
        #endregion
        public ParticleSystem(Vector3 position, ParticleSystemSettings initializationSettings,
            ParticleEmitter emitter, IRendererService renderer)
            : base(renderer)
        {
            if (initializationSettings == null)
                throw new ArgumentNullException("settings");
            if (emitter == null)
                throw new ArgumentNullException("emitter");

            // Settings must be validated and stored first, since the particle arrays, the spawn
            // interval and the boundary below all read them.
            InitializeSettings(initializationSettings);
            // The emitter must be set before RecalculateOriginBoundary, which reads its boundary.
            this.emitter = emitter;
            particles = new ParticleVertex[settings.MaxParticles];
            particleFrameNumbers = new Decimal[settings.MaxParticles];
            timeBetweenParticles = 1.0f / settings.ParticlesPerSecond;
            this.position = position;
            RecalculateTransformation();
            // Also records the first trail position at time zero, so totalBoundary is valid before
            // the Batch reads it.
            RecalculateOriginBoundary();
            this.batchReadOnlyCollection = new VirtualBatchReadOnlyCollection(batchCollection);
            this.emptyBatchReadOnlyCollection = new VirtualBatchReadOnlyCollection(emptyBatchCollection);
            // The batch is added after the boundary exists because its constructor takes the sort
            // origin from totalBoundary.
            this.batchCollection.Add(new Batch(this));
        }
        public ParticleSystem(Vector3 position, ParticleSystemSettings initializationSettings,
            ParticleEmitter emitter, Texture2D texture, IRendererService renderer)
            : this(position, initializationSettings, emitter, renderer)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");

            // The base constructor has already run, so the texture is stored after setup and
            // reaches the effect at load.
            this.texture = texture;
        }
        /// <summary>
        /// Rejects inverted min/max ranges and non-positive lifetime, particle count or rate before
        /// any state is built from them.
        /// </summary>
        private void InitializeSettings(ParticleSystemSettings initializationSettings)
        {
            ParticleSystemSettings value = initializationSettings;
            if (value.MaxStartVelocity.X < value.MinStartVelocity.X ||
                value.MaxStartVelocity.Y < value.MinStartVelocity.Y ||
                value.MaxStartVelocity.Z < value.MinStartVelocity.Z)
                throw new ArgumentException("Max velocity shouldn't be lesser then min velocity.",
                    "initializationSettings");
            if (value.MaxRotationSpeed < value.MinRotationSpeed)
                throw new ArgumentException("Max rotation speed shouldn't be lesser then min rotation speed.",
                    "initializationSettings");
            if (value.MaxStartSize < value.MinStartSize)
                throw new ArgumentException("Max start size shouldn't be lesser then min start size.",
                    "initializationSettings");
            if (value.MaxEndSize < value.MinEndSize)
                throw new ArgumentException("Max end size shouldn't be lesser then min end size.",
                    "initializationSettings");
            if (value.MaxColor.R < value.MinColor.R ||
                value.MaxColor.G < value.MinColor.G ||
                value.MaxColor.B < value.MinColor.B ||
                value.MaxColor.A < value.MinColor.A)
                throw new ArgumentException("Max color shouldn't be lesser then min color.",
                    "initializationSettings");
            if (value.LifeTime <= 0.0f)
                throw new ArgumentException("Particle lifetime should be greater than zero.",
                    "initializationSettings");
            if (value.MaxParticles <= 0)
                throw new ArgumentException("Max particles count should be greater than zero.",
                    "initializationSettings");
            if (value.ParticlesPerSecond <= 0.0f)
                throw new ArgumentException("Particles per second count should be greater than zero.",
                    "initializationSettings");
            settings = (ParticleSystemSettings)initializationSettings.Clone();
        }
        private void OnEffectReload()
        {
            // Both speeds zero selects the non-rotating technique; any nonzero speed selects the
            // rotating one.
            if (settings.MinRotationSpeed == 0 && settings.MaxRotationSpeed == 0)
            {
                EffectParameterUtils.CheckEffectTechnique(effect, "RenderNonRotatingParticles");
                effect.CurrentTechnique = effect.Techniques["RenderNonRotatingParticles"];
            }
            else
            {
                EffectParameterUtils.CheckEffectTechnique(effect, "RenderRotatingParticles");
                effect.CurrentTechnique = effect.Techniques["RenderRotatingParticles"];
            }
            viewportHeightEffectParameter = EffectParameterUtils.RetreiveParameterByName(effect,
                    "ViewportHeight", true);
            timeEffectParameter = EffectParameterUtils.RetreiveParameterByName(effect,
                "CurrentTime", true);
            // LifeTime has no setter, so it is set once per effect load.
            EffectParameterUtils.SetParameterByName(effect, "LifeTime", settings.LifeTime, true);
            ResetChangebleParameters();
        }
        private void ResetChangebleParameters()
        {
            // Setters may run before the effect is loaded; their values reach the shader later
            // through OnEffectReload.
            if (effect == null)
                return;

            EffectParameterUtils.SetParameterByName(effect, "GlobalForce", settings.GlobalForce, true);
            EffectParameterUtils.SetParameterByName(effect, "EndVelocity", settings.EndVelocity, true);
            // Colors are passed as Vector4, and the min/max ranges below as Vector2(min, max).
            EffectParameterUtils.SetParameterByName(effect, "MinColor", settings.MinColor.ToVector4(), true);
            EffectParameterUtils.SetParameterByName(effect, "MaxColor", settings.MaxColor.ToVector4(), true);
            EffectParameterUtils.SetParameterByName(effect, "RotateSpeed",
                new Vector2(settings.MinRotationSpeed, settings.MaxRotationSpeed), true);
            EffectParameterUtils.SetParameterByName(effect, "StartSize",
                new Vector2(settings.MinStartSize, settings.MaxStartSize), true);
            EffectParameterUtils.SetParameterByName(effect, "EndSize",
                new Vector2(settings.MinEndSize, settings.MaxEndSize), true);
            EffectParameterUtils.SetParameterByName(effect, "Texture", texture, true);
        }
        public override void RenderDebugInfo(IRendererService renderer, Viewer viewer)
        {
            foreach (BoundaryBlockEntry entry in boundaryBlockList)
            {
                // Draws one box per trail block, not the total box, to show how the trail is
                // split.
                renderer.RenderBoundingBoxWireframe(entry.Boundary, Matrix.Identity, Color.CornflowerBlue, viewer);
            }
        }
        private void AddParticle(Vector3 position, float creationTime)
        {
            // One slot always stays empty, so a full ring differs from an empty one; with 4 slots
            // at most 3 particles are live or retired at once.
            int nextFreeParticle = firstFreeParticle + 1;
            if (nextFreeParticle >= particles.Length)
            {
                nextFreeParticle = 0;
            }
            // When the ring is full the particle is dropped without any error.
            if (nextFreeParticle == firstRetiredParticle)
                return;
            Vector3 velocity;
            // Each velocity component is drawn uniformly between its min and max.
            velocity.X = MathHelper.Lerp(settings.MinStartVelocity.X, settings.MaxStartVelocity.X, (float)random.NextDouble());
            velocity.Y = MathHelper.Lerp(settings.MinStartVelocity.Y, settings.MaxStartVelocity.Y, (float)random.NextDouble());
            velocity.Z = MathHelper.Lerp(settings.MinStartVelocity.Z, settings.MaxStartVelocity.Z, (float)random.NextDouble());
            // Four random values are packed into a Color for the shader's per-particle variation.
            Vector4 random4 = new Vector4((float)random.NextDouble(), (float)random.NextDouble(),
                (float)random.NextDouble(), (float)random.NextDouble());

            particles[firstFreeParticle].Position = position;
            particles[firstFreeParticle].Velocity = velocity;
            particles[firstFreeParticle].Random = new Color(random4);
            // The creation time may lie before currentTime, as AddNewParticles backdates particles
            // across the frame.
            particles[firstFreeParticle].CreationTime = creationTime;

            firstFreeParticle = nextFreeParticle;
        }
        private void RetireActiveOrNewParticles()
        {
            float particleDuration = settings.LifeTime;

            // Particles are stored in creation order, so scanning stops at the first one younger
            // than LifeTime.
            while (firstActiveParticle != firstFreeParticle)
            {
                // If this particle is (basically) still young, the following particles are too.
                float particleAge = currentTime - particles[firstActiveParticle].CreationTime;
                if (particleAge < particleDuration)
                    break;

                // The retire frame lets FreeRetiredParticles hold the slot back for a few frames.
                particleFrameNumbers[firstActiveParticle] = Renderer.FrameNumber;

                // If the retired particle was not yet uploaded, firstNew moves with firstActive so
                // it never falls behind it.
                bool firstActiveParticleWasNew = firstActiveParticle == firstNewParticle;
                firstActiveParticle++;
                if (firstActiveParticle >= particles.Length)
                {
                    firstActiveParticle = 0;
                }
                if (firstActiveParticleWasNew)
                    firstNewParticle = firstActiveParticle;
            }
        }
        private void FreeRetiredParticles()
        {
            // A slot returns to the free segment only after at least three frames have passed
            // since it retired, so AddParticle cannot overwrite it sooner.
            while (firstRetiredParticle != firstActiveParticle)
            {
                unchecked
                {
                    uint age = (uint)(this.Renderer.FrameNumber - particleFrameNumbers[firstRetiredParticle]);

                    if (age < 3)
                        break;

                    // Move the particle to the free list.
                    firstRetiredParticle++;

                    if (firstRetiredParticle >= particles.Length)
                        firstRetiredParticle = 0;
                }
            }
        }
        private void AddNewParticlesToVertexBuffer()
        {
            int stride = ParticleSystem.BoundaryEntriesInList;

            // Called only when firstNew differs from firstFree; with them equal the else branch
            // would upload from firstNew to the array end.
            if (firstNewParticle < firstFreeParticle)
            {
                vertexBuffer.SetData(firstNewParticle * stride, particles,
                    firstNewParticle, firstFreeParticle - firstNewParticle,
                    stride, SetDataOptions.NoOverwrite);
            }
            else
            {
                // On wrap the new segment is uploaded in two parts, first up to the array end,
                // then from slot 0.
                vertexBuffer.SetData(firstNewParticle * stride, particles,
                    firstNewParticle, particles.Length - firstNewParticle,
                    stride, SetDataOptions.NoOverwrite);
                if (firstFreeParticle > 0)
                {
                    vertexBuffer.SetData(0, particles,
                        0, firstFreeParticle,
                        stride, SetDataOptions.NoOverwrite);
                }
            }

            // Everything up to firstFree now counts as uploaded.
            firstNewParticle = firstFreeParticle;
        }
        /// <summary>
        /// Adds new paritcles to systems depending on time drift.
        /// </summary>
        private void AddNewParticles(float elapsedTime)
        {
            // We might have missed some time previously.
            float timeToSpend = timeLeftOver + elapsedTime;
            // Spawn as many particles as the time elapsed system lasts.
            for (; timeToSpend > timeBetweenParticles; timeToSpend -= timeBetweenParticles)
            {
                // The emitter gives a local position that the translation moves to the system
                // position.
                Vector3 localPosition = emitter.GenerateNewParticlePosition();
                Vector3 finalPosition = Vector3.Transform(localPosition, transformation);
                // E.g. interval 0.1 with 0.25 to spend spawns at currentTime-0.25 and
                // currentTime-0.15 and leaves 0.05 for the next frame.
                AddParticle(finalPosition, currentTime - timeToSpend);
            }

            // Store any time we have left over, so we can use it next time.
            timeLeftOver = timeToSpend;
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            currentTime += elapsedTime;
            // The trail is extended with the new clock before particles are retired, freed and
            // spawned.
            RecalculateBoundary(false);
            RetireActiveOrNewParticles();
            FreeRetiredParticles();
            AddNewParticles(elapsedTime);
            // With no live particle the clock restarts at zero, and later creation times count
            // from there. The trail, timed by the old clock, goes with it: no particle is left
            // from its positions.
            if (firstActiveParticle == firstFreeParticle)
            {
                // Clears the trail together with the clock, since its entry times refer to the
                // clock being reset.
                currentTime = 0.0f;
                boundaryBlockList.Clear();
            }
        }
        #region Rendering Part
        private void Render(RenderPassContext context)
        {
            // Update the vertex buffer data if new particles has been added.
            if (firstNewParticle != firstFreeParticle)
                AddNewParticlesToVertexBuffer();

            GraphicsDevice device = this.Renderer.Device;
            // Only render if there is any particle at all to render here.
            if (firstActiveParticle != firstFreeParticle)
            {
                // Save the current render state.
                savedState.Capture();

                // Sets blending, point sprites, alpha test and disabled depth writes;
                // savedState.Apply below undoes them.
                SetCustomRenderState();

                // Set an effect parameter describing the viewport size. This is
                // needed to convert particle sizes into screen space point sizes.
                viewportHeightEffectParameter.SetValue(device.Viewport.Height);
                // The shader receives the clock each frame together with each particle's creation
                // time.
                timeEffectParameter.SetValue(currentTime);

                // Set the particle vertex buffer.
                device.Vertices[0].SetSource(vertexBuffer, 0, BoundaryEntriesInList);
                device.VertexDeclaration = Renderer.ParticleSystemVertexDeclaration;

                EffectParameterUtils.SetupWorldDependentCommonParameters(effect,
                    Matrix.Identity, context.Viewer);
                EffectParameterUtils.SetupWorldIndependentCommonParameters(
                    effect, context.Viewer);

                // Activate the particle effect.
                effect.Begin();
                for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
                {
                    EffectPass pass = effect.CurrentTechnique.Passes[i];

                    pass.Begin();

                    // A wrapped live range needs two draws; e.g. with 8 slots, active 6 and free
                    // 2, slots 6 to 7 and then 0 to 1.
                    if (firstActiveParticle < firstFreeParticle)
                    {
                        device.DrawPrimitives(PrimitiveType.PointList,
                            firstActiveParticle,
                            firstFreeParticle - firstActiveParticle);
                    }
                    else
                    {
                        device.DrawPrimitives(PrimitiveType.PointList,
                            firstActiveParticle,
                            particles.Length - firstActiveParticle);
                        if (firstFreeParticle > 0)
                        {
                            device.DrawPrimitives(PrimitiveType.PointList,
                                0,
                                firstFreeParticle);
                        }
                    }

                    pass.End();
                }
                effect.End();

                // Restore the previous render state.
                savedState.Apply();
            }
        }
        private void SetCustomRenderState()
        {
            RenderState renderState = Renderer.Device.RenderState;

            renderState.AlphaBlendEnable = true;
            renderState.SourceBlend = settings.SourceBlend;
            renderState.DestinationBlend = settings.DestinationBlend;
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMax = 256;
            renderState.AlphaTestEnable = true;
            renderState.AlphaFunction = CompareFunction.Greater;

            // Disable writing to depth buffer so that particles
            // will not occlude each other.
            renderState.DepthBufferWriteEnable = false;
        }
        #endregion
        #region Viruginity support class definition
        /// <summary>
        /// Gives the render-pass system a batch whose Render calls the particle system's private
        /// Render.
        /// </summary>
        internal class Batch : VirtualBatch
        {
            public Batch(ParticleSystem particleSystem)
                : base(Vector3.Zero)
            {
                this.particleSystem = particleSystem;
                // Sets an initial sort origin; GetVirtualBatchesForPass refreshes it for each
                // transparent pass.
                SortOrigin = MathUtils.GetBoundingBoxCenter(particleSystem.totalBoundary);
            }
            public override void Render(RenderPassContext context)
            {
                particleSystem.Render(context);
            }
            private ParticleSystem particleSystem;
        }
        #endregion
        /// <summary>
        /// One trail block: up to 32 timed positions and the union of the reach box moved to each
        /// of them.
        /// </summary>
        private class BoundaryBlockEntry
        {
            public LinkedList<BoundaryEntry> Entries = new LinkedList<BoundaryEntry>();
            /// <summary>
            /// A field rather than a property, so it can be passed by ref to
            /// BoundingBox.CreateMerged.
            /// </summary>
            public BoundingBox Boundary;
        }
        /// <summary>
        /// One trail sample: the system position and the currentTime when it was recorded.
        /// </summary>
        private struct BoundaryEntry
        {
            public BoundaryEntry(Vector3 position, float time)
            {
                Position = position;
                Time = time;
            }
            public Vector3 Position;
            public float Time;
        }
    }
}
