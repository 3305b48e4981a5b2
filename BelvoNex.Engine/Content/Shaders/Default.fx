// Placeholder of the model material effect that BelvoNexModelProcessor assigns (its ShaderPath default): the
// shader bodies are missing, so this declares only what the renderer's passes look up. Parameters are found by
// semantic; a pass draws a material only if the material's effect has the pass's technique.
float4x4 World : WORLDMATRIX;
float4x4 View : VIEWMATRIX;
float4x4 Projection : PROJECTIONMATRIX;
float4x4 WorldView : WORLDVIEWMATRIX;
float4x4 WorldViewProjection : WORLDVIEWPROJECTIONMATRIX;
float4x4 NormalMatrix : NORMALMATRIX;
float4x4 NormalMatrixInv : NORMALMATRIXINV;
float3 ViewerPosition : VIEWERPOSITION;

float4 AmbientColor : AMBIENTCOLOR;
float AmbientIntensity : AMBIENTINTENSITY;

float3 LightPosition : LIGHTPOSITION;
float3 LightDirection : LIGHTDIRECTION;
float4 LightColor : LIGHTCOLOR;
float LightIntensity : LIGHTINTENSITY;
float4 LightDistances : LIGHTDISTANCES;
float LightDistanceCoefficient : LIGHTDISTANCECOEFFICIENT;
float2 LightSpotCoefficients : LIGHTSPOTCOEFFICIENTS;
float4x4 LightViewProjection : LIGHTVIEWPROJECTIONMATRIX;
float4x4 LightProjection : LIGHTPROJECTIONMATRIX;

texture ShadowTexture : SHADOWTEXTURE;
float4 ShadowTextureSize : SHADOWTEXTURESIZE;
float ShadowBias : SHADOWBIAS;

// The material's textures, by the names the model importer gives them.
texture Texture;
texture Bump0;

technique GenerateDepth { pass P0 { } }
technique Ambient { pass P0 { } }
technique ShadowSceneInfo { pass P0 { } }
technique Transparent { pass P0 { } }
technique SpotLight { pass P0 { } }
technique SpotLight_Shadows { pass P0 { } }
technique SpotLight_PrePass { pass P0 { } }
technique PointLight { pass P0 { } }
technique PointLight_Shadows { pass P0 { } }
technique PointLight_PrePass { pass P0 { } }
technique DirectionalLight { pass P0 { } }
technique DirectionalLight_Shadows { pass P0 { } }
