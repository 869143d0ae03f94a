// Stands in for the SkyBox component: draws the given model around the camera with the given
// effect and cube map.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace NashRevenge
{
    public class SkyBox
    {
        public Camera Cam;
        public TextureCube environ;
        public int DrawOrder;
        readonly Game game;
        readonly string modelName, effectName, environName;
        Model model;
        Effect effect;

        public SkyBox(Game game, string modelName, string effectName, string environName)
        {
            this.game = game;
            this.modelName = modelName;
            this.effectName = effectName;
            this.environName = environName;
        }

        public void LoadContent()
        {
            model = game.Content.Load<Model>(modelName);
            effect = game.Content.Load<Effect>(effectName);
            environ = game.Content.Load<TextureCube>(environName);
            foreach (ModelMesh mesh in model.Meshes)
                foreach (ModelMeshPart part in mesh.MeshParts)
                    part.Effect = effect;
            UpdateShader();
        }

        /// <summary>Hands environ to the effect; called after environ changes.</summary>
        public void UpdateShader()
        {
            effect.Parameters["SkyBoxTexture"].SetValue(environ);
        }

        public void Draw(GameTime gameTime)
        {
            effect.Parameters["World"].SetValue(Matrix.CreateTranslation(Cam.myPosition));
            effect.Parameters["View"].SetValue(Cam.myView);
            effect.Parameters["Projection"].SetValue(Cam.SkyProjection);
            foreach (ModelMesh mesh in model.Meshes)
                mesh.Draw();
        }
    }
}
