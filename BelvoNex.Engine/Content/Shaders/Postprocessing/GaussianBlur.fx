// Placeholder of the gaussian blur filter effect (the shader bodies are missing): what GaussianBlurFilter
// looks up; it sets 15 samples.
texture OriginalImage;
float2 ImageScaleFactor;
float Weights[15];
float2 Offsets[15];

technique RenderResults { pass P0 { } }
