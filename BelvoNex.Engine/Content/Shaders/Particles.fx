// Placeholder of the particle effect (the shader bodies are missing): the parameters and techniques that
// ParticleSystem looks up.
float4x4 World : WORLDMATRIX;
float4x4 View : VIEWMATRIX;
float4x4 Projection : PROJECTIONMATRIX;
float4x4 WorldViewProjection : WORLDVIEWPROJECTIONMATRIX;

float ViewportHeight;
float CurrentTime;
float LifeTime;
float3 GlobalForce;
float EndVelocity;
float4 MinColor;
float4 MaxColor;
float2 RotateSpeed;
float2 StartSize;
float2 EndSize;
texture Texture;

technique RenderNonRotatingParticles { pass P0 { } }
technique RenderRotatingParticles { pass P0 { } }
