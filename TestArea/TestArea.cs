/*
 * Builds a small interactive scene: five models drawn with one shared lighting shader, a red
 * static spotlight, a white spotlight that circles overhead, and an HDR post-process with bloom
 * and luminance adaptation. The constructor sets up the window and starts the engine services
 * before pointing the world and debug views at the camera. Initialize adds the sector and lights,
 * and LoadGraphicsContent loads the models, gives each mesh part its own lighting effect and adds
 * the entities. Each Update moves the light and applies keyboard and mouse control. Draw renders
 * into a half-float target unless Enter is held, then tone-maps it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BelvoNex;
using BelvoNex.Graphics;
using BelvoNex.Utils;
using BelvoNex.World;
using BelvoNex.World.Lighting;


namespace TestArea
{
    public class TestArea : Game
	{
		/// <summary>
		/// The load loop reads this many entries from m_aModelNames and fills this many slots in
		/// m_aModels and m_aEntities.
		/// </summary>
		private const int c_iModelsCount = 5;

		// --
		public TestArea()
		{
			// With a variable time step and vsync off, Update and Draw scale all motion by the
			// elapsed seconds.
			IsFixedTimeStep = false;

			m_GraphicsDeviceManager = new GraphicsDeviceManager(this);
			m_GraphicsDeviceManager.SynchronizeWithVerticalRetrace = false;
			m_GraphicsDeviceManager.PreferredBackBufferWidth = 1024;
			m_GraphicsDeviceManager.PreferredBackBufferHeight = 768;

			m_ContentManager = new ContentManager(Services, "Content");

			// Services must start here because the world and debug views are assigned on the next
			// lines.
			Engine.StartServices(this, Engine.Services.InputManager | Engine.Services.RenderUtilities | Engine.Services.WorldManager);
			Engine.WorldManager.View = m_Camera;
			Engine.DebugVisualizer.View = m_Camera;

			// The event handles one-shot toggles; held keys are polled in Update instead.
			Engine.InputManager.KeyPressed += KeyPressHandler;

			// --
			m_HDRProcessor = new HDRProcessor(SurfaceFormat.HalfVector4);
			
			// Starting values only; Update changes the first three while keys are held, and Draw
			// shows them in the title bar.
			m_HDRProcessor.Exposure = 0.8f;
			m_HDRProcessor.GaussianScalar = 0.2f;
			m_HDRProcessor.BloomIntensity = 1.0f;
			m_HDRProcessor.BrightPassThreshold = 2.5f;

			IsMouseVisible = true;
			// Centring the cursor on startup keeps the first mouse-look offset near zero, so the
			// camera does not jump.
			Mouse.WindowHandle = Window.Handle;
			Mouse.SetPosition(Window.ClientBounds.Width / 2, Window.ClientBounds.Height / 2);

		}

		/// <summary>
		/// Escape stops the engine services before Exit ends the game loop.
		/// </summary>
		void KeyPressHandler(Keys in_Key)
		{
			switch (in_Key)
			{
				case Keys.F1:
					m_GraphicsDeviceManager.ToggleFullScreen();
					break;

				case Keys.B:
					m_HDRProcessor.UseBlueShift = !m_HDRProcessor.UseBlueShift;
					break;

				case Keys.Escape:
					Engine.StopServices();
					Exit();
					break;
			}
		}


		//
		// Game flow
		//
		protected override void Initialize()
		{
			Engine.WorldManager.AddSector(m_MainSector);

			m_MainSector.Environment.SkyBoxSize = 150f;

			m_MainSector.AddLight(m_MovingLight);
			m_MainSector.AddLight(m_StaticLight);

			base.Initialize();
		}
		
		/// <summary>
		/// Same order as m_aModels and m_aEntities: index i of each refers to the same model.
		/// </summary>
		static string[] m_aModelNames = {
			"./Models/Box1",
			"./Models/Box2",
			"./Models/Walls",
			"./Models/Pipes",
			"./Models/Barrels" };

		/// <summary>
		/// The HDR target is rebuilt at the current window size on every call, matching its
		/// disposal in UnloadGraphicsContent; models, effects and entities are built only on a full
		/// load.
		/// </summary>
		protected override void LoadGraphicsContent(bool loadAllContent)
		{
			// --
			m_HDRRenderTarget = new RenderTarget2D(
				m_GraphicsDeviceManager.GraphicsDevice,
				Window.ClientBounds.Width,
				Window.ClientBounds.Height,
				1,
				SurfaceFormat.HalfVector4);

			if (loadAllContent)
			{
				m_LightingEffect = m_ContentManager.Load<Effect>("Shaders/Lighting");

				//
				// Load models and apply the single lighting effect
				//
				for (int i = 0; i < c_iModelsCount; ++i)
				{
					m_aModels[i] = m_ContentManager.Load<Model>(m_aModelNames[i]);

					foreach (ModelMesh mesh in m_aModels[i].Meshes)
					{
						foreach (ModelMeshPart mp in mesh.MeshParts)
						{
							// The texture must be taken from the part's BasicEffect before that
							// effect is replaced, then set as the clone's tDiffuseMap.
							Texture2D texture = (mp.Effect as BasicEffect).Texture;
							// Each part gets its own clone so one part's diffuse map does not
							// overwrite another's.
							mp.Effect = m_LightingEffect.Clone(m_GraphicsDeviceManager.GraphicsDevice);
							mp.Effect.Parameters["tDiffuseMap"].SetValue(texture);
						}
					}
				}

				//
				// Remove previously created test entities from the world
				//
				foreach (Entity entity in m_aEntities)
				{
					// On the first full load every slot is still null and nothing is removed;
					// later full loads take the old entities out before new ones replace them.
					if (entity != null)
						Engine.WorldManager.RemoveEntity(entity);
				}

				//
				// Create instances of the models
				//
				m_aEntities[0] = new MeshEntity(m_aModels[0], new Vector3(0f), new Vector3(0f), new Vector3(1f), true);
				m_aEntities[1] = new MeshEntity(m_aModels[1], new Vector3(0f), new Vector3(0f), new Vector3(1f), true);
				m_aEntities[2] = new MeshEntity(m_aModels[2], new Vector3(0f), new Vector3(0f), new Vector3(1f), true);
				m_aEntities[3] = new MeshEntity(m_aModels[3], new Vector3(0f), new Vector3(0f), new Vector3(1f), true);
				m_aEntities[4] = new MeshEntity(m_aModels[4], new Vector3(0f), new Vector3(0f), new Vector3(1f), true);

				//
				// Add all the entities to the world
				//
				foreach (Entity entity in m_aEntities)
				{
					// Every slot was just filled, so no null reaches AddEntity.
					Engine.WorldManager.AddEntity(entity);
				}
			}
		}

		protected override void UnloadGraphicsContent(bool unloadAllContent)
		{
			// --
			m_HDRRenderTarget.Dispose();

			if (unloadAllContent)
			{
				// The per-part clones are this game's own, so the content manager does not free them.
				foreach (Model model in m_aModels)
					foreach (ModelMesh mesh in model.Meshes)
						foreach (ModelMeshPart mp in mesh.MeshParts)
							mp.Effect.Dispose();
				// Runs after the clones are disposed and frees the models and the shader loaded
				// through this manager.
				m_ContentManager.Unload();
			}
		}


		// --
		private double m_dTime = 0;
		protected override void Update(GameTime gameTime)
		{
			// Total seconds drive the light's orbit, while fTimeDelta scales per-frame movement.
			m_dTime += gameTime.ElapsedGameTime.TotalSeconds;
			float fTimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

			#region Update lights
			// Circles at radius 45 around (0, 90, -50), one turn about every 31.4 seconds; at t =
			// 0 the light is at (0, 90, -5).
			m_MovingLight.Position = new Vector3(0f, 90f, -50f) + new Vector3(
				(float)(System.Math.Sin(m_dTime * 0.2f) * 45f),
				0f,
				(float)(System.Math.Cos(m_dTime * 0.2f) * 45f)
			);
			// Pointing from the light's position toward the origin keeps the spot aimed at the
			// scene centre.
			m_MovingLight.Direction = new Vector3(0f) - m_MovingLight.Position;
			#endregion

			#region General control
			// Input is skipped while the window is inactive, so the cursor is not pulled back to
			// the window centre behind other programs.
			if (IsActive)
			{
				// --
				KeyboardState ks = Keyboard.GetState();

				// Movement is 20 units per second, whatever the frame rate.
				if(ks.IsKeyDown(Keys.W))
					m_Camera.Move(fTimeDelta * 20);

				if(ks.IsKeyDown(Keys.S))
					m_Camera.Move(-fTimeDelta * 20);

				if(ks.IsKeyDown(Keys.A))
					m_Camera.Strafe(-fTimeDelta * 20);

				if(ks.IsKeyDown(Keys.D))
					m_Camera.Strafe(fTimeDelta * 20);

				// Exposure changes by 0.1 per second held; Gaussian scalar and bloom intensity
				// change by 0.05 per second.
				if (ks.IsKeyDown(Keys.Insert))
					m_HDRProcessor.Exposure += 0.1f * fTimeDelta;
				if (ks.IsKeyDown(Keys.Delete))
					m_HDRProcessor.Exposure -= 0.1f * fTimeDelta;

				if (ks.IsKeyDown(Keys.Home))
					m_HDRProcessor.GaussianScalar += 0.05f * fTimeDelta;
				if (ks.IsKeyDown(Keys.End))
					m_HDRProcessor.GaussianScalar -= 0.05f * fTimeDelta;

				if (ks.IsKeyDown(Keys.PageUp))
					m_HDRProcessor.BloomIntensity += 0.05f * fTimeDelta;
				if (ks.IsKeyDown(Keys.PageDown))
					m_HDRProcessor.BloomIntensity -= 0.05f * fTimeDelta;

				// Mouse look reads the cursor's offset from the window centre, for example 50
				// pixels right passes -0.1 to RotateY, then recentres the cursor so the next frame
				// sees only new movement.
				Vector2 v2WindowCenter = new Vector2(Window.ClientBounds.Width * 0.5f, Window.ClientBounds.Height * 0.5f);

				MouseState mosCurrent = Mouse.GetState();
				Vector2 v2Offset = new Vector2(mosCurrent.X, Mouse.GetState().Y) - v2WindowCenter;

				m_Camera.RotateX(-v2Offset.Y * 0.002f);
				m_Camera.RotateY(-v2Offset.X * 0.002f);

				Mouse.SetPosition((int)v2WindowCenter.X, (int)v2WindowCenter.Y);
			}
			#endregion

			base.Update(gameTime);
		}
		
		private Model[] m_aModels = new Model[c_iModelsCount];
		/// <summary>
		/// The sector covers a 500-unit cube centred on the origin.
		/// </summary>
		private Sector m_MainSector = new Sector(new BoundingBox(new Vector3(-250f), new Vector3(250f)), 5, new Color(new Vector3(0.3f)));
		private MeshEntity[] m_aEntities = new MeshEntity[c_iModelsCount];


		/// <summary>
		/// Position and direction are recomputed in every Update, so these values hold only before
		/// the first frame.
		/// </summary>
		private SpotLight m_MovingLight = new SpotLight(
			new Vector3(0f),
			new Vector3(0f, 1f, 0f),
			150f,
			MathHelper.ToRadians(75f),
			Color.White,
			3f);

		/// <summary>
		/// The direction is the position negated, so this light also aims at the origin.
		/// </summary>
		private SpotLight m_StaticLight = new SpotLight(
			new Vector3(45f, 90f, -1f),
			new Vector3(-45f, -90f, 1f),
			150f,
			MathHelper.ToRadians(75f),
			Color.Red,
			3f);

		/// <summary>
		/// The 4/3 ratio matches the 1024x768 back buffer.
		/// </summary>
		Camera m_Camera = new Camera(new Vector3(48, 91, -91), // Position
									 new Vector2(0f, MathHelper.Pi), // Orientation
									 MathHelper.ToRadians(60), // FOV
									 4f / 3f, // Screen ratio
									 0.1f, // zNear
									 600); // zFar


		// --
		protected override void Draw(GameTime gameTime)
		{
			float fTimeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;
			// Holding Enter draws straight to the back buffer and skips the HDR pass.
			bool bUseHighDynamicRange = (Keyboard.GetState().IsKeyDown(Keys.Enter) != true);

			if (bUseHighDynamicRange)
			{
				// The target is set before Clear so the clear applies to the HDR target rather
				// than the back buffer.
				m_GraphicsDeviceManager.GraphicsDevice.SetRenderTarget(0, m_HDRRenderTarget);
			}
			
			m_GraphicsDeviceManager.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

			if (bUseHighDynamicRange)
			{
				Engine.WorldManager.Render(m_HDRRenderTarget);
			}
			else
			{
				Engine.WorldManager.Render();
			}

			//
			// Debug visualization when space is pressed
			//
			if (Keyboard.GetState().IsKeyDown(Keys.Space) == true)
			{
				// In HDR mode the debug overlay goes into the same target, so it is tone-mapped
				// too.
				Engine.WorldManager.RenderDebugInfo();
			}
			
			if (bUseHighDynamicRange)
			{
				// Resolving makes the rendered frame available as a texture before the processor
				// reads it.
				m_GraphicsDeviceManager.GraphicsDevice.ResolveRenderTarget(0);
				// The returned luminance is passed back on the next frame together with its time
				// delta.
				m_fLastLuminance = m_HDRProcessor.ProcessWithAdaptation(m_HDRRenderTarget, m_fLastLuminance, fTimeDelta);
			}

			Window.Title = string.Format("FPS: {0} Exposure: {1} Gaussian scalar: {2} Bloom intensity: {3} Use blue shift: {4} Average luminance: {5}", Engine.FPSCounter.FramesPerSecond, m_HDRProcessor.Exposure, m_HDRProcessor.GaussianScalar, m_HDRProcessor.BloomIntensity, m_HDRProcessor.UseBlueShift, m_fLastLuminance);

			base.Draw(gameTime);
		}


		//
		// HDR
		//
		private HDRProcessor m_HDRProcessor;
		/// <summary>
		/// Starts at 0 and keeps its last value while Enter bypasses the HDR pass.
		/// </summary>
		private float m_fLastLuminance = 0f;
		private Effect m_LightingEffect;
		private RenderTarget2D m_HDRRenderTarget;


		//
		// XNA members
		//
		private GraphicsDeviceManager m_GraphicsDeviceManager;
		private ContentManager m_ContentManager;
	}
}
