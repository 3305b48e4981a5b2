// Placeholder of the radial blur filter effect (the shader bodies are missing): what RadialBlurFilter looks up.
float BlurStep;
texture OriginalImage;
float2 ImageScaleFactor;

technique RenderResults { pass P0 { } }
