// Placeholder of the color-to-grayscale filter effect (the shader bodies are missing): what
// ColorToGrayScaleFilter looks up.
texture OriginalImage;
float2 ImageScaleFactor;

technique RenderResults { pass P0 { } }
