// Placeholder of the HDR post-process effect (the shader bodies are missing): declares only what HDRProcessor
// looks up, by name and without null checks.
bool bUseBlueShift;
float fExposure;
float fBrightPassThreshold;
float fGaussianScalar;
float fBloomIntensity;
float fLastAdaptedLuminance;
float fElapsedTime;
float2 vInvSourceSize;
float2 vPostProcessSize;
float2 a2x2Offsets[4];
float2 a3x3Offsets[9];
float aBloomOffsets[15];
float aBloomWeights[15];
float4x4 mWorldViewProjection;
texture tSource;
texture tLuminance;
texture tPostProcessResult;

technique ColorToLuminance { pass P0 { } }
technique DownsampleLuminance { pass P0 { } }
technique DownsampleResultLuminance { pass P0 { } }
technique BrightPass { pass P0 { } }
technique BloomHorizontal { pass P0 { } }
technique BloomVertical { pass P0 { } }
technique ComposeResults { pass P0 { } }
