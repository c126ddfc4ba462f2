/*
 * A stealable painting with a fixed grab area centred on its position and a taken flag that can
 * only be set. While present, Draw fits the picture into a 180-wide or 160-tall box; once taken,
 * it draws a faint blank texture in its place.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Chameleon.Physics
{
    public class Painting
    {
        /// <summary>
        /// Width and height of the grab area, Rect, centred on the painting.
        /// </summary>
        protected const int width = 120, height = 120;

        protected ChameleonGame game;
        
        protected Texture2D texture, blankTexture;
        protected Vector2 position;

        protected bool taken;
        public bool Taken
        {
            get { return taken; }
        }

        public Rectangle Rect
        {
            get
            {
                return new Rectangle(
                    (int)(position.X - width / 2),
                    (int)(position.Y - height / 2),
                    width, height
                );
            }
        }

        public Painting(ChameleonGame gm, Texture2D tex, Vector2 pos, Texture2D blankTex)
        {
            game = gm;
            texture = tex;
            position = pos;
            blankTexture = blankTex;
        }

        public void Draw()
        {
            if (taken)
            {
                // Draws the blank texture at its own size, centred on the position, in black at 30
                // percent alpha.
                game.SpriteBatch.Draw(
                    blankTexture,
                    position - new Vector2(blankTexture.Width / 2, blankTexture.Height / 2) - game.CameraOffset,
                    new Color(Color.Black, 0.3f)
                );

                return;
            }

            float width = texture.Width, height = texture.Height;
            float scale = 1.0f;

            // Landscape pictures are fitted to 180 wide and others to 160 tall: 360 by 240 becomes
            // 180 by 120, 200 by 400 becomes 80 by 160, and a square becomes 160 by 160.
            if (texture.Width > texture.Height)
            {
                scale = 180.0f / texture.Width;
            }
            else
            {
                scale = 160.0f / texture.Height;
            }

            width *= scale;
            height *= scale;

            // Centres the scaled picture on the position, then applies the camera offset.
            Rectangle rect = new Rectangle(
                (int)((position.X - width / 2)
                - game.CameraOffset.X), (int)((position.Y - height / 2) - game.CameraOffset.Y),
                (int)width, (int)height
            );

            game.SpriteBatch.Draw(texture, rect, Color.White);
        }

        public void Take()
        {
            taken = true;
        }
    }
}
