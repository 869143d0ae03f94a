// Stands in for InstancedModel and its content reader from the XNA instancing sample: holds one
// mesh, read from the .xnb by InstancedModelReader, and draws it once per instance transform
// through a BasicEffect instead of hardware instancing.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace NashRevenge
{
    public class InstancedModel
    {
        readonly VertexBuffer vertices;
        readonly IndexBuffer indices;
        BasicEffect effect;

        public InstancedModel(VertexBuffer vertices, IndexBuffer indices)
        {
            this.vertices = vertices;
            this.indices = indices;
        }

        public void Initialize(GraphicsDevice device)
        {
            effect = new BasicEffect(device);
            effect.EnableDefaultLighting();
            effect.FogEnabled = true;
        }

        /// <summary>Draws the mesh at each transform, fading into fog at fogDistance.</summary>
        public void DrawInstances(Matrix[] instanceTransforms, Matrix view, Matrix projection, Vector3 cameraPosition, float fogDistance)
        {
            GraphicsDevice device = effect.GraphicsDevice;
            device.SetVertexBuffer(vertices);
            device.Indices = indices;
            effect.View = view;
            effect.Projection = projection;
            effect.FogEnd = fogDistance;
            foreach (Matrix world in instanceTransforms)
            {
                effect.World = world;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indices.IndexCount / 3);
            }
        }
    }

    /// <summary>Reads an InstancedModel: its vertex buffer, then its index buffer.</summary>
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            return new InstancedModel(input.ReadObject<VertexBuffer>(), input.ReadObject<IndexBuffer>());
        }
    }
}
