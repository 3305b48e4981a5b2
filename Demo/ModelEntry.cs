/*
 * Pairs a model resource name with a world position; DemoGame creates one ModelEntity per entry.
 */
using Microsoft.Xna.Framework;

namespace Demo
{
    struct ModelEntry
    {
        public string ResourceName;
        public Vector3 Position;

        public ModelEntry(string resourceName, Vector3 position)
        {
            this.ResourceName = resourceName;
            this.Position = position;
        }
    }
}
