/*
 * Sets up and runs a lit demo scene. The constructor registers the world, FPS, input and renderer
 * components and picks a vendor technique selector from the adapter description. Initialize builds
 * one sector holding lights, a camera view, model entities, particle systems and a light shaft.
 * LoadGraphicsContent loads fonts and particle textures and creates the back-buffer holder the
 * view renders into, so textures and holder reach the scene either through constructors or through
 * later reassignment. Each Update steers the camera, flickers the flame light and orbits the
 * fireball, and Draw copies the view's buffer to screen and overlays stats and help.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.World;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.World.Lighting;
using BelvoNex.Engine.World.Sectors;
using BelvoNex.Engine.Graphics.Effects;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.Graphics.Postprocessing;

namespace Demo
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class DemoGame : Game
    {
        /// <summary>
        /// Sizes both modelEntities and modelEntries, so the initializer of modelEntries must list
        /// exactly this many items or it will not compile.
        /// </summary>
        const int modelEntitiesCount = 12;
        /// <summary>
        /// Centre value the flame flicker in UpdateLights oscillates around.
        /// </summary>
        const float flameLightBaseIntensity = 1.0f;

        //Service processors.
        GraphicsDeviceManager graphicsDeviceManager;
        /// <summary>
        /// Rooted at "Content", so every asset path below is relative to it; Unload in
        /// UnloadGraphicsContent releases everything loaded through it.
        /// </summary>
        ContentManager contentManager;
        WorldManager worldManager;
        FPSCounter fpsCounter;
        InputManager inputManager;
        Renderer renderer;

        //Content.
        Sector sector;
        Random random = new Random();
        SpotLight lampLight;
        PointLight flameLight;
        PointLight fireballLight;
        DirectionalLight sunLight;
        /// <summary>
        /// Filled index for index from modelEntries by InitializeEntities.
        /// </summary>
        ModelEntity[] modelEntities = new ModelEntity[modelEntitiesCount];
        ParticleSystem flameSystem;
        ParticleSystem fireballSystem;
        LightShaft lampShaft;
        View view;
        Camera camera;
        /// <summary>
        /// Recreated on every LoadGraphicsContent call and disposed on every UnloadGraphicsContent
        /// call; the view renders into it and Draw copies its Contents to the screen.
        /// </summary>
        BackBufferHolder backBufferHolder;
        BloomFilter bloomFilter;

        //Textures.
        SpriteBatch spriteBatch;
        SpriteFont courierNewFont;
        Texture2D fireParticleTex;
        Texture2D fireballParticleTex;
        /// <summary>
        /// Read once in the constructor, used both to pick the technique selector and as the GPU
        /// line of the info text.
        /// </summary>
        string adapterDescription;

        /// <summary>
        /// Names are relative to "Models/"; the two LittleWindow items reuse one model at two
        /// positions that differ only in Z.
        /// </summary>
        ModelEntry[] modelEntries = new ModelEntry[modelEntitiesCount]
        {
            new ModelEntry("Floor", Vector3.Zero),
            new ModelEntry("Walls", Vector3.Zero),
            new ModelEntry("Roof", Vector3.Zero),
            new ModelEntry("Lamp", Vector3.Zero),
            new ModelEntry("LittleWindow", new Vector3(23.991f, 11.082f, 11.945f)),
            new ModelEntry("LittleWindow", new Vector3(23.991f, 11.082f, -12.011f)),
            new ModelEntry("BigWindow", Vector3.Zero),
            new ModelEntry("Door", Vector3.Zero),
            new ModelEntry("TableAndChairs", Vector3.Zero),
            new ModelEntry("TeaSet", Vector3.Zero),
            new ModelEntry("Chest", Vector3.Zero),
            new ModelEntry("CratesAndBarrels", Vector3.Zero)
        };

        //Controllable.
        bool shadowsEnabled = true;
        /// <summary>
        /// Gates DrawInfo entirely, including the per-frame visibility queries.
        /// </summary>
        bool drawHelpText = true;

        /// <summary>
        /// Shared by lampLight and lampShaft so the light and its visible shaft stay aligned;
        /// 1.2566371 radians is 2π/5, i.e. 72 degrees.
        /// </summary>
        readonly Spot lampSpot = new Spot(new Vector3(-15.35f, 20, 15),
                                          Vector3.Down, 1.2566371f,
                                          2, 22);
        readonly Vector3 flamePosition = new Vector3(-10.235f, 11.431f, -5.801f);
        /// <summary>
        /// Sits 0.6 above flamePosition in Y (12.031 − 11.431); UpdateLights jitters the light
        /// around this point.
        /// </summary>
        readonly Vector3 flameLightBasePosition = new Vector3(-10.235f, 12.031f, -5.801f);


        /// <summary>
        /// Reused every frame by DrawInfo as output buffers for the sector's visibility queries,
        /// avoiding a new list per frame.
        /// </summary>
        List<Entity> visibleEntities = new List<Entity>();
        List<VisualEffect> visibleEffects = new List<VisualEffect>();

        public DemoGame()
        {
            this.graphicsDeviceManager = new GraphicsDeviceManager(this);
            // 1024x768 gives a 4:3 back buffer, matching the aspect ratio passed to the camera in
            // InitializeViews.
            this.graphicsDeviceManager.PreferredBackBufferWidth = 1024;
            this.graphicsDeviceManager.PreferredBackBufferHeight = 768;
            this.graphicsDeviceManager.PreferredDepthStencilFormat = DepthFormat.Depth24Stencil8Single;
            // Shader model 3.0 is required for both vertex and pixel shaders.
            this.graphicsDeviceManager.MinimumVertexShaderProfile = ShaderProfile.VS_3_0;
            this.graphicsDeviceManager.MinimumPixelShaderProfile = ShaderProfile.PS_3_0;
            // With vsync off and IsFixedTimeStep false, frames run as fast as possible, so all
            // motion below is scaled by elapsed or total time.
            this.graphicsDeviceManager.SynchronizeWithVerticalRetrace = false;
            
            this.Window.Title = "BelvoNex XNA engine demo.";
            this.contentManager = new ContentManager(this.Services, "Content");
            this.IsFixedTimeStep = false;

            this.worldManager = new WorldManager(this);
            // Components added to the Game are initialized, updated and drawn by the base Game
            // methods.
            this.Components.Add(this.worldManager);

            this.fpsCounter = new FPSCounter(this);
            this.Components.Add(this.fpsCounter);

            this.inputManager = new InputManager(this);
            this.inputManager.KeyPressed += new InputManager.KeyEventHandler(inputManager_KeyPressed);
            this.Components.Add(this.inputManager);

            this.renderer = new Renderer(this);
            this.adapterDescription = GraphicsAdapter.DefaultAdapter.Description;
            // Selection is by substring of the adapter description; for any other adapter the
            // renderer keeps whatever selector it already has.
            if (this.adapterDescription.Contains("Radeon"))
            {
                this.renderer.TechniqueSelector = new ATITechniqueSelector();
            }
            else
                if (this.adapterDescription.Contains("GeForce"))
                {
                    this.renderer.TechniqueSelector = new NVidiaTechniqueSelector();
                }
            this.Components.Add(this.renderer);
        }

        protected override void Initialize()
        {
            // Runs component initialization and the first content load before the scene exists,
            // which is why LoadGraphicsContent null-checks the particle systems and view, and why
            // the textures and back-buffer holder can be passed to their constructors below.
            base.Initialize();

            // The sector spans −100 to 100 on every axis.
            this.sector = new SimpleSector(new BoundingBox(new Vector3(-100), new Vector3(100)));
            this.sector.Environment.AmbientIntensity = 0.2f;
            this.worldManager.Sectors.Add(this.sector);

            // Lighting, views, entities and effects are independent here, but effects must come
            // after LoadGraphicsContent has loaded the particle textures.
            this.InitializeLighting();
            this.InitializeViews();
            this.InitializeEntities();
            this.InitializeEffects();
        }

        private void InitializeEffects()
        {
            this.InitializeParticleSystems();

            // Uses the same lampSpot as lampLight; its gobo and noise textures come through the
            // shared content manager.
            this.lampShaft = new ResourceTrackingLightShaft(this.renderer, this.lampSpot, "Textures/LightShaft/Gobo", "Textures/LightShaft/Noise", this.contentManager);
            lampShaft.ProducesShadows = true;
            lampShaft.ShadowBias = 0.001f;
            lampShaft.Density = 2f;
            this.sector.VisualEffects.Add(lampShaft);
        }

        private void InitializeParticleSystems()
        {
            // One emitter instance serves both particle systems.
            var simpleEmitter = new SinglePointEmitter();
            var fireSettings = this.contentManager.Load<ParticleSystemSettings>("ParticleSystems/Fire");
            this.flameSystem = new ParticleSystem(this.flamePosition, fireSettings, simpleEmitter, this.fireParticleTex, this.renderer);
            this.sector.VisualEffects.Add(this.flameSystem);

            var fireballSettings = this.contentManager.Load<ParticleSystemSettings>("ParticleSystems/Fireball");
            // Starts at the origin; UpdateFireball moves it every frame.
            this.fireballSystem = new ParticleSystem(Vector3.Zero, fireballSettings, simpleEmitter, this.fireballParticleTex, this.renderer);
            this.sector.VisualEffects.Add(this.fireballSystem);
        }

        private void InitializeLighting()
        {
            this.lampLight = new SpotLight(this.lampSpot, Color.White, 2, 0.001f, true);
            this.sector.Lights.Add(this.lampLight);

            this.flameLight = new PointLight(this.flameLightBasePosition, 0.3f, 18, Color.White, flameLightBaseIntensity, 0.0045f, true);
            this.sector.Lights.Add(this.flameLight);

            // Also starts at the origin and is moved onto the fireball each frame by
            // UpdateFireball.
            this.fireballLight = new PointLight(Vector3.Zero, 0.3f, 15, Color.Orange, 1f, 0.0045f, true);
            this.sector.Lights.Add(this.fireballLight);

            this.sunLight = new DirectionalLight(new Vector3(-0.5f, -0.35f, 0.2f), Color.White, 1, 0.002f, true);
            this.sector.Lights.Add(this.sunLight);
        }

        private void InitializeViews()
        {
            this.camera = new Camera(new Vector3(0, 10, 0), Vector2.Zero, MathHelper.PiOver4, 4.0f / 3.0f, 1, 200);
            // Renders into the back-buffer holder; on the first load that holder already exists,
            // and later reloads reassign it.
            this.view = new View(this.camera, this.backBufferHolder);
            this.worldManager.Views.Add(this.view);
            this.bloomFilter = new BloomFilter(this.renderer);
            this.view.PostprocessingFilters.Add(this.bloomFilter);
        }

        private void InitializeEntities()
        {
            for (int i = 0; i < DemoGame.modelEntitiesCount; ++i)
            {
                var entry = this.modelEntries[i];
                // Each entity loads "Models/" plus the entry name at the entry's position with no
                // rotation.
                this.modelEntities[i] = new ModelEntity("Models/" + entry.ResourceName, this.contentManager, this.renderer, entry.Position, Quaternion.Identity, true);
                this.sector.RegisterEntity(this.modelEntities[i]);
            }
        }

        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // Fonts, textures and the sprite batch are only reloaded on a full load; the
            // back-buffer holder below is recreated on every call.
            if (loadAllContent)
            {
                this.courierNewFont = contentManager.Load<SpriteFont>("Fonts/CourierNew");
                this.fireParticleTex = contentManager.Load<Texture2D>("Textures/Particles/Fire");
                if (this.flameSystem != null)
                {
                    this.flameSystem.Texture = this.fireParticleTex;
                }
                this.fireballParticleTex = contentManager.Load<Texture2D>("Textures/Particles/Explosion");
                if (this.fireballSystem != null)
                {
                    this.fireballSystem.Texture = this.fireballParticleTex;
                }
                this.spriteBatch = new SpriteBatch(this.graphicsDeviceManager.GraphicsDevice);
            }

            // Wraps the device's current depth-stencil buffer, so it has to be rebuilt whenever
            // the device's resources are reloaded.
            this.backBufferHolder = new BackBufferHolder(this.graphicsDeviceManager.GraphicsDevice,
                this.graphicsDeviceManager.GraphicsDevice.DepthStencilBuffer);
            // Null during the first load inside base.Initialize; on later loads the existing view
            // is pointed at the new holder.
            if (this.view != null)
            {
                this.view.RenderTarget = this.backBufferHolder;
            }
        }

        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            if (unloadAllContent)
            {
                // Releases every asset loaded through contentManager, including model and
                // light-shaft textures.
                this.contentManager.Unload();
                this.spriteBatch.Dispose();
            }
            // Disposed on every call, matching its recreation on every LoadGraphicsContent.
            this.backBufferHolder.Dispose();
        }

        void inputManager_KeyPressed(Keys key)
        {
            // Keys not listed are ignored.
            switch (key)
            {
                case Keys.Escape:
                    this.Exit();
                    break;
                case Keys.F1:
                    this.graphicsDeviceManager.ToggleFullScreen();
                    break;
                case Keys.D1:
                    this.drawHelpText = !this.drawHelpText;
                    break;
                case Keys.D2:
                    this.renderer.RenderDebugInfo = !this.renderer.RenderDebugInfo;
                    break;
                case Keys.D3:
                    this.shadowsEnabled = !this.shadowsEnabled;
                    break;
                case Keys.D4:
                    this.bloomFilter.Enabled = !this.bloomFilter.Enabled;
                    break;
            }
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Camera input only runs while the window has focus, so the cursor is not recentred
            // while another application is in use.
            if (this.IsActive)
            {
                this.ProcessCameraInput(gameTime);
            }

            // Lights and fireball keep animating even when the window is inactive.
            this.UpdateLights(gameTime);
            this.UpdateFireball(gameTime);
        }

        void UpdateFireball(GameTime gameTime)
        {
            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;
            // At 0.3 rad/s one orbit takes 2π/0.3 ≈ 20.9 s; at t = 0 the fireball sits at (15, 10,
            // 0), a radius-15 circle at height 10.
            var fireballAngle = totalSeconds * 0.3f;
            this.fireballSystem.Position =
                new Vector3((float)Math.Cos(fireballAngle) * 15,
                            10,
                            (float)Math.Sin(fireballAngle) * 15);

            // Keeps the orange light on the particle system so its light moves with the visible
            // fireball.
            this.fireballLight.Position = this.fireballSystem.Position;
        }

        void UpdateLights(GameTime gameTime)
        {
            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;

            // Chained assignment copies shadowsEnabled to all five shadow flags every frame, so a
            // D3 toggle takes effect on the next Update.
            this.lampLight.ProducesShadows = this.flameLight.ProducesShadows = this.sunLight.ProducesShadows = this.lampShaft.ProducesShadows = this.fireballLight.ProducesShadows = this.shadowsEnabled;

            // Sin spans −1..1, so the wobble amplitude swings between 0.002 and 0.006 about every
            // 1.9 s.
            float oscStrength =
                0.004f * (1 + (float)Math.Sin(totalSeconds * 3.333f) * 0.5f);
            // X and Z use unrelated frequencies so the wobble does not trace a repeating circle; Y
            // stays fixed.
            this.flameLight.Position = this.flameLightBasePosition + new Vector3((float)Math.Cos(10 * totalSeconds) * oscStrength, 0,
                (float)Math.Sin(8.273f * totalSeconds) * oscStrength);

            float oscIntensity = 0.03f;
            // Sin plus cos lies within −2..2, so intensity stays within 1.0 ± 0.06.
            this.flameLight.Intensity = DemoGame.flameLightBaseIntensity + oscIntensity *
                    ((float)Math.Sin(totalSeconds * 10.0f) +
                      (float)Math.Cos(7.654f * totalSeconds));
        }


        private void ProcessCameraInput(GameTime gameTime)
        {
            // Movement speed is 10 units per second, independent of frame rate.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            KeyboardState kState = Keyboard.GetState();
            MouseState mState = Mouse.GetState();

            if (kState.IsKeyDown(Keys.W))
            {
                this.camera.Move(timeDelta * 10);
            }
            if (kState.IsKeyDown(Keys.S))
            {
                this.camera.Move(-timeDelta * 10);
            }
            if (kState.IsKeyDown(Keys.A))
            {
                this.camera.Strafe(-timeDelta * 10);
            }
            if (kState.IsKeyDown(Keys.D))
            {
                this.camera.Strafe(timeDelta * 10);
            }

            Vector2 centerPos = new Vector2(
                    this.Window.ClientBounds.Width * 0.5f,
                    this.Window.ClientBounds.Height * 0.5f);

            // Offset from the window centre equals mouse travel since the last recentre; for
            // example 50 px right gives RotateY(−0.1).
            Vector2 mPos = new Vector2(mState.X, mState.Y) - centerPos;

            this.camera.RotateX(-mPos.Y * 0.002f);
            this.camera.RotateY(-mPos.X * 0.002f);

            // Recentring makes the next frame measure a fresh delta and lets the mouse turn the
            // camera without hitting the screen edge.
            Mouse.SetPosition((int)centerPos.X, (int)centerPos.Y);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Components draw first; afterwards the device target is reset to the screen so the
            // holder's contents can be copied there.
            base.Draw(gameTime);

            this.graphicsDeviceManager.GraphicsDevice.SetRenderTarget(0, null);

            // Opaque copy with no blending, replacing whatever the screen held.
            this.renderer.RenderTexture(this.backBufferHolder.Contents, Vector2.Zero, SpriteBlendMode.None);

            this.DrawInfo();
        }

        private void DrawInfo()
        {
            if (!this.drawHelpText)
                return;

            this.sector.GetEntitiesInVolume(this.camera.Frustum, this.visibleEntities);
            this.sector.GetVisualEffectsAffectingVolume(this.camera.Frustum, this.visibleEffects);

            // SaveState restores device state after the batch so the text does not disturb the
            // next frame's 3D rendering.
            this.spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);
            this.spriteBatch.DrawString(courierNewFont, "FPS: " + fpsCounter.FramesPerSecond, new Vector2(10, 20), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "GPU: " + this.adapterDescription, new Vector2(10, 40), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "Shadows enabled: " + this.shadowsEnabled, new Vector2(10, 60), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "Visible entites: " + this.visibleEntities.Count, new Vector2(10, 100), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "Visible effects: " + this.visibleEffects.Count, new Vector2(10, 120), Color.White);
            
            this.spriteBatch.DrawString(courierNewFont, "Controls: ", new Vector2(10, 200), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "WSAD - move", new Vector2(10, 220), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "F1 - toggle fullscreen", new Vector2(10, 240), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "Esc - exit", new Vector2(10, 260), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "1 - draw info", new Vector2(10, 280), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "2 - draw debug", new Vector2(10, 300), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "3 - toggle shadows", new Vector2(10, 320), Color.White);
            this.spriteBatch.DrawString(courierNewFont, "4 - toggle bloom", new Vector2(10, 340), Color.White);
            this.spriteBatch.End();
        }
    }
}
