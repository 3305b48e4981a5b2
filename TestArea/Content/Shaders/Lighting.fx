// Placeholder of TestArea's lighting effect (the shader bodies are missing): declares what TestArea, Sector,
// SpotLight and RendererHelper set. MeshEntity skips a part whose effect lacks the pass's technique.
float4x4 mWorldViewProjection;
float4x4 mWorld;
texture tDiffuseMap;

float4 vAmbientColor;

float4 vLightPositionWS;
float4 vLightDirectionNWS;
float4 vLightColor;
float fLightRadius;
float fLightAngle;
float fLightIntensity;
float4x4 mLightViewProjection;
texture tShadowMap;
float fInvShadowMapSize;

technique Ambient { pass P0 { } }
technique SpotLightShadow { pass P0 { } }
technique SpotLight { pass P0 { } }
