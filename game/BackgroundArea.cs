/*
 * Holds one rectangle of the world with a texture, draws it offset by the camera, and can swap
 * that texture for a shared blank one. Once swapped, the area reports itself as plain.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Chameleon
{
    /// <summary>
    /// Class that hold the information about background area
    /// </summary>
    public class BackgroundArea
    {
        protected ChameleonGame game;
        protected Texture2D texture;
        protected Texture2D blankTexture;
        protected Rectangle bounds;

        /// <summary>
        /// This compares references, so it is true only when the texture is the exact blank texture
        /// object passed in, as it is after plainify.
        /// </summary>
        public bool IsPlain { get { return texture == blankTexture; } }
        public Rectangle Bounds { get { return bounds; } }
        public Texture2D Texture { get { return texture; } }
        /// <summary>
        /// This constructor leaves bounds at its default of all zeros.
        /// </summary>
        public BackgroundArea(ChameleonGame game, Texture2D texture, Texture2D blankTexture)
        {
            this.game = game;
            this.texture = texture;
            this.blankTexture = blankTexture;
        }
        public BackgroundArea(ChameleonGame game, Texture2D texture, Rectangle rect, Texture2D blankTexture)
            : this(game, texture, blankTexture)
        {
            bounds = rect;
        }

        public void draw(Vector2 cameraOffset)
        {
            if (texture == null)
                return;

            // The batch samples with Wrap, since the rectangle can run past the texture's edge.
            Vector2 drawLocation = new Vector2(bounds.X - cameraOffset.X, bounds.Y - cameraOffset.Y);
            // Subtracting the camera offset turns world coordinates into screen ones: an area at X
            // 300 with the camera at X 100 draws at screen X 200.
            game.SpriteBatch.Draw(texture, drawLocation, new Rectangle(0, 0, bounds.Width, bounds.Height), Color.White);
        }

        /// <summary>
        /// Returns the previous texture so the caller can keep it; a second call returns the blank
        /// texture itself.
        /// </summary>
        public Texture2D plainify()
        {
            Texture2D oldTexture = this.texture;
            this.texture = this.blankTexture;
            return oldTexture;
        }
    }
}
