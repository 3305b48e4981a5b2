/*
 * Draws a volumetric light shaft inside a spot light's frustum. Chained constructors take the spot
 * and, optionally, gobo and noise textures. Property setters push changed texture, density and
 * shadow settings to the shader, and OnEffectReloaded re-fetches the parameter handles and pushes
 * those settings again after each effect load. Update advances a noise scroll offset, and
 * PrepareAdditionalInfo renders the spot's shadow map when shadows are on. PreRenderingSetup
 * builds matrices that take a viewer's clip space into the spot's projection space.
 * ResourceTrackingLightShaftEffect loads the textures by resource name from a ContentManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics.Effects;
using BelvoNex.Engine.Graphics.Viewers;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World;

namespace BelvoNex.Engine.Graphics.Effects {
  public class LightShaftEffect : VolumetricEffect {
    #region Constants

    public const float DefaultScrollingSpeed = 0.05f;
    public const float DefaultDensity = 1.0f;

    private const string DistanceDataParamName = "DistanceData";
    private const string GoboTextureParamName = "GoboTexture";
    private const string NoiseTextureParamName = "NoiseTexture";
    private const string ShadowTextureParamName = "ShadowTexture";
    private const string UseNoiseParamName = "UseNoise";
    private const string ProducesShadowsParamName = "ProducesShadows";
    private const string FragmentWeightParamName = "FragmentWeight";
    private const string SpotPositionParamName = "SpotPosition";
    private const string ProjectionToWorldMatrixParamName = "ProjectionToWorldMatrix";
    private const string ProjectionToLightProjectionMatrixParamName =
      "ProjectionToLightProjectionMatrix";
    private const string ProjectionToLightProjectionMatrixBiasedParamName =
      "ProjectionToLightProjectionMatrixBiased";
    private const string ProjectionToLightProjectionMatrixScrolledBiased1ParamName =
      "ProjectionToLightProjectionMatrixScrolledBiased1";
    private const string ProjectionToLightProjectionMatrixScrolledBiased2ParamName =
      "ProjectionToLightProjectionMatrixScrolledBiased2";

    #endregion

    #region Fields

    /// <summary>
    /// Noise scroll offset advanced by Update. It is added to the biased light-projection
    /// coordinates along x for one matrix and along y for the other.
    /// </summary>
    private float scroll;
    private float noiseScrollingSpeed = DefaultScrollingSpeed;
    private float density = DefaultDensity;
    private Spot spot;
    private Texture2D goboTexture;
    private Texture2D noiseTexture;
    private bool producesShadows;
    private float shadowBias;
    /*Fields from the Effect*/
    private EffectParameter shadowTextureEffectParam;
    private EffectParameter distanceDataEffectParam;
    private EffectParameter spotPositionEffectParam;
    private EffectParameter projToWorldEffectParam;
    private EffectParameter projToLightProjEffectParam;
    private EffectParameter projToLightProjBiasedEffectParam;
    private EffectParameter projToLightProjScrolledBiased1EffectParam;
    private EffectParameter projToLightProjScrolledBiased2EffectParam;
    /*Helpers*/
    private Vector3[] boundaryCorners = new Vector3[8];
    private SimpleViewer spotViewer = new SimpleViewer(Matrix.Identity, Matrix.Identity);
    /// <summary>
    /// Scratch lists refilled by PrepareShadowCasters: first the entities inside the spot frustum,
    /// then the subset that casts shadows.
    /// </summary>
    private List<Entity> lightedEntities = new List<Entity>();
    private List<Entity> shadowCasters = new List<Entity>();
    // Stays empty: no effect casts into the shaft's shadow map.
    private List<VisualEffect> shadowCasterEffects = new List<VisualEffect>();

    #endregion

    #region Properties

    public Spot Spot {
      get { return spot; }
      set {
        if (value == null) {
          throw new ArgumentNullException("value");
        }
        spot = value;
      }
    }

    public float NoiseScrollingSpeed {
      get { return noiseScrollingSpeed; }
      set { noiseScrollingSpeed = value; }
    }

    public float Density {
      get { return density; }
      set {
        // Each of these setters compares with the stored value and calls ResetChangebleParameters
        // only when it differs, so assigning the same value again does not touch the effect.
        if (value != density) {
          density = value;
          ResetChangebleParameters();
        }
      }
    }

    public Texture2D GoboTexture {
      get { return goboTexture; }
      set {
        if (value != goboTexture) {
          goboTexture = value;
          ResetChangebleParameters();
        }
      }
    }

    public Texture2D NoiseTexture {
      get { return noiseTexture; }
      set {
        if (value != noiseTexture) {
          noiseTexture = value;
          ResetChangebleParameters();
        }
      }
    }

    public bool ProducesShadows {
      get { return producesShadows; }
      set {
        if (value != producesShadows) {
          producesShadows = value;
          ResetChangebleParameters();
        }
      }
    }

    public float ShadowBias {
      get { return shadowBias; }
      set { shadowBias = value; }
    }

    /// <summary>
    /// Axis-aligned box around the spot frustum's eight corners, so it encloses the whole frustum
    /// even when the spot is tilted.
    /// </summary>
    public override BoundingBox Boundary {
      get {
        spot.Frustum.GetCorners(boundaryCorners);
        return BoundingBox.CreateFromPoints(boundaryCorners);
      }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Chained constructors run innermost first. The base constructor with the shader path and the
    /// spot check run first, then the gobo check, then the noise check. A null argument throws
    /// ArgumentNullException.
    /// </summary>
    public LightShaftEffect(IRendererService renderer, Spot spot,
      Texture2D goboTexture, Texture2D noiseTexture) : this(renderer, spot, goboTexture) {
      if (noiseTexture == null) {
        throw new ArgumentNullException("noiseTexture");
      }
      this.noiseTexture = noiseTexture;
    }

    public LightShaftEffect(IRendererService renderer,
      Spot spot, Texture2D goboTexture) : this(renderer, spot) {
      if (goboTexture == null) {
        throw new ArgumentNullException("goboTexture");
      }
      this.goboTexture = goboTexture;
    }

    /// <summary>
    /// Leaves both textures null. GoboTexture must be set before rendering, because
    /// PreRenderingSetup throws without it.
    /// </summary>
    public LightShaftEffect(IRendererService renderer, Spot spot)
      : base(renderer, @"Shaders/LightShaft") {
      if (spot == null) {
        throw new ArgumentNullException("spot");
      }
      this.spot = spot;
    }

    #endregion

    #region Methods

    public override void Update(GameTime gameTime) {
      // Example: scroll 0.99, speed 0.05 and 0.5 s elapsed give 1.015, which wraps to 0.015. Only
      // the upper bound is wrapped, and only by one, so a step larger than 1 can leave scroll
      // above 1.
      scroll += (float)gameTime.ElapsedGameTime.TotalSeconds * noiseScrollingSpeed;
      if (scroll > 1.0f) {
        scroll--;
      }
    }

    private void ResetChangebleParameters() {
      // Returns early while no effect is loaded. The values stay in the fields, and
      // OnEffectReloaded calls this method once the effect exists.
      if (Effect == null) {
        return;
      }
      // Splits the density over the shader's samples. If SamplesCount were 50, a density of 1.0
      // would give each sample a weight of 0.02.
      EffectParameterUtils.SetParameterByName(Effect, FragmentWeightParamName,
        density / SamplesCount, true);
      EffectParameterUtils.SetParameterByName(Effect, GoboTextureParamName,
        goboTexture, true);
      EffectParameterUtils.SetParameterByName(Effect, NoiseTextureParamName,
        noiseTexture, true);
      // UseNoise is derived from whether a noise texture is present, so setting NoiseTexture to
      // null also switches noise off.
      EffectParameterUtils.SetParameterByName(Effect, UseNoiseParamName,
        noiseTexture != null, true);
      EffectParameterUtils.SetParameterByName(Effect, ProducesShadowsParamName,
        producesShadows, true);
    }

    protected override void OnEffectReloaded() {
      // Parameter handles belong to a specific Effect instance. They are therefore fetched again
      // after every reload, before PreRenderingSetup uses them.
      distanceDataEffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect, DistanceDataParamName, true);
      shadowTextureEffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect, ShadowTextureParamName, true);
      spotPositionEffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect, SpotPositionParamName, true);
      projToWorldEffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect, ProjectionToWorldMatrixParamName,
          true);
      projToLightProjEffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect,
          ProjectionToLightProjectionMatrixParamName, true);
      projToLightProjBiasedEffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect,
          ProjectionToLightProjectionMatrixBiasedParamName, true);
      projToLightProjScrolledBiased1EffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect,
          ProjectionToLightProjectionMatrixScrolledBiased1ParamName, true);
      projToLightProjScrolledBiased2EffectParam =
        EffectParameterUtils.RetreiveParameterByName(Effect,
          ProjectionToLightProjectionMatrixScrolledBiased2ParamName, true);
      ResetChangebleParameters();
    }

    protected override void PreRenderingSetup(RenderPassContext context) {
      Viewer viewer = context.Viewer;
      if (goboTexture == null) {
        throw new InvalidOperationException(
          @"You should at least specify gobo texture for light shaft.");
      }

      StandartSemantics.GetValueForLightDistances(spot.MinDistance, spot.MaxDistance);

      // XNA multiplies row vectors, so each product applies its left matrix first. The chain goes
      // from clip space to view space, then to world space, then through the spot frustum's matrix
      // into the spot's clip space.
      var cameraMatrix = Matrix.Invert(viewer.ViewMatrix);
      Matrix projectionInverse = Matrix.Invert(viewer.ProjectionMatrix);
      var projToWorld = projectionInverse * cameraMatrix;
      var projToLightProjection = projToWorld * spot.Frustum.Matrix;
      // Scales x and y by 0.5 and shifts them by 0.5, mapping a coordinate of -1 to 0 and 1 to 1.
      // This turns light clip coordinates into texture coordinates, and z is unchanged.
      var projToLightProjectionBiased =
        projToLightProjection * Matrix.CreateScale(0.5f, 0.5f, 1.0f) *
        Matrix.CreateTranslation(0.5f, 0.5f, 0.0f);
      var projToLightProjectionScrolledBiased =
        projToLightProjectionBiased * Matrix.CreateTranslation(scroll, 0.0f, 0.0f);
      var projToLightProjectionScrolledBiased2 =
        projToLightProjectionBiased * Matrix.CreateTranslation(0.0f, scroll, 0.0f);

      Renderer.SetupClipFrustum(spot.Frustum, viewer);
      EffectParameterUtils.SetupWorldDependentCommonParameters(Effect, Matrix.Identity, viewer);
      EffectParameterUtils.SetupWorldIndependentCommonParameters(Effect, viewer);
      // Packs the minimum distance and the reciprocal of the range. MinDistance 2 and MaxDistance
      // 10 give (2, 0.125), and equal distances make the second value infinity.
      distanceDataEffectParam.SetValue(new Vector2(spot.MinDistance,
          1.0f / (spot.MaxDistance - spot.MinDistance)));
      spotPositionEffectParam.SetValue(spot.Position);
      projToWorldEffectParam.SetValue(projToWorld);
      projToLightProjEffectParam.SetValue(projToLightProjection);
      projToLightProjBiasedEffectParam.SetValue(projToLightProjectionBiased);
      // The scrolled matrices are sent only when a noise texture exists, matching the UseNoise
      // flag set in ResetChangebleParameters.
      if (noiseTexture != null) {
        projToLightProjScrolledBiased1EffectParam.SetValue(projToLightProjectionScrolledBiased);
        projToLightProjScrolledBiased2EffectParam.SetValue(projToLightProjectionScrolledBiased2);
      }
      if (producesShadows) {
        shadowTextureEffectParam
          .SetValue(Renderer.CommonShadow2DRenderTarget.Holder.Contents);
      }
    }

    /// <summary>
    /// Renders the shadow map from the spot's point of view before the shaft is drawn; it does
    /// nothing when shadows are off.
    /// </summary>
    protected override void PrepareAdditionalInfo(RenderPassContext context) {
      if (!producesShadows) {
        return;
      }
      Sector affectedSector = context.ProcessedSector;

      PrepareShadowCasters(affectedSector);

      spotViewer.Setup(spot.ViewMatrix, spot.ProjectionMatrix);

      // The shadow target is pushed before the pass and popped after it, which restores the
      // previous render target. The bias is assigned first because the pass provider is a single
      // instance held by the renderer.
      Renderer.PushRenderTarget(Renderer.CommonShadow2DRenderTarget.Holder);
      Renderer.ShadowSceneInfoPassProvider.Bias = shadowBias;
      Renderer.ShadowSceneInfoPassProvider.Perform(
        new RenderPassContext(spotViewer, shadowCasters, shadowCasterEffects, affectedSector));
      Renderer.PopRenderTarget();
    }

    private void PrepareShadowCasters(Sector sector) {
      // Entities are gathered from the sector into lightedEntities. Then shadowCasters is cleared
      // and refilled with only those entities that have CastsShadow set.
      sector.GetEntitiesInVolume(spot.Frustum, lightedEntities);
      shadowCasters.Clear();
      foreach (Entity entity in lightedEntities) {
        if (entity.CastsShadow) {
          shadowCasters.Add(entity);
        }
      }
    }

    public override void RenderDebugInfo(IRendererService renderer, Viewer viewer) {
      if (renderer == null) {
        throw new ArgumentNullException("renderer");
      }
      if (viewer == null) {
        throw new ArgumentNullException("viewer");
      }
      renderer.RenderBoundingFrustumWireframe(spot.Frustum, Color.Yellow, viewer);
    }

    #endregion
  }

  /// <summary>
  /// Stores resource names and loads the gobo and optional noise texture through a ContentManager
  /// when graphics content is loaded.
  /// </summary>
  public class ResourceTrackingLightShaftEffect : LightShaftEffect {
    #region Fields

    private string goboTextureResourceName;
    private string noiseTextureResourceName;
    private ContentManager contentManager;

    #endregion

    #region Properties

    public ContentManager ContentManager {
      get { return contentManager; }
    }

    #endregion

    #region Constructor

    public ResourceTrackingLightShaftEffect(IRendererService renderer, Spot spot,
      string goboTextureResourceName,
      string noiseTextureResourceName, ContentManager contentManager)
      : this(renderer, spot, goboTextureResourceName, contentManager) {
      // The noise name is checked only in this overload. The four-argument overload leaves it
      // null, which LoadGraphicsContent treats as no noise.
      if (noiseTextureResourceName == null) {
        throw new ArgumentNullException("noiseTextureResourceName");
      }
      this.noiseTextureResourceName = noiseTextureResourceName;
    }

    /// <summary>
    /// Passes no textures to the base, so GoboTexture stays null until LoadGraphicsContent runs
    /// with loadAllContent true.
    /// </summary>
    public ResourceTrackingLightShaftEffect(IRendererService renderer, Spot spot,
      string goboTextureResourceName, ContentManager contentManager)
      : base(renderer, spot) {
      if (goboTextureResourceName == null) {
        throw new ArgumentNullException("goboTextureResourceName");
      }
      if (contentManager == null) {
        throw new ArgumentNullException("contentManager");
      }
      this.goboTextureResourceName = goboTextureResourceName;
      this.contentManager = contentManager;
    }

    #endregion

    protected override void LoadGraphicsContent(bool loadAllContent) {
      // The base load runs first. The textures are then assigned through the properties, so
      // ResetChangebleParameters pushes them if an effect is loaded, and a later OnEffectReloaded
      // pushes them otherwise.
      base.LoadGraphicsContent(loadAllContent);
      // Textures are loaded only when loadAllContent is true. With false, the textures already
      // assigned are kept.
      if (loadAllContent) {
        GoboTexture = contentManager.Load<Texture2D>(goboTextureResourceName);
        if (noiseTextureResourceName != null) {
          NoiseTexture = contentManager.Load<Texture2D>(noiseTextureResourceName);
        }
      }
    }
  }
}
