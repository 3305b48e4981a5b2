// Placeholder of the light shaft effect (the shader bodies are missing): the parameters and technique that
// LightShaft and VolumetricEffect look up.
float4x4 World : WORLDMATRIX;
float4x4 View : VIEWMATRIX;
float4x4 Projection : PROJECTIONMATRIX;
float4x4 WorldViewProjection : WORLDVIEWPROJECTIONMATRIX;

float3 MinBounds;
float3 MaxBounds;
float2 DistanceData;
texture GoboTexture;
texture NoiseTexture;
texture ShadowTexture;
bool UseNoise;
bool ProducesShadows;
float FragmentWeight;
float3 SpotPosition;
float4x4 ProjectionToWorldMatrix;
float4x4 ProjectionToLightProjectionMatrix;
float4x4 ProjectionToLightProjectionMatrixBiased;
float4x4 ProjectionToLightProjectionMatrixScrolledBiased1;
float4x4 ProjectionToLightProjectionMatrixScrolledBiased2;

technique SamplingPlane { pass P0 { } }
