// Placeholder of DebugVisualizer's effect (the shader bodies are missing): vertex colours, no lighting.
float4x4 mWorldViewProjection;

technique Color { pass P0 { } }
