// Stands in for BloomPostprocess.BloomComponent, the bloom post-process sample's component.
// Keeps the settings the game gives it; Draw (inherited) leaves the back buffer as it is.
using Microsoft.Xna.Framework;

namespace BloomPostprocess
{
    public class BloomComponent : DrawableGameComponent
    {
        public BloomSettings settings;

        public BloomComponent(Game game)
            : base(game)
        {
        }

        public BloomSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }

        /// <summary>
        /// Game1 calls this itself; there is no content to load.
        /// </summary>
        public new void LoadContent()
        {
        }
    }
}
