// Placeholder of the bloom filter effect (the shader bodies are missing): what BloomFilter looks up.
float Threshold;
float Intensity;
texture OriginalImage;
float2 ImageScaleFactor;
texture BrightPassResult;
float2 TexelSize;

technique BrightPass { pass P0 { } }
technique RenderResults { pass P0 { } }
