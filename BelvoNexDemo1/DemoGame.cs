#region Using directives

using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.Postprocessing;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.Graphics.Effects;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.World.Lighting;
using BelvoNex.Engine.World.Sectors;

#endregion

namespace BelvoNexDemo1
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class DemoGame : Game
    {
        #region Fields

        private GraphicsDeviceManager graphicDeviceManager;
        private ContentManager contentManager;

        // entities
        private MeshEntity floor;
        private MeshEntity table;
        private MeshEntity teaSet;
        private MeshEntity chair1;
        private MeshEntity chair2;
        private MeshEntity lamp;

        // lights
        private SpotLight whiteLight;
        private SpotLight greenLight;

        // special effects
        private ResourceTrackingLightShaft lightShaft;

        // manages and updates world (sectors, portals...)
        private WorldManager worldManager;
        // main renderer the whole engine is built on
        private Renderer renderer;
        // counts frames per second
        private FPSCounter fpsCounter;
        // keyboard and mouse input
        private InputManager inputManager;

        // camera position, direction and projection
        private View view;
        private Camera camera;

        // holder of back buffer texture
        private BackBufferHolder bufferHolder;

        // filters which can be applied to rendered scene
        private BloomFilter bloomFilter;
        private RadialBlurFilter radialBlurFilter;
        private ColorToGrayScaleFilter colorToGrayScaleFilter;
        private GaussianBlurFilter horizontalBlurFilter;
        private GaussianBlurFilter verticalBlurFilter;

        // all rendered entities are located in the simple sector
        private SimpleSector sector;

        // ui rendering
        private SpriteFont uiFont;
        private SpriteBatch uiRenderBatch;
        private Collection<Entity> visibleEntities = new Collection<Entity>();

        // dedicated variable showing help and controls
        private bool showHelp = true;

        #endregion

        /// <summary>
        /// DemoGame is main game object
        /// </summary>
        public DemoGame()
        {
            graphicDeviceManager = new GraphicsDeviceManager(this);
            graphicDeviceManager.PreferredBackBufferWidth = 1024;
            graphicDeviceManager.PreferredBackBufferHeight = 768;
            // Vsync is off and the time step is variable so the frame rate counter shows the
            // uncapped rate; movement is scaled by elapsed time for the same reason.
            graphicDeviceManager.SynchronizeWithVerticalRetrace = false;
            graphicDeviceManager.MinimumVertexShaderProfile = ShaderProfile.VS_3_0;
            graphicDeviceManager.MinimumPixelShaderProfile = ShaderProfile.PS_3_0;
            IsFixedTimeStep = false;
            IsMouseVisible = false;

            Window.Title = "BelvoNex engine demo 1";

            // create and hook components
            contentManager = new ContentManager(Services, "./Content");
            renderer = new Renderer(this);
            Components.Add(renderer);
            worldManager = new WorldManager(this);
            Components.Add(worldManager);
            fpsCounter = new FPSCounter(this);
            Components.Add(fpsCounter);
            inputManager = new InputManager(this);
            Components.Add(inputManager);

            // Field of view is PiOver4 * 1.332, about 1.046 rad (roughly 60 degrees), and the 4:3
            // aspect matches the 1024x768 back buffer; near plane 0.1, far plane 100.
            camera = new Camera(new Vector3(-10, 10, -10), new Vector2(-MathHelper.Pi * 0.25f, -MathHelper.Pi * 0.666f), MathHelper.PiOver4 * 1.332f, 4f / 3f, 0.1f, 100f);

            inputManager.KeyPressed += new InputManager.KeyEventHandler(inputManager_KeyPressed);

            // Binds mouse coordinates to this window so GetState and SetPosition in
            // ProcessCameraInput work in client space.
            Mouse.WindowHandle = Window.Handle;

            // Must run after the renderer and content manager are created above, since the light
            // shaft takes both.
            SetupWorld();
        }

        #region Setup methods

        private void SetupWorld()
        {
            // create sector and set ambient
            sector = new SimpleSector(new BoundingBox(new Vector3(-50), new Vector3(50)));
            sector.Environment.AmbientIntensity = 0.3f;
            worldManager.Sectors.Add(sector);

            // create lights
            whiteLight = new SpotLight(new Spot(Vector3.Zero, Vector3.One, MathHelper.PiOver4, 0.1f, 30), Color.White, 2, 0.001f, true);
            // Aims from (15, 15, 15) straight at the origin. The white light's spot is replaced
            // every Update, so its values here only matter before the first update.
            greenLight = new SpotLight(new Spot(new Vector3(15, 15, 15), new Vector3(-15, -15, -15), MathHelper.PiOver4, 0.1f, 30), Color.Green, 2, 0.001f, true);

            // add lights to sector
            sector.Lights.Add(whiteLight);
            sector.Lights.Add(greenLight);

            // volumetric light shaft
            lightShaft = new ResourceTrackingLightShaft(renderer, new Spot(new Vector3(16.29f, 18.408f, -15.23f), new Vector3(10.25f, 0, -7.39f) - new Vector3(16.29f, 18.408f, -15.23f), MathHelper.PiOver4, 0.1f, 25), "Textures/LightShaftGobo", "Textures/LightShaftNoise", contentManager);
            lightShaft.Density = 3;
            sector.VisualEffects.Add(lightShaft);
        }

        protected override void Initialize()
        {
            // base.Initialize initializes the components and loads graphics content, which creates
            // bufferHolder; SetupView passes bufferHolder to the View, so it must come after this
            // call.
            base.Initialize();

            // create entities
            SetupModels();
            // create view
            SetupView();
        }

        private void SetupModels()
        {
            floor = new MeshEntity("Models/Floor", contentManager, this.Services, Vector3.Zero, Quaternion.Identity);
            table = new MeshEntity("Models/Table", contentManager, this.Services, Vector3.Zero, Quaternion.Identity);
            teaSet = new MeshEntity("Models/TeaSet", contentManager, this.Services, Vector3.Zero, Quaternion.Identity);
            chair1 = new MeshEntity("Models/Chair", contentManager, this.Services, new Vector3(-6.3f, 0, 0.35f), Quaternion.Identity);
            // The second chair is turned 45 degrees about the up axis.
            chair2 = new MeshEntity("Models/Chair", contentManager, this.Services, new Vector3(3.7f, 0, -6), Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver4));
            lamp = new MeshEntity("Models/Lamp", contentManager, this.Services, Vector3.Zero, Quaternion.Identity);

            sector.RegisterEntity(floor);
            sector.RegisterEntity(table);
            sector.RegisterEntity(chair1);
            sector.RegisterEntity(chair2);
            sector.RegisterEntity(teaSet);
            sector.RegisterEntity(lamp);
        }

        private void SetupView()
        {
            // initialize view with a camera as a viewer and back buffer as render target
            view = new View(camera, bufferHolder);
            worldManager.Views.Add(view);

            // create postprocessing filters
            horizontalBlurFilter = new HorizontalGaussianBlurFilter(renderer);
            verticalBlurFilter = new VerticalGaussianBlurFilter(renderer);
            bloomFilter = new BloomFilter(renderer);
            radialBlurFilter = new RadialBlurFilter(renderer);
            colorToGrayScaleFilter = new ColorToGrayScaleFilter(renderer);

            // add filters to view
            // NOTE: order matters
            view.PostprocessingFilters.Add(bloomFilter);
            view.PostprocessingFilters.Add(colorToGrayScaleFilter);
            view.PostprocessingFilters.Add(radialBlurFilter);
            view.PostprocessingFilters.Add(horizontalBlurFilter);
            view.PostprocessingFilters.Add(verticalBlurFilter);

            // at start disable all effects but bloom
            horizontalBlurFilter.Enabled = false;
            verticalBlurFilter.Enabled = false;
            radialBlurFilter.Enabled = false;
            colorToGrayScaleFilter.Enabled = false;
        }

        #endregion

        #region Input handling

        private void inputManager_KeyPressed(Keys key)
        {
            switch (key)
            {
                case Keys.Escape:
                    this.Exit();
                    break;
                case Keys.F1:
                    graphicDeviceManager.ToggleFullScreen();
                    break;
                case Keys.R:
                    renderer.RenderDebugInfo = !renderer.RenderDebugInfo;
                    break;
                case Keys.H:
                    showHelp = !showHelp;
                    break;
                case Keys.D1:
                    bloomFilter.Enabled = !bloomFilter.Enabled;
                    break;
                case Keys.D2:
                    // Both blur passes toggle together. They start in the same state, so they stay
                    // in step, and the UI reports only the horizontal one.
                    horizontalBlurFilter.Enabled = !horizontalBlurFilter.Enabled;
                    verticalBlurFilter.Enabled = !verticalBlurFilter.Enabled;
                    break;
                case Keys.D3:
                    radialBlurFilter.Enabled = !radialBlurFilter.Enabled;
                    break;
                case Keys.D4:
                    colorToGrayScaleFilter.Enabled = !colorToGrayScaleFilter.Enabled;
                    break;
                default:
                    break;
            }
        }

        private void ProcessCameraInput(GameTime gameTime)
        {
            // Seconds since the last frame. At 5 units per second, a 60 FPS frame moves about
            // 0.083 units.
            float frameTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            KeyboardState kbState = Keyboard.GetState();
            MouseState msState = Mouse.GetState();

            // Camera position is updated with respect to pressed key
            if (kbState.IsKeyDown(Keys.W))
                camera.Move(frameTime * 5f);
            if (kbState.IsKeyDown(Keys.S))
                camera.Move(-frameTime * 5f);
            if (kbState.IsKeyDown(Keys.A))
                camera.Strafe(-frameTime * 5f);
            if (kbState.IsKeyDown(Keys.D))
                camera.Strafe(frameTime * 5f);

            // we calculate direction change of the camera (we work only with diferences)
            Vector2 center = new Vector2(Window.ClientBounds.Width * 0.5f, Window.ClientBounds.Height * 0.5f);
            Vector2 diference = new Vector2(msState.X, msState.Y) - center;
            // Each pixel turns the camera 0.002 rad; 100 px of movement is 0.2 rad.
            camera.RotateX(-diference.Y * 0.002f);
            camera.RotateY(-diference.X * 0.002f);
            // we return mouse to original position so it does not go out of the game window
            Mouse.SetPosition((int)center.X, (int)center.Y);
        }

        #endregion

        #region Graphics setup methods

        /// <summary>
        /// LoadGraphicsContent is called when the GraphicsDevice is created/reset
        /// </summary>
        /// <param name="loadAllContent"></param>
        protected override void LoadGraphicsContent(bool loadAllContent)
        {
            // The font and sprite batch are created only on full loads and survive device resets.
            if (loadAllContent)
            {
                uiFont = contentManager.Load<SpriteFont>("Fonts/CourierNew");
                uiRenderBatch = new SpriteBatch(graphicDeviceManager.GraphicsDevice);
            }

            // back buffer texture needs to be recreated at add udpates (its resizing the window)
            bufferHolder = new BackBufferHolder(graphicDeviceManager.GraphicsDevice, graphicDeviceManager.GraphicsDevice.DepthStencilBuffer);
            // new back buffer needs to be set to the view
            if (view != null)
                view.RenderTarget = bufferHolder;
        }

        /// <summary>
        /// UnloadGraphicsContent is called when the GraphicsDevice is removed/dispose (well.. we need to clean some manually created things as well).
        /// </summary>
        /// <param name="unloadAllContent"></param>
        protected override void UnloadGraphicsContent(bool unloadAllContent)
        {
            // Content and the batch are released only on a full unload, matching how they were
            // loaded.
            if (unloadAllContent)
            {
                contentManager.Unload();
                uiRenderBatch.Dispose();
            }

            // we need to dispose back buffer texture before device is entirely disposed
            // not doing that would lead into graphics driver crash or stalled device
            bufferHolder.Dispose();
        }

        #endregion

        #region Update and draw methods

        protected override void Update(GameTime gameTime)
        {
            // When the window is inactive, input is skipped so the cursor is not pulled back to
            // the center. Game time keeps running, so the circling light jumps ahead when focus
            // returns.
            if (!IsActive)
            {
                // game is inactive -> update not needed
                return;
            }

            base.Update(gameTime);

            // update camera
            ProcessCameraInput(gameTime);

            // circling light to showcase casting shadows and moving light behaviours
            float totalSeconds = (float)gameTime.TotalGameTime.TotalSeconds;
            // Circle of radius 15 at height 15 at 0.3 rad/s, giving one lap about every 20.9 s (2π
            // / 0.3).
            Vector3 lightPosition = new Vector3(15f * (float)Math.Sin(totalSeconds * 0.3f), 15.0f, 15f * (float)Math.Cos(totalSeconds * 0.3f));
            // Always points at the origin from the current position.
            Vector3 lightDirection = Vector3.Zero - lightPosition;

            whiteLight.Spot.Position = lightPosition;
            whiteLight.Spot.Direction = lightDirection;
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // engine renderer draws entire world here
            base.Draw(gameTime);

            // draw back buffer to screen
            graphicDeviceManager.GraphicsDevice.SetRenderTarget(0, null);
            // With the device target set back to the screen, the rendered image is copied without
            // blending, replacing whatever was there.
            renderer.RenderTexture(bufferHolder.Contents, Vector2.Zero, SpriteBlendMode.None);

            // ui helping tools are drawn directly into back buffer above texture display
            RenderUI();
        }

        private void RenderUI()
        {
            // we need to take care and collect visible entities
            // this function fills collection with visible entities
            sector.GetEntitiesInVolume(camera.Frustum, visibleEntities);

            // we need to call SaveState in order not to postprocessing shader to mess up our display
            uiRenderBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Texture, SaveStateMode.SaveState);

            // show some statistics
            uiRenderBatch.DrawString(uiFont, "FPS: " + fpsCounter.FramesPerSecond, new Vector2(10, 40), Color.White);
            uiRenderBatch.DrawString(uiFont, "Entities visible: " + visibleEntities.Count, new Vector2(10, 60), Color.White);

            // show postprocessing effects
            uiRenderBatch.DrawString(uiFont, "Postprocessing:", new Vector2(10, 160), Color.White);
            uiRenderBatch.DrawString(uiFont, "1 toggles bloom filter (" + BoolToState(bloomFilter.Enabled) + ")", new Vector2(10, 180), Color.White);
            uiRenderBatch.DrawString(uiFont, "2 toggles gaussian blur filter (" + BoolToState(horizontalBlurFilter.Enabled) + ")", new Vector2(10, 200), Color.White);
            uiRenderBatch.DrawString(uiFont, "3 toggles radial blur filter (" + BoolToState(radialBlurFilter.Enabled) + ")", new Vector2(10, 220), Color.White);
            uiRenderBatch.DrawString(uiFont, "4 toggles color-to-grayscale filter (" + BoolToState(colorToGrayScaleFilter.Enabled) + ")", new Vector2(10, 240), Color.White);

            // show help if enabled
            if (showHelp)
            {
                // little demo controls ;)
                uiRenderBatch.DrawString(uiFont, "Demo controls:", new Vector2(10, 340), Color.White);
                uiRenderBatch.DrawString(uiFont, "R toggles debug info", new Vector2(10, 360), Color.White);
                uiRenderBatch.DrawString(uiFont, "H toggles help screen", new Vector2(10, 380), Color.White);
                uiRenderBatch.DrawString(uiFont, "F1 toggles fullscreen", new Vector2(10, 400), Color.White);
                uiRenderBatch.DrawString(uiFont, "WSAD + mouse moves camera", new Vector2(10, 420), Color.White);
            }

            uiRenderBatch.End();
        }

        private string BoolToState(bool enabled)
        {
            return enabled ? "ON" : "OFF";
        }

        #endregion
    }
}
