// Stands in for TerrainLOD.Components.Terrain: reads the height map from the displacement map and
// draws a coarse grid of it through the given effect, with no level of detail.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NashRevenge;

namespace TerrainLOD.Components
{
    public class Terrain
    {
        /// <summary>Height of a white displacement pixel; black is 0. The game puts land above 5.</summary>
        const float MaxHeight = 25.5f;
        /// <summary>Grid vertices along each side of the drawn mesh.</summary>
        const int GridSize = 64;

        /// <summary>Heights indexed [z, x], one per displacement map pixel.</summary>
        public float[,] heightMap;
        public Matrix TerrainWorld = Matrix.Identity;
        public float FogDistance;
        public float LOD;
        GraphicsDevice device;
        Effect effect;
        VertexPositionTexture[] vertices;
        short[] indices;

        public void LoadGraphicsContent(GraphicsDevice device, Effect effect, Texture2D displacementMap, Texture2D normalMap,
            Texture2D texture0, Texture2D texture1, Texture2D texture2, Texture2D texture3)
        {
            int width = displacementMap.Width, height = displacementMap.Height;
            Color[] pixels = new Color[width * height];
            displacementMap.GetData(pixels);
            heightMap = new float[height, width];
            for (int z = 0; z < height; z++)
                for (int x = 0; x < width; x++)
                    heightMap[z, x] = pixels[z * width + x].R / 255f * MaxHeight;

            VertexPositionTexture[] gridVertices = new VertexPositionTexture[GridSize * GridSize];
            for (int j = 0; j < GridSize; j++)
                for (int i = 0; i < GridSize; i++)
                {
                    int x = i * (width - 1) / (GridSize - 1), z = j * (height - 1) / (GridSize - 1);
                    gridVertices[j * GridSize + i] = new VertexPositionTexture(new Vector3(x, heightMap[z, x], z),
                        new Vector2((float)x / (width - 1), (float)z / (height - 1)));
                }
            indices = new short[(GridSize - 1) * (GridSize - 1) * 6];
            int n = 0;
            for (int j = 0; j < GridSize - 1; j++)
                for (int i = 0; i < GridSize - 1; i++)
                {
                    short corner = (short)(j * GridSize + i);
                    indices[n++] = corner;
                    indices[n++] = (short)(corner + 1);
                    indices[n++] = (short)(corner + GridSize);
                    indices[n++] = (short)(corner + 1);
                    indices[n++] = (short)(corner + GridSize + 1);
                    indices[n++] = (short)(corner + GridSize);
                }
            this.device = device;
            this.effect = effect;
            vertices = gridVertices;
        }

        /// <param name="flag">Always false in the game; its meaning isn't known, so it is ignored.</param>
        public void Draw(Camera camera, bool flag)
        {
            if (vertices == null)
                return;
            effect.Parameters["World"]?.SetValue(TerrainWorld);
            effect.Parameters["View"]?.SetValue(camera.myView);
            effect.Parameters["Projection"]?.SetValue(camera.myProjection);
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, vertices.Length, indices, 0, indices.Length / 3);
            }
        }
    }
}
